/*
 * Reads one device register, chosen either by an IRegister reference or by a bare address, and
 * keeps the value for a hex-formatted scripted result. Setting one selector adjusts the other, and
 * DoInvokeForResult finds the owning register map, then reads under read-write access.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Read Register
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "RawReadRegister", UpdatesDevice = true,
                 HelpText = "Reads the specified register from the part, returning the value that was read in hex format.")]
    public class RawReadRegisterTransaction : MemoryMapTransactionResultBase<BigInteger>, ISerializableResultTransaction
    {
        /// <summary>
        /// Held weakly, so the getter returns null once the register has been collected, and the
        /// read then falls back to the stored address.
        /// </summary>
        private WeakReference regToRead = new WeakReference(null);
        private int address;
        private BigInteger result;

        #region Transaction Options

        public IRegister RegisterToRead
        {
            get
            {
                lock (LockObject)
                {
                    return regToRead.Target as IRegister;
                }
            }
            set
            {
                lock (LockObject)
                {
                    if (regToRead.Target != value)
                    {
                        regToRead.Target = value;
                        // Setting the register also copies its address; a null value clears the
                        // register and keeps the address.
                        if (value != null) address = value.Address;
                    }
                }
            }
        }

        /// <summary>
        /// The address of the register to read.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = true, AllowVerilogFormat = true,
                               HelpText = "The address of the register to read.")]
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
                    // Only a changed address drops the register reference; assigning the same
                    // address keeps it.
                    if (this.address != value)
                    {
                        this.address = value;
                        this.regToRead.Target = null;
                    }
                }
            }
        }

        protected virtual bool DeviceOnly
        {
            get
            {
                return true;
            }
        }

        #endregion

        public IResponseItem GetResult()
        {
            lock (LockObject)
            {
                // The x4 format gives lowercase hex of at least four digits, so a result of 26
                // becomes "001a".
                return new SingleValueResultItem($"{this.result:x4}");
            }
        }

        protected override BigInteger DoInvokeForResult()
        {
            ExceptionHelpers.AssertParameterNotNull(MemoryMap, nameof(MemoryMap));
            var tempReg = RegisterToRead;
            // A register is matched by identity in its owning map. An address is matched to the
            // first map that holds any register at that address.
            var regMap = tempReg != null ? MemoryMap.RegisterMaps.FirstOrDefault(rmap => rmap.Registers.Contains(tempReg)) :
                                           MemoryMap.RegisterMaps.FirstOrDefault(rmap => rmap.Registers.Any(reg => reg.Address == this.address));

            using (MemoryMap.AccessControl.GetAccess(AccessLevel.ReadWrite))
            {
                //If not found first by address
                if (regMap == null)
                {
                    //And this might be the Device Memory Map
                    if (!DeviceOnly)
                        throw new InvalidOperationException("Register Map not found!");

                    //In which case, there is only one register Map
                    regMap = MemoryMap.RegisterMaps.First();
                }

                // When reading by address, the controller returns the value directly. With a
                // register, the controller reads into it and the result is taken from the
                // register's device-level data.
                if (tempReg == null)
                {
                    result = regMap.MapController.ReadRegister(address, DeviceOnly);
                }
                else
                {
                    regMap.MapController.ReadRegister(tempReg, DeviceOnly);
                    result = tempReg.GetData(DeviceDataLevel.Device);
                }
            }

            return result;
        }

        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            RawReadRegisterTransaction newTrans = clone as RawReadRegisterTransaction;
            if (newTrans != null)
            {
                // The clone gets its own WeakReference to the same register, so changing the
                // target on one transaction leaves the other alone.
                newTrans.regToRead = new WeakReference(regToRead.Target);
            }
        }
    }
}
