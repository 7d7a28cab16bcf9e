/*
 * Reads the device's settings back into software state as a scriptable transaction. It reads the
 * whole register map through a ReadRegisterMapTransaction. Then, when the context has GPIO ports,
 * it runs a transaction resolved by the name "ReadGpios". Unlike the apply sequence, it finds that
 * GPIO step by name through IContextTransactionResolver rather than among the device's sequences.
 */
using System.Linq;

namespace DortaTor.Csa.Evaluation.Chips.Standard
{
    using DortaTor.Csa.Evaluation.Control;
    using DortaTor.Csa.Evaluation.Device.Interfaces;
    using DortaTor.Csa.Evaluation.Devices.Sequences;
    using DortaTor.Csa.Transactions;

    [ContextName("ReadSettings")]
    [Transaction(
        IsScriptable = true,
        UpdatesSoftware = true,
        ScriptedName = "@ReadSettings",
        HelpText = "Read back all the settings currently applied to the device and update software state to reflect this.")]
    public class StandardReadSettingsSequence : DeviceSequenceTransaction
    {
        private ReadRegisterMapTransaction readBackSettings;        

        public StandardReadSettingsSequence()
            : base(true)
        {
        }

        protected override void DoInvoke()
        {
            // Created on first use and kept, with Context and MapName reassigned on every
            // invocation.
            if (readBackSettings == null)
            {
                readBackSettings = TransactionManager.TransactionBroker.Create<ReadRegisterMapTransaction>();
            }

            readBackSettings.Context = Context;
            readBackSettings.MapName = "All";
            TransactionManager.ExecuteTransaction(readBackSettings);
            // This runs before the GPIO step, so any exception it raises stops the sequence before
            // GPIO state is read.
            readBackSettings.TryThrow();

            var port = Context as IGpioPortProvider;
            if (port != null && port.Ports.Any())
            {
                var ctx = Context as IContextTransactionResolver;
                Transaction seq;
                if (ctx != null && ctx.TryResolve("ReadGpios", out seq))
                {
                    TransactionManager.ExecuteTransaction(seq);
                    seq.TryThrow();
                }
            }
        }
    }
}
