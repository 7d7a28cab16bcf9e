/*
 * Routes a protocol operation either to a virtual implementation or to a real transaction, based
 * on the controller's attachment category. DoProtocolOperation is sealed, so subclasses supply
 * only DoVirtualProtocolOperation.
 */
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Transactions;
using System;

namespace DortaTor.Csa.Hardware.VirtualSupport.Protocol
{
    /// <summary>
    /// Base protocol handler to support real vs. virtual dispatch
    /// </summary>
    public abstract class VirtualProtocolHandlerBase : ProtocolHandler
    {
        protected override sealed void DoProtocolOperation()
        {
            if (Controller.AttachmentCategory == ControllerAttachmentCategory.Virtual)
            {
                DoVirtualProtocolOperation();
                return;
            }

            var resolver = this.Context as IContextTransactionResolver;
            if (resolver != null)
            {
                // The real transaction is resolved by Name with any leading '@' removed. It
                // receives this handler's scriptable properties and is run by TransactionManager.
                // TryThrow then raises whatever error it recorded.
                var impl = (Transaction)resolver.Resolve(Name.TrimStart('@'));
                var scriptProps = GetScriptableProperties();
                impl.SetScriptableProperties(scriptProps);
                TransactionManager.ExecuteTransaction(impl);
                impl.TryThrow(); // actual error                
            }
            else
            {
                // A non-virtual controller whose context is not a resolver has no real handler to
                // run.
                throw new InvalidOperationException($"Could not resolve a real handler to invoke for Context={Context} and Handler={Name}");
            }
        }

        protected abstract void DoVirtualProtocolOperation();
    }
}
