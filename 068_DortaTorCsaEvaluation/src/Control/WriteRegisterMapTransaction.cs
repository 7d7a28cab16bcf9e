/*
 * Writes one or all register maps to hardware, stepping through page groups so that registers on
 * each page get written. DoInvoke picks maps and page groups from the name filters and records
 * each group's active page. It then sets page indexes in turn and hands the matching registers to
 * DoWriteRegisters, which filters them with IsWriteRequired, IsSafeWriteable and the excluded
 * addresses. Writes go either as one batch through a map controller or, when Expand is set, one by
 * one through a WriteRegisterTransaction. Groups whose active page changed are then switched back
 * through SelectPageTransaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;

namespace DortaTor.Csa.Evaluation.Control
{
    public class WriteRegisterMapTransaction : Transaction, IContextAware
    {
        private WeakReference context = new WeakReference(null);
        public IObjectNode Context
        {
            get { return context.Target as IObjectNode ?? (MemoryMap == null ? null : MemoryMap.GetNodeParent()); }
            set
            {
                context.Target = value;

                if (value != null)
                {
                    IMemoryMap mm = value as IMemoryMap;
                    MemoryMap = mm ?? value.Children.OfType<IMemoryMap>().FirstOrDefault();
                }
                else
                    MemoryMap = null;
            }
        }

        private WeakReference memoryMap = new WeakReference(null);
        public IMemoryMap MemoryMap
        {
            get { return memoryMap.Target as IMemoryMap; }
            set { memoryMap.Target = value; }
        }

        /// <summary>
        /// A blank value or "All" in any case selects every register map; any other value must
        /// equal a map name exactly.
        /// </summary>
        private string mapName = "All";
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string MapName
        {
            get { return mapName; }
            set { mapName = value; }
        }

        private bool forceWrite;
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public bool ForceWrite
        {
            get { return forceWrite; }
            set { forceWrite = value; }
        }

        /// <summary>
        /// Gets or sets the excluded addresses.
        /// </summary>
        /// <value>
        /// The excluded addresses.
        /// </value>
        private int[] excludedAddresses = new int[0];
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = true)]
        public int[] ExcludedAddresses
        {
            get { return excludedAddresses; }
            set { excludedAddresses = value; }
        }

        private string pageGroupName = "All";
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3)]
        public string PageGroupName
        {
            get { return pageGroupName; }
            set { pageGroupName = value; }
        }

        /// <summary>
        /// A negative value steps through every page from 0 up to the largest page count, while
        /// zero or more writes only that page.
        /// </summary>
        private int pageIndex = -1;
        [TransactionProperties(IsScriptable = true, ScriptOrder = 4, ScriptBase16 = false)]
        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        private bool userChangesOnly;
        [TransactionProperties(IsScriptable = true, ScriptOrder = 5, ScriptBase16 = false)]
        public bool UserChangesOnly
        {
            get { return userChangesOnly; }
            set { userChangesOnly = value; }
        }

        private WriteRegisterTransaction writeTransaction;
        private WriteRegisterTransaction WriteSubTransaction
        {
            get
            {
                // Created on first use with the MemoryMap current at that moment. DoInvoke resets
                // it to null at the end, so a later run builds a new one bound to the map then in
                // use.
                if (writeTransaction == null)
                {
                    this.writeTransaction = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
                    this.writeTransaction.MemoryMap = this.MemoryMap;
                }

                return writeTransaction;
            }
            set { writeTransaction = value; }
        }

        private SelectPageTransaction pageSelect;
        private SelectPageTransaction SelectPageSubTransaction
        {
            get
            {
                if (pageSelect == null)
                {
                    this.pageSelect = TransactionManager.TransactionBroker.Create<SelectPageTransaction>();
                    this.pageSelect.MemoryMap = this.MemoryMap;
                }

                return pageSelect;
            }
            set { pageSelect = value; }
        }

        protected override void DoInvoke()
        {           
            bool includeExtraPageGroups = string.IsNullOrWhiteSpace(this.PageGroupName) || (this.PageGroupName.Equals("All", StringComparison.OrdinalIgnoreCase));
            IEnumerable<IRegisterMap> rmaps = string.IsNullOrWhiteSpace(this.MapName) || this.MapName.Equals("All", StringComparison.OrdinalIgnoreCase) ? this.MemoryMap.RegisterMaps : this.MemoryMap.RegisterMaps.Where(map => map.Name == this.MapName);

            // With a generic controller, the first selected map's controller writes the registers
            // of all selected maps in one call per page.
            var ctrl = this.MemoryMap.HasGenericController ? rmaps.Select(map => map.MapController).FirstOrDefault() : null;
            var regs = Enumerable.Empty<IRegister>();

            if (!rmaps.Any())
                throw new InvalidOperationException("No Register Map found to write!");

            // Page selector registers of the chosen groups are collected so DoWriteRegisters keeps
            // them apart from the data registers.
            var groups = includeExtraPageGroups ? this.MemoryMap.PageGroups.ToList() :  this.MemoryMap.PageGroups.Where(pg => pg.Name == this.PageGroupName).ToList();
            var pages = groups.SelectMany(pg => pg.PageSelector.Registers);

            var page = new int[groups.Count]; //pagegroups are not 1-1 index to collection index if hidden children are present.
            int count = 0;

            int maxPageCount = 0;
            foreach (var pg in groups)
            {
                // Active pages are stored in group order so the restore loop can match them by
                // position.
                page[count++] = pg.ActivePageIndex;
                if (pg.PageCount > maxPageCount)
                    maxPageCount = pg.PageCount;
            }
            
            int i = PageIndex >= 0 ? PageIndex : 0;

            // The loop runs once even when there are no page groups. Example: groups with 2 and 4
            // pages and PageIndex -1 give passes i = 0 to 3, and on passes 2 and 3 only the 4-page
            // group is switched and counted as active.
            do
            {
                // Groups with fewer pages than i keep their previous page.
                foreach (var pg in groups.Where(pg => i < pg.PageCount))
                    pg.ActivePageIndex = i;

                if (ctrl != null) //generic, single pass write
                {
                    //Only things in the first page make sense to write
                    if (i == 0 && includeExtraPageGroups != false)
                    {
                        regs = rmaps.SelectMany(map => map.Registers);
                        DoWriteRegisters(ctrl, regs, groups, pages);
                    }
                    else
                    {
                        var activePageGroups = groups.Where(pg => i < pg.PageCount).ToArray();
                        var pagedRegs = rmaps.SelectMany(map => map.Registers).OfType<IPagedRegister>().Where(reg => reg.PageGroup != null && activePageGroups.Contains(reg.PageGroup));
                        DoWriteRegisters(ctrl, pagedRegs, activePageGroups, activePageGroups.SelectMany(pg => pg.PageSelector.Registers));
                    }
                }
                else
                {
                    foreach (var mapctrl in rmaps)
                    {
                        // Each register map is written through its own controller, using the same
                        // rule for page 0 and the paged-only passes.
                        if (i == 0 && includeExtraPageGroups != false)
                        {
                            regs = mapctrl.Registers;
                            DoWriteRegisters(mapctrl.MapController, regs, groups, pages);
                        }
                        else
                        {
                            var activePageGroups = groups.Where(pg => i < pg.PageCount).ToArray();
                            var pagedRegs = mapctrl.Registers.OfType<IPagedRegister>().Where(reg => reg.PageGroup != null && activePageGroups.Contains(reg.PageGroup));
                            DoWriteRegisters(mapctrl.MapController, pagedRegs, activePageGroups, activePageGroups.SelectMany(pg => pg.PageSelector.Registers));
                        }
                    }
                }

                i++;
            }
            while (i < maxPageCount && PageIndex < 0);

            i = 0;
            // A group is reselected only if its active page differs from the stored index at the
            // same position.
            foreach (var pg in groups)
            {
                if (pg.ActivePageIndex != page[i])
                {
                    SelectPageSubTransaction.PageGroupName = pg.Name;
                    SelectPageSubTransaction.PageIndex = page[i];
                    SelectPageSubTransaction.ForceSelect = false; //this may restore changed register to, well, it's own state
                    TransactionManager.ExecuteTransaction(SelectPageSubTransaction);
                    SelectPageSubTransaction.TryThrow();
                }
                i++;
            }

            WriteSubTransaction = null;
            SelectPageSubTransaction = null;
        }

        /// <summary>
        /// Initializes the clone.
        /// </summary>
        /// <param name="clone">The clone.</param>
        protected override void InitializeClone(Transaction clone)
        {
            WriteRegisterMapTransaction wr = (WriteRegisterMapTransaction)clone;
            wr.context = new WeakReference(this.context.Target);
            wr.memoryMap = new WeakReference(this.memoryMap.Target);
            // The exclusion array is copied so edits on one transaction don't reach the other, and
            // the sub-transactions are cleared so the clone builds its own.
            wr.excludedAddresses = (int[])this.ExcludedAddresses.Clone();
            wr.WriteSubTransaction = null;
            wr.SelectPageSubTransaction = null;
        }

        /// <summary>
        /// Determines whether the specified reg is safe to write.
        /// </summary>
        /// <param name="reg">The reg.</param>
        /// <returns></returns>
        private static bool IsSafeWriteable(IRegister reg)
        {
            bool foundWriteable = false;
            // Returns false as soon as any slice is WriteOnce or ReadOnlyWriteOnce. It returns
            // true only when at least one slice is ReadWrite or WriteOnly, so a register with no
            // slices gives false.
            foreach (IBitSlice slice in reg.Slices)
            {
                if (slice.AccessMode == BitAccessMode.WriteOnce || slice.AccessMode == BitAccessMode.ReadOnlyWriteOnce)
                    return false;
                else if (slice.AccessMode == BitAccessMode.ReadWrite || slice.AccessMode == BitAccessMode.WriteOnly)
                    foundWriteable = true;
            }

            return foundWriteable;
        }

        /// <summary>
        /// Determines whether [is write required] [the specified reg].
        /// </summary>
        /// <param name="reg">The reg.</param>
        /// <returns></returns>
        private bool IsWriteRequired(IRegister reg)
        {
            // ForceWrite selects every register, and UserChangesOnly also requires LastOperation
            // None on a dirty register.
            if (this.ForceWrite)
                return true;

            if (this.UserChangesOnly)
                return reg.State == BitElementState.Dirty && reg.LastOperation == BitOperation.None;

            return reg.State == BitElementState.Dirty;
        }

        /// <summary>
        /// Writes the registers.
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="registers">The registers.</param>
        /// <param name="activePageGroups"></param>
        /// <param name="pageSelectors"></param>
        private void DoWriteRegisters(IRegisterMapController ctrl, IEnumerable<IRegister> registers, IEnumerable<PageGroup> activePageGroups, IEnumerable<IRegister> pageSelectors)
        {
            // Each kept register must need a write, pass IsSafeWriteable, lie outside
            // ExcludedAddresses and not be a page selector, and the kept registers are ordered by
            // ascending address.
            registers = registers.Where(reg => this.IsWriteRequired(reg)
                                               && ((IsSafeWriteable(reg) && !this.excludedAddresses.Contains(reg.Address))
                                               && !pageSelectors.Contains(reg))).OrderBy(reg => reg.Address);

            // When no register passes, no page selector is written either.
            if (!registers.Any())
                return;

            if (!Expand)
            {
                // Page selectors that are dirty, or all of them under ForceWrite, go ahead of the
                // data registers in the same batch without the safety and exclusion checks.
                registers = pageSelectors.Where(reg => ForceWrite || reg.State == BitElementState.Dirty).Concat(registers);
                ctrl.WriteRegisters(registers);
            }
            else
            {
                // This branch does not use ctrl. Each active group first runs SelectPage with
                // index -1, then each register is written by its own WriteRegisterTransaction,
                // with TryThrow called after each run.
                foreach (var pg in activePageGroups)
                {
                    this.SelectPageSubTransaction.PageGroupName = pg.Name;
                    this.SelectPageSubTransaction.PageIndex = -1;
                    TransactionManager.ExecuteTransaction(this.SelectPageSubTransaction);
                    this.SelectPageSubTransaction.TryThrow();
                }

                foreach (IRegister reg in registers)
                {
                    this.WriteSubTransaction.RegisterToWrite = reg;
                    TransactionManager.ExecuteTransaction(this.WriteSubTransaction);
                    this.WriteSubTransaction.TryThrow();
                }
            }
        }
    }   
}
