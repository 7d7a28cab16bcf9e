/*
 * Reads one bitfield's value from the device and keeps it as the transaction result.
 * DoInvokeForResult finds the bitfield by its UniqueId, collects its registers and finds the
 * register map that holds the first one. While holding read-write access to the memory map, it
 * reads those registers through that map's controller and then takes the bitfield's cached value.
 * For a paged bitfield asking for a page other than the active one, it selects that page with a
 * lazily created SelectPageTransaction, reads, selects the earlier page again and then takes the
 * cached data for the requested page. GetResult turns the stored value into a hex string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
namespace DortaTor.Csa.Evaluation.Control
{
    using Transactions = DortaTor.Csa.Transactions.TransactionManager;
    using DortaTor.Csa.Evaluation.Devices.Parameters;

    /// <summary>
    /// Definition of a transaction used to read the value of a specified BitField.
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "ReadBitfield",
        UpdatesHardware = false,
        UpdatesDevice = true,
        HelpText = "Gets the hex formatted ACE.Device value of a specified bitfield. [BitfieldName][PageIndex].")]
    public class ReadBitfieldTransaction :
        MemoryMapTransactionResultBase<BigInteger>,
        ISerializableResultTransaction
    {
        #region Fields
        /// <summary>
        /// Target is set through BitfieldToRead and cleared whenever BitfieldName or PageIndex
        /// changes. DoInvokeForResult finds its bitfield by bitfieldName, not through this
        /// reference.
        /// </summary>
        private WeakReference bitfieldToRead = new WeakReference(null);
        /// <summary>
        /// -1 means the page that is active at run time; any other value is passed on as a page
        /// index of the bitfield's page group.
        /// </summary>
        private int pageIndex = -1;
        private string bitfieldName = string.Empty;

        /// <summary>
        /// Holds the value from the last run that reached an assignment; GetResult formats it, and
        /// it stays zero until then.
        /// </summary>
        private BigInteger result;
        /// <summary>
        /// Filled on first use by SelectPageSubTransaction; clones reset it to null so they never
        /// share one instance.
        /// </summary>
        private SelectPageTransaction pageSelect;
        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets the bitfield to read.
        /// </summary>
        public IBitField BitfieldToRead
        {
            get
            {
                lock (LockObject)
                {
                    return bitfieldToRead.Target as IBitField;
                }
            }
            set
            {
                lock (LockObject)
                {
                    if (bitfieldToRead.Target != value)
                    {
                        bitfieldToRead.Target = value;
                        // The name follows the new bitfield, so the name lookup in
                        // DoInvokeForResult finds this same field; value must be non-null here
                        // because its UniqueId is read.
                        bitfieldName = value.UniqueId;
                    }
                }
            }
        }

        /// <summary>
        /// Gets and sets the name of the bit field to read.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = false,
            HelpText = "The BitfieldName of the bitfield to read.")]
        public string BitfieldName
        {
            get
            {
                lock (LockObject)
                {
                    return bitfieldName;
                }
            }
            set
            {
                lock (LockObject)
                {
                    if (bitfieldName != value)
                    {
                        bitfieldName = value;
                        // Dropping the held bitfield keeps it from disagreeing with the new name.
                        bitfieldToRead.Target = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets and sets the page index to read.
        /// <value>-1 = Use Active Page, 0..x = Specific pages.</value>
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = false,
           DefaultValue = "-1", HelpText = "The PageIndex of the bitfield to read.")]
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
                    if (pageIndex != value)
                    {
                        pageIndex = value;
                        // A page change also clears the held bitfield, as the name setter does.
                        bitfieldToRead.Target = null;
                    }
                }
            }
        }

        private SelectPageTransaction SelectPageSubTransaction
        {
            get
            {
                if (pageSelect == null)
                {
                    // The memory map is copied only at creation, so a later change to MemoryMap
                    // does not reach an existing sub-transaction.
                    pageSelect = Transactions.TransactionBroker.Create<SelectPageTransaction>();
                    pageSelect.MemoryMap = MemoryMap;
                }

                return pageSelect;
            }

            set
            {
                pageSelect = value;
            }
        }

        #endregion Properties

        #region Transaction Method Implementations

        /// <summary>
        /// Gets the current result item for this transaction.
        /// </summary>
        /// <returns>The result item at the time of the call.</returns>
        public IResponseItem GetResult()
        {
            lock (LockObject)
            {
                // Lowercase hex with a 0x prefix, taken under the lock so the value can't change
                // mid-format; e.g. 26 becomes "0x1a".
                return new SingleValueResultItem($"0x{result:x}");
            }
        }

        #endregion

        #region Transaction Method Overrides

        /// <summary>
        /// Defines the core operation of this <see cref="Transaction"/>.
        /// </summary>
        protected override BigInteger DoInvokeForResult()
        {
            ExceptionHelpers.AssertParameterNotNull(MemoryMap, "MemoryMap");

            // Matching is exact and case-sensitive; if several bitfields share the name, the first
            // one wins.
            IBitField bitField = MemoryMap.BitFields.FirstOrDefault(
                (bf) => bf.UniqueId == bitfieldName);
            if (bitField == null)
            {
                throw new ArgumentException($"Cannot find bitfield \"{bitfieldName}\"." +
                    $"  Use GetBitfields to see what bitfields are available.");
            }

            IEnumerable<IRegister> regs = bitField.GetRegistersWithinElement(true);

            if (!regs.Any())
            {
                throw new ArgumentException(
                    $"Cannot find any registers associated with bitfield \"{bitfieldName}\", check the YODA/SP1/SPACE file is valid.");
            }

            // Only the first register is checked, and all of the bitfield's registers are then
            // read through this one map's controller.
            IRegisterMap rmap = MemoryMap.RegisterMaps.FirstOrDefault(rmap1 => rmap1.Registers.Contains(regs.ElementAt(0)));

            if (rmap == null)
            {
                throw new ArgumentException(
                    $"Could not find a register map containing registers associated with bitfield \"{bitfieldName}\"");
            }

            // Access is held for the whole read, including any page switch and the switch back.
            using (MemoryMap.AccessControl.GetAccess(ThreadSafe.AccessLevel.ReadWrite))
            {
                if (bitField is IPagedBitField field)
                {
                    // A PageIndex of -1 reads the page that is active at the time of each run.
                    if (pageIndex == -1 || pageIndex == field.PageGroup.ActivePageIndex)
                    {
                        // The active index is captured so that the cached data is taken for the
                        // same page that was just read.
                        int activePageIndex = field.PageGroup.ActivePageIndex;

                        rmap.MapController.ReadRegisters(regs, false);
                        result = field.GetData(activePageIndex, DeviceDataLevel.Cached);
                    }
                    else
                    {
                        // Remembered so that the page group can be set back to it after the read.
                        int activepage = field.PageGroup.ActivePageIndex;
                        SelectPageSubTransaction.PageGroupName = field.PageGroup.Name;
                        // With ForceSelect false, the sub-transaction writes only page-selector
                        // registers whose state is Dirty.
                        SelectPageSubTransaction.ForceSelect = false;
                        SelectPageSubTransaction.PageIndex = pageIndex;

                        Transactions.ExecuteTransaction(SelectPageSubTransaction);
                        // Any failure in the sub-transaction surfaces here as an exception, so the
                        // registers are not read after a failed selection.
                        SelectPageSubTransaction.TryThrow();

                        rmap.MapController.ReadRegisters(regs, false);

                        // The same sub-transaction instance is reused with only PageIndex changed,
                        // which sets the original page again.
                        SelectPageSubTransaction.PageIndex = activepage;
                        Transactions.ExecuteTransaction(SelectPageSubTransaction);
                        SelectPageSubTransaction.TryThrow();

                        // The cached value for the requested page comes from the read done while
                        // that page was selected; e.g. with pageIndex 2 and active page 0, page 2
                        // is selected, read and left, and page 2's cached data is returned.
                        result = field.GetData(pageIndex, DeviceDataLevel.Cached);
                    }
                }
                else
                {
                    rmap.MapController.ReadRegisters(regs, false);
                    // A non-paged bitfield ignores pageIndex entirely.
                    result = bitField.GetData(DeviceDataLevel.Cached);
                }
            }

            return result;
        }

        /// <summary>
        /// Initializes the clone instance of this transaction.
        /// </summary>
        /// <param name="clone">The transaction being cloned.</param>
        protected override void InitializeClone(Transaction clone)
        {
            // The clone gets its own weak reference to the same bitfield and no sub-transaction,
            // so it creates its own page selector on first use.
            base.InitializeClone(clone);

            (clone as ReadBitfieldTransaction).bitfieldToRead = new WeakReference(bitfieldToRead.Target);
            (clone as ReadBitfieldTransaction).pageSelect = null;
        }

        #endregion
    }
}
