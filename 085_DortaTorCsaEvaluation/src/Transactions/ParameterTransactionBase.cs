using System;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Transactions
{
    /// <summary>
    /// Base class for any transaction that performs an operation to a
    /// parameter.
    /// </summary>
    [Transaction(IsScriptable = false)]
    public abstract class ParameterTransactionBase : DeviceAwareTransactionBase
    {
        private string parameterId;

        /// <summary>
        /// Gets or sets the parameter id
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The id of the parameter")]
        public string ParameterId
        {
            get
            {
                lock (SyncObject)
                {
                    return parameterId;
                }
            }
            set
            {
                lock (SyncObject)
                {
                    parameterId = value;
                }
            }
        }

        /// <summary>
        /// Obtains the deivice parameter from the current device context fro the
        /// id that was specified in the ParameterId property.
        /// </summary>
        /// <returns>The device parameter.</returns>
        /// <exception cref="InvalidOperationException">No context available or no parameter exists in the context with the specified name</exception>
        protected IDeviceParameter GetDeviceParameter()
        {
            // Checks run in order: context, then id, then lookup. Each failure throws
            // InvalidOperationException with its own message.
            var deviceContext = GetDeviceContext();
            if (deviceContext == null)
            {
                throw new InvalidOperationException(
                    "Context must be set to a valid device in order access parameters");
            }

            // A null or empty id is rejected before any lookup is attempted.
            if (string.IsNullOrEmpty(ParameterId))
            {
                throw new InvalidOperationException("ParameterId must be specified");
            }

            var parameter = deviceContext.Parameters.FindParameter(ParameterId, true);
            // A null result means no parameter with this id exists in the context.
            if (parameter == null)
            {
                throw new InvalidOperationException($"Parameter \"{ParameterId}\" does not exist in context \"{Context.Name}\"");
            }

            return parameter;
        }

        /// <summary>
        /// See <see cref="Transaction"/>
        /// </summary>
        /// <param name="clone"></param>
        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            clone.RunIfType<ParameterTransactionBase>(
                t =>
                {
                    // Copied through the property so the source value is read under its lock.
                    t.ParameterId = ParameterId;
                });
        }
    }
}
