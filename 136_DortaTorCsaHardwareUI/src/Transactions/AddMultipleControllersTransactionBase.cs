/*
 * Adds every found controller, or just the first when AddAll is false, and returns the list of
 * resulting subsystem names as a multi-value response.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    public abstract class AddMultipleControllersTransactionBase : AddControllerTransactionBase<IEnumerable<string>>
    {
        public abstract bool AddAll { get; set; }

        protected abstract IEnumerable<IController> FindControllers();

        protected AddMultipleControllersTransactionBase(
            ControllerManager controllerManager,
            ITransactionBroker transactionBroker)
            : base(controllerManager, transactionBroker)
        {
        }

        public override IResponseItem GetResult()
        {
            return new MultiValueResultItem(Result);
        }

        protected override IEnumerable<IController> GetControllers()
        {
            IEnumerable<IController> controllers = FindControllers();
            if (!AddAll)
            {
                // Example: with three matches and AddAll false, only the first is processed and
                // the result holds one name.
                controllers = controllers.Take(1);
            }

            return controllers;
        }

        protected override IEnumerable<string> DoGetResult(IEnumerable<IController> controllers)
        {
            List<string> result = new List<string>();

            foreach (IController controller in controllers)
            {
                // Controllers are processed in sequence; an exception from ProcessController
                // leaves the loop, so Result is not assigned a partial list.
                result.Add(ProcessController(controller));
            }

            return result;
        }
    }
}
