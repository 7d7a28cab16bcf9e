/*
 * Template for transactions that add controllers as attached hardware and keep a typed result.
 * DoInvoke asks the subclass for controllers, fails when there are none, then hands them to
 * DoGetResult. DoGetResult in turn calls ProcessController for each controller. ProcessController
 * runs one AddAttachedHardwareTransaction, created lazily through the broker and reused for later
 * controllers.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    public abstract class AddControllerTransactionBase<TResult> : Transaction, ITransactionResult<TResult>, ISerializableResultTransaction
    {
        private readonly ITransactionBroker transactionBroker;

        private AddAttachedHardwareTransaction addAttachedHardwareTransaction;

        public abstract IResponseItem GetResult();

        protected abstract IEnumerable<IController> GetControllers();

        protected abstract TResult DoGetResult(IEnumerable<IController> controllers);

        protected AddControllerTransactionBase(
            ControllerManager controllerManager,
            ITransactionBroker transactionBroker)
        {
            controllerManager.AssertNotNull(nameof(controllerManager));
            transactionBroker.AssertNotNull(nameof(transactionBroker));

            ControllerManager = controllerManager;
            this.transactionBroker = transactionBroker;
        }

        public TResult Result { get; protected set; }

        protected ControllerManager ControllerManager { get; private set; }

        protected override void DoInvoke()
        {
            IEnumerable<IController> controllers = GetControllers();
            // An empty set raises AceException before DoGetResult runs, so Result stays unchanged
            // and subclasses may assume at least one controller.
            if (!controllers.Any())
            {
                throw new AceException("No controllers found");
            }

            Result = DoGetResult(controllers);
        }

        protected string ProcessController(IController controller)
        {
            // Created on first use and then reused; only its Controller is replaced on each call.
            addAttachedHardwareTransaction = addAttachedHardwareTransaction ?? transactionBroker.Create<AddAttachedHardwareTransaction>();

            addAttachedHardwareTransaction.Controller = controller;
            addAttachedHardwareTransaction.Command.Execute(null);

            if (addAttachedHardwareTransaction.HasException)
            {
                // A failure in the inner transaction is rethrown, ending the outer invoke at this
                // controller.
                throw addAttachedHardwareTransaction.ErrorCause;
            }

            // The inner result is cast to EvalSubsystem, and its Name is what gets reported for
            // this controller.
            return ((EvalSubsystem)TransactionExtensions.GetResult(addAttachedHardwareTransaction)).Name;
        }
    }
}
