using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Objects;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// A transaction that writes back a memory map based upon its current software values.
    /// This can be either a single register map or a collection of them.
    /// It may also be done on a single page group or all page groups.
    /// The user can specify a sigle active page of the paged groups to write back although for full device operation the page groups should all be returned to 0.
    /// Finally the user can specify registers that should be excluded from the list of those written.
    /// {section:Source}TransactionControl\WriteRegisterMapTransaction.cs{/section}
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "WriteRegisterMap", UpdatesHardware = true, UpdatesDevice = true, UpdatesSoftware = true, HelpText = "Writes a register map based on the current software value.")]
    public class WriteRegisterMapTransaction : MemoryMapTransactionBase
    {
        private bool forceWrite;
        private WriteRegisterTransaction writeRegisterTransaction;
        private WriteBitfieldTransaction writeBitfieldTransaction;
        private SelectPageTransaction pageSelect;
        private string mapName = "All";
        private int[] excludedAddresses = Array.Empty<int>();
        private string pageGroupName = "All";
        private int pageIndex = -1;
        private bool userChangesOnly;
        private OrderByOption order;

        /// <summary>
        /// Gets or sets the name of the map to write to if performing a map based write.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "All", HelpText = "The Register Map to write back")]
        public string MapName
        {
            get { lock (LockObject) { return mapName; } }
            set { lock (LockObject) { mapName = value; } }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the sub transactions should be forced regardless of values.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "false", HelpText = "Force the write down of register values regardless of whether they are modified or not")]
        public bool ForceWrite
        {
            get { lock (LockObject) { return forceWrite; } }
            set { lock (LockObject) { forceWrite = value; } }
        }

        /// <summary>
        /// Gets or sets the array of addresses for the registers that should not be written.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Returned array is required.")]
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = true, DefaultValue = "", HelpText = "The array of excluded addresses. These might be volatile, page select, write-to-clear, reset control, Main-Sub sync or I/O update registers that would adversely affect the operation.")]
        public int[] ExcludedAddresses
        {
            get { lock (LockObject) { return excludedAddresses; } }
            set { lock (LockObject) { excludedAddresses = value; } }
        }

        /// <summary>
        /// Gets or sets the name of the page group to write to when writing by page.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3, DefaultValue = "All", HelpText = "The specific Page Group the register map should be written to. All is the default and results in all page groups being written. For any valid page group being specified global unpaged registers may not be written. Note that Global sections of paged registers will be written.")]
        public string PageGroupName
        {
            get { lock (LockObject) { return pageGroupName; } }
            set { lock (LockObject) { pageGroupName = value; } }
        }

        /// <summary>
        /// Gets or sets the index of the page to write.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 4, ScriptBase16 = false, DefaultValue = "-1", HelpText = "The specific Page Group index that should be written. -1 is the default and resuts in all pages being written")]
        public int PageIndex
        {
            get { lock (LockObject) { return pageIndex; } }
            set { lock (LockObject) { pageIndex = value; } }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to write just registers that the user has changed via the property bag.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 5, ScriptBase16 = false, DefaultValue = "false", HelpText = "Decides whether dirty registers will be written. The default is false all dirty registers will be written.")]
        public bool UserChangesOnly
        {
            get { lock (LockObject) { return userChangesOnly; } }
            set { lock (LockObject) { userChangesOnly = value; } }
        }

        /// <summary>
        /// Gets or sets a value indicating the order in which to evaluate and write the registers.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 6, ScriptBase16 = false, DefaultValue = "Ascending", HelpText = "The order in which the registers are updated")]
        public OrderByOption Order
        {
            get { lock (LockObject) { return order; } }
            set { lock (LockObject) { order = value; } }
        }

        private WriteRegisterTransaction WriteRegisterSubTransaction
        {
            get
            {
                if (writeRegisterTransaction == null)
                {
                    writeRegisterTransaction = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
                    writeRegisterTransaction.MemoryMap = MemoryMap;
                }

                return writeRegisterTransaction;
            }

            set => writeRegisterTransaction = value;
        }

        private WriteBitfieldTransaction WriteBitfieldSubTransaction
        {
            get
            {
                if (writeBitfieldTransaction == null)
                {
                    writeBitfieldTransaction = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
                    writeBitfieldTransaction.MemoryMap = MemoryMap;
                }

                return writeBitfieldTransaction;
            }

            set => writeBitfieldTransaction = value;
        }

        private SelectPageTransaction SelectPageSubTransaction
        {
            get
            {
                if (pageSelect == null)
                {
                    pageSelect = TransactionManager.TransactionBroker.Create<SelectPageTransaction>();
                    pageSelect.MemoryMap = MemoryMap;
                }

                return pageSelect;
            }

            set => pageSelect = value;
        }

        /// <inheritdoc/>
        protected override void DoInvoke()
        {
            var eventMediator = Context.GetMediator();
            try
            {
                eventMediator.SuspendEvents();
                DoWriteMemoryMap();
            }
            finally
            {
                eventMediator.ResumeEvents();
                WriteRegisterSubTransaction = null;
                WriteBitfieldSubTransaction = null;
                SelectPageSubTransaction = null;
            }
        }

        /// <inheritdoc/>
        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            var registerMapTransactionClone = (WriteRegisterMapTransaction)clone;
            registerMapTransactionClone.excludedAddresses = (int[])excludedAddresses?.Clone();
            registerMapTransactionClone.WriteRegisterSubTransaction = null;
            registerMapTransactionClone.WriteBitfieldSubTransaction = null;
            registerMapTransactionClone.SelectPageSubTransaction = null;
        }

        /// <summary>
        /// Does the register contain elements that would not violate the rules about volatile or reset behaviours.
        /// </summary>
        /// <param name="reg">The register to check.</param>
        /// <returns>true if the register is safe to write.</returns>
        private static bool IsSafeWriteable(IRegister reg)
        {
            bool atLeastOneBitElementCanBeWritten = false;
            foreach (var element in reg.Slices)
            {
                // The memory map marks a read-only element that may change (or changes on reset) as ReadOnly and Volatile.
                if (element.AccessMode == BitAccessMode.ReadOnly && element.SideEffects.HasFlag(BitSideEffect.Volatile))
                {
                    return false;
                }

                if (element.AccessMode == BitAccessMode.ReadWrite ||
                    element.AccessMode == BitAccessMode.WriteOnly ||
                    element.CheckWriteStrobeAccess())
                {
                    atLeastOneBitElementCanBeWritten = true;
                }
            }

            return atLeastOneBitElementCanBeWritten;
        }

        private bool IsWriteRequired(IRegister reg)
        {
            if (ForceWrite)
            {
                return true;
            }
            else if (UserChangesOnly)
            {
                return reg.State == BitElementState.Dirty && reg.LastOperation == BitOperation.None;
            }
            else
            {
                return reg.State == BitElementState.Dirty;
            }
        }

        private void DoWriteMemoryMap()
        {
            bool writeGlobal = string.IsNullOrWhiteSpace(PageGroupName) || PageGroupName.Equals("All", StringComparison.OrdinalIgnoreCase);

            // get matching RegMaps.
            var regmaps = string.IsNullOrWhiteSpace(MapName) || MapName.Equals("All", StringComparison.OrdinalIgnoreCase)
                                    ? MemoryMap.RegisterMaps.ToList()
                                    : MemoryMap.RegisterMaps.Where(map => map.Name == MapName).ToList();

            if (!regmaps.Any())
            {
                throw new InvalidOperationException("No Register Map found to write!");
            }

            var pageGroups = writeGlobal ? MemoryMap.PageGroups.Select(pg => new KeyValuePair<PageGroup, System.Numerics.BigInteger>(pg, pg.PageSelector.PageSelectorBitField != null ? pg.PageSelector.PageSelectorBitField.Data : -1)).ToList()
                : MemoryMap.PageGroups.Where(pg => pg.Name == PageGroupName).Select(pg => new KeyValuePair<PageGroup, System.Numerics.BigInteger>(pg, pg.PageSelector.PageSelectorBitField != null ? pg.PageSelector.PageSelectorBitField.Data : -1)).ToList();
            var activePages = pageGroups.Select(group => group.Key.ActivePageIndex).ToList();
            try
            {
                using (MemoryMap.AccessControl.GetAccess(AccessLevel.Write))
                {
                    if (MemoryMap.HasGenericController)
                    {
                        DoWriteGenericController(writeGlobal, regmaps, pageGroups.Select(pg => pg.Key).ToList());
                    }
                    else
                    {
                        DoWriteSpecificController(writeGlobal, regmaps, pageGroups.Select(pg => pg.Key).ToList());
                    }
                }
            }
            finally
            {
                // Restore active pages.
                RestoreActivePages(pageGroups, activePages);
            }
        }

        private void DoWriteSpecificController(bool writeGlobal, List<IRegisterMap> regmaps, List<PageGroup> pageGroups)
        {
            var pageSelectors = pageGroups.SelectMany(pg => pg.PageSelector.Registers);

            var maxcount = pageGroups.Any() ? pageGroups.Max(group => group.PageCount) : 0;
            var index = PageIndex >= 0 ? PageIndex : 0;

            // work down so that the page will be 0
            do
            {
                UpdateActivePage(pageGroups, index);
                foreach (var map in regmaps)
                {
                    if (index == 0 && writeGlobal)
                    {
                        DoWriteRegisters(map.MapController, map.Registers, pageGroups, pageSelectors);
                    }
                    else
                    {
                        // Work out what might be relevant. Only do pagegroups with pagecounts greater than the active page.
                        PageGroup[] activePageGroups = pageGroups.Where(pg => index < pg.PageCount).ToArray();
                        var paged = map.Registers.OfType<IPagedRegister>().Where(reg => reg.PageGroup != null && activePageGroups.Contains(reg.PageGroup));
                        DoWriteRegisters(map.MapController, paged, activePageGroups, activePageGroups.SelectMany(pg => pg.PageSelector.Registers));
                    }
                }

                index++;
            }
            while (index < maxcount && PageIndex < 0);
        }

        private void DoWriteGenericController(bool writeGlobal, List<IRegisterMap> regmaps, List<PageGroup> pageGroups)
        {
            var pageSelectors = pageGroups.SelectMany(pg => pg.PageSelector.Registers);

            var regs = Enumerable.Empty<IRegister>();

            // Write
            var ctrl = regmaps.Select(map => map.MapController).FirstOrDefault();

            var maxcount = pageGroups.Any() ? pageGroups.Max(group => group.PageCount) : 0;
            var index = PageIndex >= 0 ? PageIndex : 0;

            // work down so that the page will be 0
            do
            {
                UpdateActivePage(pageGroups, index);
                if (index == 0 && writeGlobal)
                {
                    regs = regmaps.SelectMany(map => map.Registers);
                    DoWriteRegisters(ctrl, regs, pageGroups, pageSelectors);
                }
                else
                {
                    // Work out what might be relevant. Only do pagegroups with pagecounts greater than the active page.
                    var activePageGroups = pageGroups.Where(pg => index < pg.PageCount).ToArray();
                    regs = regmaps.SelectMany(map => map.Registers).OfType<IPagedRegister>().Where(reg => reg.PageGroup != null && activePageGroups.Contains(reg.PageGroup));
                    DoWriteRegisters(ctrl, regs, activePageGroups, activePageGroups.SelectMany(pg => pg.PageSelector.Registers));
                }

                index++;
            }
            while (index < maxcount && PageIndex < 0);
        }

        private void UpdateActivePage(List<PageGroup> pageGroups, int i)
        {
            foreach (var group in pageGroups)
            {
                if (i < group.PageCount)
                {
                    group.ActivePageIndex = i;
                }
            }
        }

        private void RestoreActivePages(List<KeyValuePair<PageGroup, System.Numerics.BigInteger>> pageGroups, List<int> storedActivePages)
        {
            int index = 0;
            foreach (var group in pageGroups)
            {
                // Select page.
                SelectPageSubTransaction.PageGroupName = group.Key.Name;
                SelectPageSubTransaction.PageIndex = storedActivePages[index++];
                SelectPageSubTransaction.ForceSelect = false;
                TransactionManager.ExecuteTransaction(SelectPageSubTransaction);
                SelectPageSubTransaction.TryThrow();

                // Write page selector.
                if (!group.Value.Equals(-1))
                {
                    WriteBitfieldSubTransaction.Data = group.Value;
                    WriteBitfieldSubTransaction.BitfieldToWrite = group.Key.PageSelector.PageSelectorBitField;
                    TransactionManager.ExecuteTransaction(WriteBitfieldSubTransaction);
                    WriteBitfieldSubTransaction.TryThrow();
                }
            }
        }

        private void DoWriteRegisters(IRegisterMapController ctrl, IEnumerable<IRegister> registers, IEnumerable<PageGroup> pageGroups, IEnumerable<IRegister> pageSelectors)
        {
            // Get registers to write.
            registers = registers.Where(reg => IsWriteRequired(reg) && IsSafeWriteable(reg) &&
                                               excludedAddresses?.Contains(reg.Address) != true &&
                                               !pageSelectors.Contains(reg));

            // Order?
            registers = Order == OrderByOption.Descending ? registers.OrderByDescending(reg => reg.Address) : registers.OrderBy(reg => reg.Address);

            if (!registers.Any())
            {
                return;
            }

            if (!Expand)
            {
                var pageSelections = pageSelectors.Where(reg => ForceWrite || reg.State == BitElementState.Dirty);
                registers = pageSelections.Concat(registers);
                ctrl.WriteRegisters(registers);
            }
            else
            {
                // Set active page as the user may have set it.
                foreach (var group in pageGroups)
                {
                    SelectPageSubTransaction.PageGroupName = group.Name;
                    SelectPageSubTransaction.PageIndex = -1;
                    TransactionManager.ExecuteTransaction(SelectPageSubTransaction);
                    SelectPageSubTransaction.TryThrow();
                }

                foreach (var reg in registers)
                {
                    // Write register.
                    WriteRegisterSubTransaction.RegisterToWrite = reg;
                    TransactionManager.ExecuteTransaction(WriteRegisterSubTransaction);
                    WriteRegisterSubTransaction.TryThrow();
                }
            }
        }
    }
}
