/*
 * Reads the register maps of a memory map from the device. The read can be limited to one map, one
 * page group and one page, and each page group is left on the page that was active before the
 * read. DoInvoke suspends events and holds read-write access while DoReadMemoryMap picks the maps
 * and page groups, records their active pages, and hands off to the generic or per-map reading
 * path. Both paths walk pages in a do-while loop: they select pages through a shared select-page
 * sub transaction and read through DoReadRegisters, which either makes one batch call on the
 * controller or runs a read sub transaction for each register. The sub transactions are created on
 * first use, bound to this MemoryMap, and dropped after each invocation.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Events;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Read Register Map
    /// </summary>
    public class RawReadRegisterMapTransaction : MemoryMapTransactionBase
    {
        /// <summary>
        /// Both name filters default to "All"; DoReadMemoryMap treats a blank value or "All" as no
        /// filter.
        /// </summary>
        private string mapName = "All";
        private string pageGroupName = "All";
        /// <summary>
        /// Any negative value makes the page loops walk every page; zero or more reads only that
        /// page.
        /// </summary>
        private int pageIndex = -1;

        private RawReadRegisterTransaction readTransaction;
        private SelectPageTransaction pageSelect;

        #region Transaction Options

        /// <summary>
        /// The name of the register map to read from the device.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "All")]
        public string MapName
        {
            get
            {
                lock (LockObject)
                {
                    return this.mapName;
                }
            }
            set
            {
                lock (LockObject)
                {
                    this.mapName = value;
                }
            }
        }

        /// <summary>
        /// The name of the page group to read from the device.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "All")]
        public string PageGroupName
        {
            get
            {
                lock (LockObject)
                {
                    return this.pageGroupName;
                }
            }
            set
            {
                lock (LockObject)
                {
                    this.pageGroupName = value;
                }
            }
        }

        /// <summary>
        /// The index of the page to read from the device. Use -1 to read all pages.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = false, DefaultValue = "-1")]
        public int PageIndex
        {
            get
            {
                lock (LockObject)
                {
                    return this.pageIndex;
                }
            }
            set
            {
                lock (LockObject)
                {
                    this.pageIndex = value;
                }
            }
        }

        /// <summary>
        /// When an override returns false, the per-register path creates a ReadRegisterTransaction
        /// instead of the raw one, and DoReadRegisters passes false to the controller's batch read.
        /// </summary>
        protected virtual bool DeviceOnly
        {
            get
            {
                return true;
            }
        }

        #endregion

        /// <summary>
        /// Created from the broker on first use and bound to the MemoryMap current at that moment;
        /// setting null forces a fresh one next time, which is how DoInvoke and InitializeClone
        /// detach it.
        /// </summary>
        private RawReadRegisterTransaction ReadSubTransaction
        {
            get
            {
                if (readTransaction == null)
                {
                    if (DeviceOnly)
                        readTransaction = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
                    else
                        readTransaction = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
                    this.readTransaction.MemoryMap = this.MemoryMap;
                }
                return readTransaction;
            }
            set
            {
                readTransaction = value;
            }
        }
        /// <summary>
        /// One instance serves page walking, the initial forced select and the restore step, so
        /// each use sets all three options before executing it.
        /// </summary>
        private SelectPageTransaction SelectPageSubTransaction
        {
            get
            {
                if (pageSelect == null)
                {
                    pageSelect = TransactionManager.TransactionBroker.Create<SelectPageTransaction>();
                    pageSelect.MemoryMap = this.MemoryMap;
                }
                return pageSelect;
            }
            set
            {
                pageSelect = value;
            }
        }

        protected override void DoInvoke()
        {
            // Events stay suspended for the whole read and are resumed in finally even if reading
            // throws. The sub transactions are cleared there too, after DoReadMemoryMap has
            // already restored the active pages in its own finally.
            EventMediator med = Context.GetMediator();
            try
            {
                med.SuspendEvents();
                using (MemoryMap.AccessControl.GetAccess(AccessLevel.ReadWrite))
                {
                    this.DoReadMemoryMap();
                }
            }
            finally
            {
                // Clean up our sub transactions here
                ReadSubTransaction = null;
                SelectPageSubTransaction = null;

                med.ResumeEvents();
            }
        }

        /// <summary>
        /// The clone must build its own sub transactions rather than share this instance's, so both
        /// are cleared after the base copy.
        /// </summary>
        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            RawReadRegisterMapTransaction cloned = (RawReadRegisterMapTransaction)clone;
            cloned.ReadSubTransaction = null;
            cloned.SelectPageSubTransaction = null;
        }

        void DoReadMemoryMap()
        {
            // Iterate all the register maps
            bool readGlobal = (string.IsNullOrWhiteSpace(PageGroupName)) || PageGroupName.Equals("All", StringComparison.OrdinalIgnoreCase);
            // readGlobal is true for a blank or "All" group name; it takes every page group and
            // lets page 0 read all registers at once. Otherwise maps and groups are matched by
            // exact name, and an empty map list throws before any page is touched.
            List<IRegisterMap> regmaps = MemoryMap.RegisterMaps.Where(map =>
                                            string.IsNullOrWhiteSpace(MapName) ||
                                            MapName.EqualsOrdinal("All", true) ||
                                            map.Name == MapName).ToList();

            if (!regmaps.Any())
                throw new InvalidOperationException("No Register Map found to read!");

            // Groups are sorted by name, and storedActivePages is built from this same list, so
            // RestoreActivePages can pair groups and stored indexes by position.
            var pageGroups = readGlobal ? (from pg in MemoryMap.PageGroups
                                           orderby pg.Name
                                           select pg).ToList() :
                                            (from pg in MemoryMap.PageGroups
                                             where pg.Name == PageGroupName
                                             orderby pg.Name
                                             select pg).ToList();
            var storedActivePages = pageGroups.Select(group => group.ActivePageIndex).ToList();

            try
            {
                // With a generic controller the registers of all selected maps are read together;
                // otherwise each map is read through its own controller.
                if (MemoryMap.HasGenericController)
                {
                    DoReadGenericController(readGlobal, regmaps, pageGroups);
                }
                else
                {
                    DoReadSpecificController(readGlobal, regmaps, pageGroups);
                }
            }
            finally
            {
                // Re-select active pages
                RestoreActivePages(pageGroups, storedActivePages);
            }
        }

        /// <summary>
        /// Walks pages map by map. For example, with PageIndex -1 and groups of 2 and 4 pages,
        /// pagecount is 4. Page 0 reads every register of each map. Page 1 selects page 1 in both
        /// groups and reads their paged registers. Pages 2 and 3 select only the 4-page group.
        /// </summary>
        private void DoReadSpecificController(bool readGlobal, List<IRegisterMap> regmaps, List<PageGroup> pageGroups)
        {
            var pagecount = pageGroups.Any() ? pageGroups.Max(group => group.PageCount) : 0;

            // A non-negative PageIndex runs the loop body once, since the while condition then
            // fails; an index beyond every group's PageCount selects no group and reads an empty
            // register set.
            var pageToRead = PageIndex >= 0 ? PageIndex : 0;
            do
            {
                CheckInitialPageSelect(pageGroups, pageToRead);

                foreach (var map in regmaps)
                {
                    // Page 0 in a global read takes all registers, unpaged ones included. Every
                    // other case reads only paged registers that belong to the groups selected for
                    // this page.
                    if (pageToRead == 0 && readGlobal)
                    {
                        this.DoReadRegisters(map.Registers, map.MapController);
                    }
                    else
                    {
                        var activePageGroups = pageGroups.Where(pg => pageToRead < pg.PageCount).ToList();
                        foreach (var group in activePageGroups)
                        {
                            this.SelectPageSubTransaction.PageGroupName = group.Name;
                            this.SelectPageSubTransaction.PageIndex = pageToRead;
                            this.SelectPageSubTransaction.ForceSelect = false;
                            TransactionManager.ExecuteTransaction(this.SelectPageSubTransaction);
                            this.SelectPageSubTransaction.TryThrow();
                        }

                        // Only get paged registers in selected page groups
                        var regs = map.Registers.OfType<IPagedRegister>().Where(reg => reg.PageGroup != null && activePageGroups.Contains(reg.PageGroup));
                        this.DoReadRegisters(regs, map.MapController);
                    }
                }
                pageToRead++;
            } while (pageToRead < pagecount && PageIndex < 0);
        }


        /// <summary>
        /// Same page walk as DoReadSpecificController, but the registers of all selected maps are
        /// merged into one read per page through the first map's controller; regmaps is known to be
        /// non-empty here.
        /// </summary>
        private void DoReadGenericController(bool readGlobal, List<IRegisterMap> regmaps, List<PageGroup> pageGroups)
        {
            var ctr = regmaps.Select(map => map.MapController).FirstOrDefault();
            IEnumerable<IRegister> regs = Enumerable.Empty<IRegister>();

            var pageToRead = PageIndex >= 0 ? PageIndex : 0;
            var pagecount = pageGroups.Any() ? pageGroups.Max(group => group.PageCount) : 0;
            do
            {
                CheckInitialPageSelect(pageGroups, pageToRead);

                if (pageToRead == 0 && readGlobal)
                {
                    regs = regmaps.SelectMany(map => map.Registers);
                    this.DoReadRegisters(regs, ctr);
                }
                else
                {
                    var activePageGroups = pageGroups.Where(pg => pageToRead < pg.PageCount).ToList();
                    foreach (var group in activePageGroups)
                    {
                        this.SelectPageSubTransaction.PageGroupName = group.Name;
                        this.SelectPageSubTransaction.PageIndex = pageToRead;
                        this.SelectPageSubTransaction.ForceSelect = false;
                        TransactionManager.ExecuteTransaction(this.SelectPageSubTransaction);
                        this.SelectPageSubTransaction.TryThrow();
                    }
                    regs = regmaps.SelectMany(map => map.Registers)
                                                        .OfType<IPagedRegister>()
                                                        .Where(reg => reg.PageGroup != null && activePageGroups.Contains(reg.PageGroup));
                    this.DoReadRegisters(regs, ctr);
                }
                pageToRead++;
            } while (pageToRead < pagecount && PageIndex < 0);
        }

        /// <summary>
        /// Runs only for page 0 and only when there are page groups. It forces a select with the
        /// configured PageGroupName passed as given, which may be "All" or blank, before the first
        /// page is read.
        /// </summary>
        private void CheckInitialPageSelect(List<PageGroup> pageGroups, int i)
        {
            if (pageGroups.Any() && i == 0)
            {
                this.SelectPageSubTransaction.PageGroupName = this.PageGroupName;
                this.SelectPageSubTransaction.PageIndex = i;
                this.SelectPageSubTransaction.ForceSelect = true;
                TransactionManager.ExecuteTransaction(this.SelectPageSubTransaction);
                this.SelectPageSubTransaction.TryThrow();
            }
        }

        /// <summary>
        /// Puts each group back on the page recorded before reading, pairing groups and stored
        /// indexes by position; a failed select throws through TryThrow and ends the loop.
        /// </summary>
        private void RestoreActivePages(List<PageGroup> pageGroups, List<int> storedActivePages)
        {
            int index = 0;
            foreach (var group in pageGroups)
            {
                this.SelectPageSubTransaction.PageGroupName = group.Name;
                this.SelectPageSubTransaction.PageIndex = storedActivePages[index++];
                this.SelectPageSubTransaction.ForceSelect = false;
                TransactionManager.ExecuteTransaction(this.SelectPageSubTransaction);
                this.SelectPageSubTransaction.TryThrow();
            }
        }

        private void DoReadRegisters(IEnumerable<IRegister> registers, IRegisterMapController regCtrl)
        {
            //Sure some are already in order, but make sure they'll come out that way, because it matters!
            registers = registers.OrderBy(reg => reg.Address);
            // With Expand off, the whole sorted set goes to the controller in one call. Otherwise
            // each register runs as its own read sub transaction, and TryThrow stops at the first
            // failure.
            if (!Expand)
            {
                regCtrl.ReadRegisters(registers, DeviceOnly);
            }
            else
            {
                foreach (var reg in registers)
                {
                    this.ReadSubTransaction.RegisterToRead = reg;
                    TransactionManager.ExecuteTransaction(this.ReadSubTransaction);
                    this.ReadSubTransaction.TryThrow();
                }
            }
        }
    }
}
