/*
 * Adds the one controller chosen by FindController and returns its subsystem name as a
 * single-value response.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    public abstract class AddSingleControllerTransactionBase : AddControllerTransactionBase<string>
    {
        protected abstract IController FindController();

        protected AddSingleControllerTransactionBase(
            ControllerManager controllerManager,
            ITransactionBroker transactionBroker)
            : base(controllerManager, transactionBroker)
        {
        }
        public override IResponseItem GetResult()
        {
            return new SingleValueResultItem(Result);
        }

        protected override IEnumerable<IController> GetControllers()
        {
            List<IController> controllers = new List<IController>();
            var controller = FindController();
            // A null from FindController leaves the list empty, which makes the base DoInvoke
            // throw "No controllers found".
            if (controller != null)
                controllers.Add(controller);
            return controllers;
        }

        protected override string DoGetResult(IEnumerable<IController> controllers)
        {
            // The base has already checked that the list is non-empty, so FirstOrDefault returns
            // the single found controller.
            return ProcessController(controllers.FirstOrDefault());
        }
    }
}
