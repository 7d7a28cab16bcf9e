/*
 * Sets the active page of one named page group, or of every group, and then writes the
 * page-selector registers of those groups to the device. DoInvoke picks the groups and changes the
 * active index of each group for which PageIndex is in range. It then pushes each selector
 * register's Data through a lazily created WriteRegisterTransaction, all of them or only the Dirty
 * ones. Everything runs while holding read-write access to the memory map. A group name with no
 * match gives an empty list, and nothing is changed or written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;

namespace DortaTor.Csa.Evaluation.Control
{
    using Manager = DortaTor.Csa.Transactions.TransactionManager;

    /// <summary>
    /// Transaction to select a page of a specified page group.
    /// </summary>
    [Transaction(
        IsScriptable = true, 
        ScriptedName = "SelectPage", 
        UpdatesHardware = true, 
        UpdatesDevice = true, 
        HelpText = "Sets the active page index of the specified page group. [PageGroupName][PageIndex][ForceSelect].")]
    public class SelectPageTransaction : MemoryMapTransactionBase
    {
        #region Fields
        /// <summary>
        /// "All", in any letter case, or a blank name selects every page group.
        /// </summary>
        private string pageGroupName = "All";
        /// <summary>
        /// The default -1 is outside every group's range, so no active page changes, but selector
        /// registers are still written.
        /// </summary>
        private int pageIndex = -1;
        /// <summary>
        /// True writes every selector register; false writes only those in Dirty state.
        /// </summary>
        private bool forceSelect = true;

        /// <summary>
        /// One instance is reused for every register write; clones reset it to null.
        /// </summary>
        private WriteRegisterTransaction writeTransaction;
        #endregion

        #region Properties
        /// <summary>
        /// Gets and sets the page group name.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "All")]
        public string PageGroupName
        {
            get
            {
                lock (LockObject)
                {
                    return pageGroupName;
                }
            }

            set
            {
                lock (LockObject)
                {
                    pageGroupName = value;
                }
            }
        }

        /// <summary>
        /// Gets and sets the page index.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = false, DefaultValue = "-1")]
        public int PageIndex
        {
            get
            {
                lock (LockObject)
                {
                    return pageIndex;
                }
            }

            set
            {
                lock (LockObject)
                {
                    pageIndex = value;
                }
            }
        }

        /// <summary>
        /// Gets and sets the force select boolean to indicate if only change/dirty register should be written.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, DefaultValue = "true")]
        public bool ForceSelect
        {
            get
            {
                lock (LockObject)
                {
                    return forceSelect;
                }
            }

            set
            {
                lock (LockObject)
                {
                    forceSelect = value;
                }
            }
        }

        private WriteRegisterTransaction WriteSubTransaction
        {
            get
            {
                if (writeTransaction == null)
                {
                    // The memory map is copied only at creation; later MemoryMap changes do not
                    // reach an existing sub-transaction.
                    writeTransaction = Manager.TransactionBroker.Create<WriteRegisterTransaction>();
                    writeTransaction.MemoryMap = MemoryMap;
                }

                return writeTransaction;
            }

            set
            {
                writeTransaction = value;
            }
        }
        #endregion

        #region Transaction Method Overrides

        /// <summary>
        /// Runs the transaction to retrieve the desired data value
        /// </summary>
        protected override void DoInvoke()
        {
            // Groups are ordered by name so writes happen in a fixed order; e.g. "all" gives every
            // group, while "Foo" gives only groups named exactly "Foo", possibly none.
            List<PageGroup> pagegroups = String.IsNullOrWhiteSpace(PageGroupName) || PageGroupName.Equals("All", StringComparison.OrdinalIgnoreCase) ? MemoryMap.PageGroups.OrderBy((pg) => pg.Name).ToList() : MemoryMap.PageGroups.Where((pg) => pg.Name == PageGroupName).OrderBy((pg) => pg.Name).ToList();

            using (MemoryMap.AccessControl.GetAccess(AccessLevel.ReadWrite))
            {
                foreach (var pg in pagegroups)
                {
                    // Out-of-range indexes are skipped silently; e.g. with PageCount 4, index 2 is
                    // applied while 4 or -1 leaves that group unchanged.
                    if (PageIndex >= 0 && PageIndex < pg.PageCount)
                    {
                        pg.ActivePageIndex = PageIndex;
                    }
                }

                // If two selected groups list the same selector register, SelectMany yields it
                // once per group and it is written each time.
                foreach (var reg in pagegroups
                                    .SelectMany((pg) => pg.PageSelector.Registers)
                                    .Where((reg) => ForceSelect || reg.State == BitElementState.Dirty)
                        )
                {
                    WriteSubTransaction.RegisterToWrite = reg;
                    // The register's own current Data is what gets written, so the write sends the
                    // value the register already holds.
                    WriteSubTransaction.Data = reg.Data;

                    Manager.ExecuteTransaction(WriteSubTransaction);
                    // The first failed write throws and stops the loop; writes already done are
                    // not undone.
                    WriteSubTransaction.TryThrow();
                }
            }
        }

        /// <summary>
        /// Initializes the clone instance of this transaction.
        /// </summary>
        /// <param name="clone">The transaction being cloned.</param>
        protected override void InitializeClone(Transaction clone)
        {
            // A clone builds its own write sub-transaction on first use and never shares this one.
            base.InitializeClone(clone);

            (clone as SelectPageTransaction).WriteSubTransaction = null;
        }

        #endregion Transaction Method Overrides
    }
}
