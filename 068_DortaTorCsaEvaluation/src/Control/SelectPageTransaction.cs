namespace DortaTor.Csa.Evaluation.Control
{
    using System;
    using System.Linq;

    using DortaTor.Csa.Events;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Properties;
    using DortaTor.Csa.Remoting;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Evaluation.MemoryMap;


    /// <summary>
    /// Transaction class that sets a page group's active page.
    /// </summary>
    [DortaTor.Csa.Transactions.Transaction(IsScriptable = true, ScriptedName = "SelectPage", UpdatesHardware = true, UpdatesDevice = true, HelpText = "Sets the active page index of the specified page group. [PageGroupName][PageIndex][ForceSelect].")]
    public class SelectPageTransaction : Transaction, IContextAware
    {
        /// <summary>
        /// A weak reference to the context.
        /// </summary>
        private WeakReference context = new WeakReference(null);

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        public IObjectNode Context
        {
            // Uses the memory map's parent node when no live context is held.
            get
            {
                IObjectNode node = this.context.Target as IObjectNode;
                if (node == null && this.MemoryMap != null)
                {
                    node = this.MemoryMap.GetNodeParent();
                }

                return node;
            }
            set
            {
                this.context.Target = value;
                if (value != null)
                {
                    MemoryMap.IMemoryMap map = value as MemoryMap.IMemoryMap;
                    // The context itself is taken if it is a memory map, else its first memory-map
                    // child, else null.
                    this.MemoryMap = map ?? value.Children.OfType<MemoryMap.IMemoryMap>().FirstOrDefault();
                }
                else
                {
                    this.MemoryMap = null;
                }
            }
        }

        /// <summary>
        /// A weak reference to the memory map to write to.
        /// </summary>
        private WeakReference memoryMap = new WeakReference(null);

        /// <summary>
        /// Gets or sets the memory map.
        /// </summary>
        /// <value>
        /// The memory map.
        /// </value>
        public MemoryMap.IMemoryMap MemoryMap
        {
            get
            {
                return memoryMap.Target as MemoryMap.IMemoryMap;
            }
            set
            {
                memoryMap.Target = value;
            }
        }

        /// <summary>
        /// The name of pagegroup to select.
        /// </summary>
        private string pageGroupName = "All";

        /// <summary>
        /// Gets or sets the name of the pagegroup.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string PageGroupName
        {
            get
            {
                return pageGroupName;
            }
            set
            {
                pageGroupName = value;
            }
        }

        /// <summary>
        /// Index of the page.
        /// </summary>
        private int pageIndex = -1;

        /// <summary>
        /// Gets or sets the index of the page.
        /// </summary>
        /// <value>
        /// Index of the page.
        /// </value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = false)]
        public int PageIndex
        {
            get
            {
                return pageIndex;
            }
            set
            {
                pageIndex = value;
            }
        }

        /// <summary>
        /// Whether or not to force the pages into the silicon even if they have not changed.
        /// </summary>
        private bool forceSelect = true;

        /// <summary>
        /// Gets or sets a value indicating whether all page bits are set even if unchanged.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public bool ForceSelect
        {
            get
            {
                return forceSelect;
            }
            set
            {
                forceSelect = value;
            }
        }

        /// <summary>
        /// Executes the transaction.
        /// </summary>
        protected override void DoInvoke()
        {
            // "All" in any case, or a null, empty or whitespace name, selects every page group.
            // The whitespace check runs first, so a null name never reaches Equals.
            bool allPageGroups = (String.IsNullOrWhiteSpace(this.PageGroupName) || this.PageGroupName.Equals("All", StringComparison.OrdinalIgnoreCase));

            // Groups are handled in name order, so page-select registers are written in a fixed
            // sequence between runs. A name matching no group gives an empty list and nothing is
            // written.
            var pageGroupsToProcess = (allPageGroups ? this.MemoryMap.PageGroups.OrderBy(pg => pg.Name) :
                this.MemoryMap.PageGroups.Where(pg => pg.Name == this.PageGroupName).OrderBy(pg => pg.Name)).ToList();

            // Page all page groups first
            foreach (MemoryMap.Paged.PageGroup pageGrp in pageGroupsToProcess)
            {
                // Page the pages
                if (this.PageIndex >= 0 && this.PageIndex < pageGrp.PageCount)
                {
                    // An out-of-range index, including the default -1, leaves that group's active
                    // page unchanged; the select registers are still written when ForceSelect is
                    // true.
                    pageGrp.ActivePageIndex = this.PageIndex;
                }
            }

            // Write all page facet registers together
            var pageRegs = pageGroupsToProcess
                .SelectMany(pg => pg.PageSelector.Registers)
                .Where(reg => this.ForceSelect || reg.State == BitElementState.Dirty);

            // Setting every active page before writing means registers shared by several groups
            // are written once with their combined state, not once per group.
            foreach (IRegister reg in pageRegs)
            {
                // A single write sub-transaction is reused for every register. TryThrow stops at
                // the first failed write, so later select registers are left unwritten.
                this.WriteSubTransaction.RegisterToWrite = reg;
                this.WriteSubTransaction.Data = reg.Data;
                TransactionManager.ExecuteTransaction(this.WriteSubTransaction);
                this.WriteSubTransaction.TryThrow();
            }
        }

        /// <summary>
        /// The write subtransaction.
        /// </summary>
        private WriteRegisterTransaction writeTransaction = null;

        /// <summary>
        /// Gets or sets the write subtransaction.
        /// </summary>
        /// <value>
        /// The write subtransaction.
        /// </value>
        private WriteRegisterTransaction WriteSubTransaction
        {
            get
            {
                // Created lazily and bound to the memory map current at first use; a later change
                // to MemoryMap does not rebind an existing sub-transaction.
                if (this.writeTransaction == null)
                {
                    this.writeTransaction = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
                    this.writeTransaction.MemoryMap = this.MemoryMap;
                }

                return this.writeTransaction;
            }
            set
            {
                this.writeTransaction = value;
            }
        }

        protected override void InitializeClone(Transaction clone)
        {
            var selClone = clone as SelectPageTransaction;
            selClone.context = new System.WeakReference(this.context.Target);
            selClone.memoryMap = new System.WeakReference(this.memoryMap.Target);
            // The clone must build its own write sub-transaction; sharing one would let both
            // instances overwrite each other's target register and data.
            selClone.WriteSubTransaction = null;
        }
    }
}
