/*
 * Lists the controllers added to the session, filtered by attachment category, as names.
 * ListBoards finds the category's subsystems in the object store, collects their controller
 * components, and sorts them by component names, then by hardware ID. It stores the names in
 * Result, and GetResult wraps Result as a multi-value response item.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.Extensions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    // Lists all plugins connected to the current session
    public abstract class ListAddedPluginsTransactionBase : Transaction, ITransactionResult<IEnumerable<string>>, ISerializableResultTransaction
    {
        private readonly ObjectStore objectStore;
        private IEnumerable<string> result;

        protected ListAddedPluginsTransactionBase(ObjectStore objectStore)
        {
            objectStore.AssertNotNull("objectStore");
            this.objectStore = objectStore;
        }

        public IEnumerable<string> Result
        {
            get
            {
                return this.result;
            }

            set
            {
                this.result = value;
            }
        }

        public IResponseItem GetResult()
        {
            return new MultiValueResultItem(this.result);
        }

        public void ListBoards(ControllerAttachmentCategory category)
        {
            // Filter by category
            // Concatenate the component ID names of each component for the hardware Ids that ship with
            // multiple hardware names.
            bool nameValid = false;
            // The LINQ query is deferred, so the store is read when Result is enumerated rather
            // than when ListBoards runs. GetComponentNames is called once for sorting and again
            // for the output.
            this.result = this.objectStore.FindAll(category)
                .SelectMany(ss => ss.Children.OfType<IControllerComponent>())
                .OrderBy(cbb => cbb.Controller.GetComponentNames(out nameValid))
                .ThenBy(cbb => cbb.Controller.HardwareId)
                .Select(cbb => cbb.Controller.GetComponentNames(out nameValid));
        }
    }
}
