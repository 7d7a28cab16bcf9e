/*
 * Base for transactions that must know the object-tree node they act on and the device above it.
 * It holds that node only weakly and shares a per-instance lock with derived classes.
 */
namespace DortaTor.Csa.Evaluation.Transactions;

using Devices.Interfaces;
using Interfaces;
using Objects;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Transactions;

[TransactionAttribute(IsScriptable = false)]
public abstract class DeviceAwareTransactionBase : Transaction, IContextAware
{
    #region Protected fields

    protected object SyncObject { get; } = new object();

    #endregion

    #region Private fields

    /// <summary>
    /// The reference is weak, so the transaction does not keep the node alive. Context reads null
    /// once the node is collected.
    /// </summary>
    private WeakReference contextRef = new WeakReference(null);

    #endregion

    #region IContextAware Members

    public IObjectNode Context
    {
        get
        {
            lock (SyncObject) return contextRef.Target as IObjectNode;
        }
        set
        {
            lock (SyncObject) contextRef.Target = value;
        }
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Walks up through Parent from Context and returns the first IDevice, which may be Context
    /// itself. Returns null if the chain ends without one.
    /// </summary>
    protected IDevice GetDeviceContext()
    {
        var context = Context;
        while (context != null)
        {
            if (context is IDevice device) 
            {
                return device;
            }
            context = context.Parent;
        }
        return null;
    }

    protected override void InitializeClone(Transaction clone)
    {
        base.InitializeClone(clone);
        clone.RunIfType<DeviceAwareTransactionBase>(t =>
        {
            // The clone gets its own weak reference to the same node, so changing either Context
            // later leaves the other unchanged.
            t.contextRef = new WeakReference(Context);
        });
    }

    #endregion
}
