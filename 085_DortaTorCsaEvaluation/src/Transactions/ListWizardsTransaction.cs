/*
 * Lists the wizard ids of the current device context for scripting. DoInvoke reads the context's
 * wizards into the wizards list, and adds '*' to each id whose controller is null or does not
 * implement IHasWizardViewModel. Result and GetResult read that list under the same SyncObject
 * lock. When the transaction has recorded an exception, they report it in place of the list.
 * InitializeClone gives the clone its own copy of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Transactions
{
    /// <summary>
    /// Gets a list of the wizards that are available in the current device context that
    /// are available for scripting.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "ListWizards", UpdatesSoftware = false, UpdatesHardware = false, UpdatesDevice = false,
        HelpText = "Gets a list of the wizards in the current context, wizardId's with '*' are not currently available for scripting.")]
    public class ListWizardsTransaction : DeviceAwareTransactionBase,
        ITransactionResult<IEnumerable<string>>,
        ISerializableResultTransaction
    {
        /// <summary>
        /// Starts out empty, so reading Result before DoInvoke runs yields an empty array rather
        /// than null.
        /// </summary>
        private List<string> wizards = new List<string>();

        /// <summary>
        /// Gets the list of wizards
        /// </summary>
        public IEnumerable<string> Result
        {
            get
            {
                lock (SyncObject)
                {
                    // ToArray hands the caller a copy, so the caller can enumerate it after the
                    // lock is released even if DoInvoke swaps in a new list.
                    return HasException ? new[] { ErrorCause.Message } : wizards.ToArray();
                }
            }
        }

        /// <summary>
        /// See <see cref="ISerializableResultTransaction"/>
        /// </summary>
        /// <returns></returns>
        public IResponseItem GetResult()
        {
            lock (SyncObject)
            {
                if (HasException)
                {
                    return new ErrorResponseItem(RemotingErrorCode.UnhandledException, ErrorCause);
                }

                return new MultiValueResultItem(wizards);
            }
        }

        /// <summary>
        /// See <see cref="Transaction"/>
        /// </summary>
        protected override void DoInvoke()
        {
            lock (SyncObject)
            {
                var ctx = GetDeviceContext();
                if (ctx == null)
                {
                    throw new InvalidOperationException("Context must be set to a valid device in order to get a list of available wizards");
                }

                // A fresh list on each invocation keeps ids from an earlier run from being
                // appended a second time.
                wizards = new List<string>();
                // For example, a wizard "Setup" whose controller implements IHasWizardViewModel
                // yields "Setup", while a null or other controller yields "Setup*".
                var wiz = from w in ctx.Wizards
                    select w.Controller != null && w.Controller is IHasWizardViewModel ? w.Id : w.Id + "*";
                wizards.AddRange(wiz);
            }
        }

        /// <summary>
        /// See <see cref="Transaction"/>
        /// </summary>
        /// <param name="clone"></param>
        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            lock (SyncObject)
            {
                // Copy the implementation specific member parameters here
                clone.RunIfType<ListWizardsTransaction>(
                    t =>
                    {
                        // The clone gets a separate list, so later runs of either transaction do
                        // not change the other's result.
                        t.wizards = new List<string>(wizards);
                    });
            }
        }
    }
}
