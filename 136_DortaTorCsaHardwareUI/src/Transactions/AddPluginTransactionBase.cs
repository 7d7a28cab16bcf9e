/*
 * Base for commands that add controllers named by one of their board components. DoInvoke rejects
 * a null EvalBoard, then runs the multiple-controller base's invocation. Failures come back as an
 * InvalidOperationException that names the plug-in and carries the caught exception as its inner
 * one. AddAll is exposed to scripts with a default of true.
 */
using System;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    // A transaction class for adding one or all of controller attached plug-ins to a session.
    public abstract class AddPluginTransactionBase : AddMultipleControllersTransactionBase
    {
        protected AddPluginTransactionBase(ControllerManager controllerManager, ITransactionBroker transactionBroker)
            : base(controllerManager, transactionBroker)
        {
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "A string containing one of the components included with a controller")]
        public string EvalBoard { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "true", HelpText = "A value indicating whether all or only the first of the plugins of a given type should be added.")]
        public override bool AddAll { get; set; }

        protected override void DoInvoke()
        {
            // Only null is rejected here; an empty name goes on to the search.
            if (this.EvalBoard == null)
            {
                throw new ArgumentNullException("A valid plug-in name arguement is required");
            }

            ExceptionExtensions.ThrowOnError<InvalidOperationException>(
                () =>
                {
                    base.DoInvoke();
                    return;
                },
                e => new InvalidOperationException("Could not locate plug-in named " + this.EvalBoard + ".", e));
        }
    }
}
