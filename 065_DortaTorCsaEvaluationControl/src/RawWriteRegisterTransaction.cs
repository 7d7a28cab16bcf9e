/*
 * Writes a value to one device register through the controller of the register map that owns it.
 * The register is chosen by an IRegister reference or by a bare address. Setting RegisterToWrite
 * fills Address and Data from the register, and DoInvoke picks the map and writes under read-write
 * access.
 */
using System;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Write Register
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "RawWriteRegister", UpdatesHardware = true, UpdatesDevice = true,
                 HelpText = "Writes the specified register value to the part.  This operation updates the ACE.Device value.")]
    public class RawWriteRegisterTransaction : MemoryMapTransactionBase
    {
        /// <summary>
        /// Held weakly; once the register has been collected, the getter returns null and DoInvoke
        /// writes to the stored address instead.
        /// </summary>
        private WeakReference registerToWrite = new WeakReference(null);
        private int address;
        private BigInteger data;

        #region Transaction Options

        public IRegister RegisterToWrite
        {
            get
            {
                lock (LockObject)
                {
                    return registerToWrite.Target as IRegister;
                }
            }
            set
            {
                lock (LockObject)
                {
                    if (registerToWrite.Target != value)
                    {
                        registerToWrite.Target = value;
                        // Setting a register copies its address and current data, replacing any
                        // Data set before; a null value clears the register and keeps both.
                        if (value != null) address = value.Address;
                    }
                    if (value != null) data = value.Data;
                }
            }
        }

        /// <summary>
        /// The address of the register to write.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = true, AllowVerilogFormat = true,
                               HelpText = "The address of the register to write.")]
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
                    // Any assignment, even of the same address, drops the register reference, so
                    // DoInvoke then writes by address.
                    this.address = value;
                    this.registerToWrite.Target = null;
                }
            }
        }

        /// <summary>
        /// Assign Data after RegisterToWrite, because setting the register overwrites this value
        /// with the register's current Data.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = true, AllowVerilogFormat = true,
                               HelpText = "The value to write.")]
        public BigInteger Data
        {
            get
            {
                lock (LockObject)
                {
                    return this.data;
                }
            }
            set
            {
                lock (LockObject)
                {
                    this.data = value;
                }
            }
        }

        #endregion

        protected override void DoInvoke()
        {
            ExceptionHelpers.AssertParameterNotNull(MemoryMap, nameof(MemoryMap));
            IRegister regToWrite = RegisterToWrite;
            using (MemoryMap.AccessControl.GetAccess(AccessLevel.ReadWrite))
            {
                if (regToWrite == null)
                {
                    // An address with no matching register is still written, through the first
                    // map's controller; First throws InvalidOperationException only if there are
                    // no maps at all.
                    var regMap = MemoryMap.RegisterMaps.FirstOrDefault(rmap => rmap.Registers.Any(reg => reg.Address == address)) ??
                            this.MemoryMap.RegisterMaps.First();
                    regMap.MapController.WriteRegister(address, data);
                    return;
                }
                // A register reference must be found by identity in some map. Otherwise the write
                // fails with a RegisterAddressNotFound error that shows the register's address as
                // four uppercase hex digits, for example 0x001A.
                var ownerMap = MemoryMap.RegisterMaps.FirstOrDefault(rmap => rmap.Registers.Contains(regToWrite));
                if (ownerMap == null)
                {
                    throw new Exception<RegisterOperationExceptionArgs>(new RegisterOperationExceptionArgs(RegisterOperationError.RegisterAddressNotFound), "Register not found at address 0x{0:X4}".FormatCurrent(regToWrite.Address));
                }

                // The write uses the register's own Address and the Data field, not the value
                // currently stored in the register.
                ownerMap.MapController.WriteRegister(regToWrite.Address, data);
            }
        }

        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            RawWriteRegisterTransaction cloned = clone as RawWriteRegisterTransaction;
            // Gives the clone its own WeakReference to the same register, so changing the target
            // on one transaction does not affect the other.
            cloned.registerToWrite = new WeakReference(registerToWrite.Target);
        }
    }
}
