/*
 * Sets one bit in a register's software-level value. DoInvoke finds the first register, across all
 * register maps, whose address equals Address. Under the memory map's write access it reads the
 * value, replaces bit BitIndex with BitValue through SetBit, and writes the value back. A paged
 * register uses PageIndex, or the group's active page when PageIndex is -1; if that is also -1,
 * nothing is written. If no register has the address, the invoke does nothing. RegisterToWrite is
 * held only weakly, and changing Address or PageIndex clears it, while assigning it copies the
 * register's address.
 */
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// SetRegisterBitTransaction is a scriptable <see cref="Transaction"/> that can set a bit in a register.
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "SetRegisterBit",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "Sets the specified bit in a register. [Address][BitIndex][BitValue][PageIndex].")]
    public class SetRegisterBitTransaction : MemoryMapTransactionBase
    {
        #region Fields
        /// <summary>
        /// A weak reference does not keep the register alive; InitializeClone gives each clone its
        /// own WeakReference around the same target.
        /// </summary>
        private WeakReference registerToWrite = new WeakReference(null);
        /// <summary>
        /// -1 stands for no address; DoInvoke then finds a register only if one actually has
        /// address -1.
        /// </summary>
        private int address = -1;
        /// <summary>
        /// Scratch value for the read-modify-write; every invoke overwrites it.
        /// </summary>
        private BigInteger data;
        private int bitIndex;
        private bool bitValue;
        /// <summary>
        /// -1 picks the page group's active page at invoke time.
        /// </summary>
        private int pageIndex = -1;
        #endregion

        #region Public properties - not scriptable
        /// <summary>
        /// Gets or sets the IRegister reference to set.
        /// </summary>
        public IRegister RegisterToWrite
        {
            get
            {
                lock (LockObject)
                {
                    return this.registerToWrite.Target as IRegister;
                }
            }

            set
            {
                lock (LockObject)
                {
                    // Only a different object updates the target; assigning the same register
                    // again does nothing.
                    if (!ReferenceEquals(this.registerToWrite.Target, value))
                    {
                        this.registerToWrite.Target = value;
                        // Assigning null clears Target and keeps the address.
                        if (value != null) this.address = value.Address;
                    }
                }
            }
        }
        #endregion

        #region Public properties - scriptable
        /// <summary>
        /// Gets or sets the address of the register to set.
        /// </summary>
        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 1,
            ScriptBase16 = true,
            AllowVerilogFormat = true,
            HelpText = "The address of the register to set.")]
        public int Address
        {
            get
            {
                lock (LockObject)
                {
                    return this.address;
                }
            }

            set
            {
                lock (LockObject)
                {
                    if (this.address != value)
                    {
                        this.address = value;
                        // Clearing the cached register keeps RegisterToWrite from pointing at a
                        // register with a different address.
                        this.registerToWrite.Target = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the bit to set.
        /// </summary>
        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 2,
            ScriptBase16 = false,
            HelpText = "The index of the bit to set")]
        public int BitIndex
        {
            get
            {
                lock (LockObject)
                {
                    return this.bitIndex;
                }
            }

            set
            {
                lock (LockObject)
                {
                    this.bitIndex = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the bit.
        /// </summary>
        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 3,
            HelpText = "The bit value to set")]
        public bool BitValue
        {
            get
            {
                lock (LockObject)
                {
                    return this.bitValue;
                }
            }

            set
            {
                lock (LockObject)
                {
                    this.bitValue = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the page index to write the data to.
        /// </summary>
        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 4,
            ScriptBase16 = false,
            DefaultValue = "-1",
            HelpText = "The PageIndex of the register to set.")]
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
                    if (this.pageIndex != value)
                    {
                        this.pageIndex = value;
                        // A changed page index also drops the cached register reference.
                        this.registerToWrite.Target = null;
                    }
                }
            }
        }
        #endregion

        #region  DoInvoke
        /// <summary>
        /// Sets the bit in the register.
        /// </summary>
        protected override void DoInvoke()
        {
            ExceptionHelpers.AssertParameterNotNull(MemoryMap, nameof(MemoryMap));

            // Lookup uses only the address, taking the first match in map order, so registers with
            // the same address in later maps are not touched.
            IRegister reg = MemoryMap.RegisterMaps
                .SelectMany(m => m.Registers)
                .FirstOrDefault(r => r.Address == this.address);

            if (reg != null)
            {
                // Read and write both happen inside the write-access scope, which the using block
                // releases.
                using (MemoryMap.AccessControl.GetAccess(AccessLevel.Write))
                {
                    DoSetRegisterBit(reg);
                }
            }
        }

        /// <summary>
        /// Initializes the clone's write register instance value.
        /// </summary>
        /// <param name="clone">The created clone.</param>
        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            (clone as SetRegisterBitTransaction).registerToWrite = new WeakReference(this.registerToWrite.Target);
        }
        #endregion

        #region Private methods
        private void DoSetRegisterBit(IRegister reg)
        {
            if (reg is IPagedRegister pagedReg)
            {
                // Resolving -1 is for this invoke only, so a reused instance follows the active
                // page.
                int index = this.pageIndex;
                if (index == -1)
                {
                    index = pagedReg.PageGroup.ActivePageIndex;
                }

                // When no explicit page is set and the group reports no active page, the register
                // is left unchanged and no error is raised.
                if (index != -1)
                {
                    data = pagedReg.GetData(index, DeviceDataLevel.Software);
                    // BitValue becomes BigInteger.One or BigInteger.Zero for SetBit, and its
                    // return value replaces data.
                    data = data.SetBit(BitIndex, BitValue ? BigInteger.One : BigInteger.Zero);
                    pagedReg.SetData(index, data);
                }
            }
            else
            {
                // Non-paged registers go through the same software-level read-modify-write with no
                // page index.
                data = reg.GetData(DeviceDataLevel.Software);
                data = data.SetBit(BitIndex, BitValue ? BigInteger.One : BigInteger.Zero);
                reg.SetData(BitOperation.None, data);
            }
        }
        #endregion
    }
}
