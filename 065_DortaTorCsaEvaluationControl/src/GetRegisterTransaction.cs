/*
 * Reads the software-level value of the register at a given address from the memory map and keeps
 * it for GetResult to report as hex. Scripts set Address, marked as base 16, and optionally
 * PageIndex; code can instead assign RegisterToRead, which copies that register's address. Each
 * run searches all register maps for the address, and for a paged register it reads either the
 * requested page or the page active at run time.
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
    /// A Transaction to read a register value from the MemMap.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "GetRegister", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Gets the hex formatted software value of the specified register.")]
    public class GetRegisterTransaction : MemoryMapTransactionResultBase<BigInteger>, ISerializableResultTransaction
    {
        #region Private Fields

        /// <summary>
        /// Held weakly, so this transaction does not keep the register alive; the RegisterToRead
        /// getter returns null once the target is collected or cleared.
        /// </summary>
        private WeakReference registerToRead = new WeakReference(null);
        private int address;
        /// <summary>
        /// Any value other than -1 is passed as a page index to paged registers and is ignored for
        /// unpaged ones.
        /// </summary>
        private int pageIndex = -1;
        private BigInteger result;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Returns the hex formatted register value as a response item.
        /// </summary>
        /// <returns>An IResponseItem object.</returns>
        public IResponseItem GetResult()
        {
            // The pattern 0x{0:x} renders the value as lowercase hex, so a stored value of 26 is
            // reported as 0x1a.
            lock (LockObject)
                return new SingleValueResultItem("0x{0:x}".FormatCurrent(result));
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = true, AllowVerilogFormat = true, HelpText = "The address of the register to return.")]
        public int Address
        {
            get
            {
                lock (LockObject)
                    return address;
            }
            set
            {
                lock (LockObject)
                {
                    if (address != value)
                        address = value;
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
                        // Changing the page drops the weakly held register, but the address is
                        // kept, so the next run still finds the register by address.
                        registerToRead.Target = null;
                    }
                }
            }
        }

        public IRegister RegisterToRead
        {
            get
            {
                lock (LockObject)
                    return registerToRead.Target as IRegister;
            }
            set
            {
                lock (LockObject)
                {
                    if (registerToRead.Target != value)
                    {
                        registerToRead.Target = value;
                        // A null value clears the target and keeps the address.
                        if (value != null) address = value.Address;
                    }
                }
            }
        }
        #endregion Public Methods

        #region Protected Methods

        protected override BigInteger DoInvokeForResult()
        {
            // A missing memory map fails here instead of returning an earlier result, unlike the
            // list transactions.
            ExceptionHelpers.AssertParameterNotNull(MemoryMap, "MemoryMap");

            // Registers from all maps are searched in map order and the first matching address
            // wins, so when two maps share an address the earlier map's register is read; no match
            // raises ArgumentException giving the address in decimal.
            IRegister register = MemoryMap.RegisterMaps.SelectMany(map => map.Registers).FirstOrDefault(reg => reg.Address == address);
            if (register == null)
                throw new ArgumentException("Could not get value for Register with address = {0}".FormatCurrent(address));

            IPagedRegister paged = register as IPagedRegister;

            if (paged != null)
            {
                // A PageIndex of -1 reads the page that is active at the time of each run.
                int page = pageIndex;
                if (page == -1)
                    page = paged.PageGroup.ActivePageIndex;
                result = paged.GetData(page, DeviceDataLevel.Software);
            }
            else
                result = register.GetData(DeviceDataLevel.Software);

            return result;
        }

        protected override void InitializeClone(Transaction clone)
        {
            // Gives the clone its own WeakReference to the same register, so clearing the target
            // on one copy, as the PageIndex setter does, leaves the other copy untouched.
            base.InitializeClone(clone);
            (clone as GetRegisterTransaction).registerToRead = new WeakReference(registerToRead.Target);
        }

        #endregion Protected Methods
    }
}
