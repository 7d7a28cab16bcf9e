/*
 * Reads the software-level value of one bitfield from the memory map, finding it by its UniqueId,
 * and keeps that value for GetResult to report as hex. A script supplies BitfieldName and
 * optionally PageIndex; code can instead assign BitfieldToRead, which copies that bitfield's
 * UniqueId into BitfieldName. Each run looks the bitfield up by that id again, and for a paged
 * bitfield it reads either the requested page or the page that is active at run time.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// A Transaction to read a bitfield value from the MemMap.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "GetBitfield", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Gets the hex formatted software value of a specified bitfield. [BitfieldName][PageIndex].")]
    public class GetBitfieldTransaction : MemoryMapTransactionResultBase<BigInteger>, ISerializableResultTransaction
    {
        #region Private Fields

        /// <summary>
        /// Held weakly, so this transaction does not keep the bitfield alive; the BitfieldToRead
        /// getter returns null once the target is collected or cleared.
        /// </summary>
        private WeakReference bitfieldToRead = new WeakReference(null);
        private string bitfieldName = String.Empty;
        /// <summary>
        /// Any value other than -1 is passed as a page index to paged bitfields and is ignored for
        /// unpaged ones.
        /// </summary>
        private int pageIndex = -1;
        private BigInteger result;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Returns the hex formatted bitfield value as a response item.
        /// </summary>
        /// <returns>An IResponseItem object.</returns>
        public IResponseItem GetResult()
        {
            // The pattern 0x{0:x} renders the value as lowercase hex, so a stored value of 26 is
            // reported as 0x1a.
            lock (LockObject)
                return new SingleValueResultItem("0x{0:x}".FormatCurrent(result));
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = false, HelpText = "The BitfieldName of the bitfield to return.")]
        public string BitfieldName
        {
            get
            {
                lock (LockObject)
                    return bitfieldName;
            }
            set
            {
                lock (LockObject)
                {
                    if (bitfieldName != value)
                        bitfieldName = value;
                }
            }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = false, DefaultValue = "-1", HelpText = "The PageIndex of the bitfield to read.")]
        public int PageIndex
        {
            get
            {
                lock (LockObject)
                    return pageIndex;
            }
            set
            {
                lock (LockObject)
                {
                    if (pageIndex != value)
                    {
                        pageIndex = value;
                        // Changing the page drops the weakly held bitfield, but BitfieldName keeps
                        // its value, so the next run still finds the same bitfield by id.
                        bitfieldToRead.Target = null;
                    }
                }
            }
        }

        public IBitField BitfieldToRead
        {
            get
            {
                lock (LockObject)
                    return bitfieldToRead.Target as IBitField;
            }
            set
            {
                lock (LockObject)
                {
                    if (bitfieldToRead.Target != value)
                    {
                        bitfieldToRead.Target = value;
                        // The lookup in DoInvokeForResult uses only bitfieldName, so this copied
                        // UniqueId is what makes an assigned bitfield the one that gets read.
                        bitfieldName = value.UniqueId;
                    }
                }
            }
        }
        #endregion Public Methods

        #region Protected Methods

        protected override BigInteger DoInvokeForResult()
        {
            ExceptionHelpers.AssertParameterNotNull(MemoryMap, "MemoryMap");
                        
            // Matches on UniqueId, not Name, and takes the first match; an unknown id raises
            // ArgumentException naming that id.
            IBitField bitfield = MemoryMap.BitFields.FirstOrDefault(bf => bf.UniqueId == bitfieldName);
            if (bitfield == null)
                throw new ArgumentException("Cannot find bitfield \"{0}\".  Use GetBitfields to see what bitfields are available.".FormatCurrent(bitfieldName));

            IPagedBitField paged = bitfield as IPagedBitField;

            if (paged != null)
            {
                // A value of -1 reads the page that is active at the time of each run.
                int page = pageIndex;
                if (page == -1)
                    page = paged.PageGroup.ActivePageIndex;
                result = paged.GetData(page, DeviceDataLevel.Software);
            }
            else 
                    result = bitfield.GetData(DeviceDataLevel.Software);

            return result;
        }

        protected override void InitializeClone(Transaction clone)
        {
            // Gives the clone its own WeakReference to the same bitfield, so clearing the target
            // on one copy, as the PageIndex setter does, leaves the other copy untouched.
            base.InitializeClone(clone);
            (clone as GetBitfieldTransaction).bitfieldToRead = new WeakReference(bitfieldToRead.Target);
        }

        #endregion Protected Methods
    }
}
