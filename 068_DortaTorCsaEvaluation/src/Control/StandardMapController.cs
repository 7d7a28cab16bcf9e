/*
 * Adapts a plain IRegisterController to a register map: it reads and writes IRegister objects
 * through the wrapped controller and stores results back into them. Address-based calls look up
 * the map register first, or fall back to a throwaway 8-bit "Unknown" register. Reads take a
 * single batched ReadRegisters call unless the controller also implements
 * IExtendedRegisterController and reports CanReadExtended. In that case, addresses are split into
 * contiguous blocks for ReadExtended. The wrapped controller's AccessChanged event is re-raised
 * with this object as sender until Dispose unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.Control
{
    public sealed class StandardMapController : IRegisterMapController
    {
        private readonly IRegisterMap map;
        /// <summary>
        /// Null when the wrapped controller does not implement IExtendedRegisterController, which
        /// makes ReadRegisters always take the standard path.
        /// </summary>
        private readonly IExtendedRegisterController extController;

        private bool disposed;

        public StandardMapController(IRegisterMap map, IRegisterController regController)
        {
            ExceptionHelpers.AssertParameterNotNull(map, nameof(map));
            ExceptionHelpers.AssertParameterNotNull(regController, "regController");

            this.map = map;
            this.WrappedController = regController;
            this.extController = regController as IExtendedRegisterController;
            // The subscription holds a reference to this controller from the wrapped one, so
            // Dispose removes it.
            this.WrappedController.AccessChanged += this.HandleAccessChanged;
        }

        public event EventHandler AccessChanged;

        public DeviceControllerAccess Access => this.WrappedController.Access;

        public bool AllowsUnknownAccess => true;

        public IRegisterController WrappedController { get; }

        public BigInteger ReadRegister(int address, bool deviceOnly)
        {
            // Only the first map register with a matching address is used.
            IRegister register = this.map.Registers.FirstOrDefault(r => r.Address == address);
            // With deviceOnly the result is stored as a plain Read, otherwise the Cache flag is
            // added to the stored operation.
            BitOperation operation = deviceOnly ? BitOperation.Read : BitOperation.Read | BitOperation.Cache;

            if (register == null)
            {
                // An address missing from the map is still read through an 8-bit register with a
                // fresh GUID id. The value lands on that temporary object, not in the map, and is
                // only returned.
                register = new MemoryMap.Standard.Register(Guid.NewGuid().ToString(), "Unknown", 8, address, BigInteger.Zero);
            }

            // The wrapped controller returns one value per register, in the order of the array
            // passed in.
            BigInteger result = this.WrappedController.ReadRegisters(new IRegister[] { register })[0];
            register.SetData(operation, result);

            return result;
        }

        public void ReadRegister(IRegister register, bool deviceOnly)
        {
            BitOperation operation = deviceOnly ? BitOperation.Read : BitOperation.Read | BitOperation.Cache;
            // Unlike the address overload, this does not check that the register belongs to the
            // map.
            BigInteger[] results = this.WrappedController.ReadRegisters(new IRegister[] { register });

            register.SetData(operation, results[0]);
        }

        public void ReadRegisters(IEnumerable<IRegister> registers, bool deviceOnly)
        {
            if (this.extController != null && this.extController.CanReadExtended)
            {
                this.DoExtendedRead(registers, deviceOnly);
            }
            else
            {
                this.DoStandardRead(registers, deviceOnly);
            }
        }

        public void WriteRegister(int address, BigInteger data)
        {
            // The map register itself is not handed to the device; a separate write register
            // carries the new value.
            IRegister register = this.map.Registers.FirstOrDefault(r => r.Address == address);
            IRegister writeRegister;

            if (register != null)
            {
                if (register is IPagedRegister pagedRegister)
                {
                    // Paged registers get a copy from MockPagedRegister.ConstructMockCopy,
                    // presumably so paging details travel with the write.
                    writeRegister = MockPagedRegister.ConstructMockCopy(pagedRegister);
                }
                else
                {
                    // A plain copy keeps the id, name, width and address and is seeded with the
                    // map register's default-level data before the new value is set.
                    writeRegister = new MemoryMap.Standard.Register(register.UniqueId, register.Name, register.Width, address, register.GetData(DeviceDataLevel.Default));
                }

                writeRegister.SetData(BitOperation.None, data);
                this.WrappedController.WriteRegisters(new IRegister[] { writeRegister });
                // Reached only if the device write did not throw, so the map register records the
                // value as written only after the write went through.
                register.SetData(BitOperation.Write, data);
            }
            else
            {
                if (this.AllowsUnknownAccess)
                {
                    writeRegister = new MemoryMap.Standard.Register(Guid.NewGuid().ToString(), "Unknown", 8, address, BigInteger.Zero);

                    writeRegister.SetData(BitOperation.None, data);
                    this.WrappedController.WriteRegisters(new IRegister[] { writeRegister });
                    writeRegister.SetData(BitOperation.Write, data);
                }
                else
                {
                    throw new InvalidOperationException("Register was not found and Unknown access is not allowed!");
                }
            }
        }

        public void WriteRegister(IRegister register)
        {
            this.WrappedController.WriteRegisters(new IRegister[] { register });
            // Marks whatever value the register currently holds at any data level as written.
            register.SetData(BitOperation.Write, register.GetData(DeviceDataLevel.Any));
        }

        public void WriteRegisters(IEnumerable<IRegister> registers)
        {
            // Materialized once so the same registers, in the same order, are written and then
            // marked.
            IRegister[] writeRegisters = registers.ToArray();

            this.WrappedController.WriteRegisters(writeRegisters);

            foreach (IRegister register in writeRegisters)
            {
                register.SetData(BitOperation.Write, register.GetData(DeviceDataLevel.Any));
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            try
            {
                // Nothing is unsubscribed when called with disposing false, yet the object is
                // still flagged as disposed.
                if (!disposing)
                {
                    return;
                }

                // The flag makes a second Dispose skip the unsubscribe.
                if (!this.disposed)
                {
                    this.WrappedController.AccessChanged -= this.HandleAccessChanged;
                }
            }
            finally
            {
                this.disposed = true;
            }
        }

        private void HandleAccessChanged(object sender, EventArgs e)
        {
            e.Raise(this, ref this.AccessChanged);
        }

        private void DoStandardRead(IEnumerable<IRegister> registers, bool deviceOnly)
        {
            IRegister[] readRegisters = registers.ToArray();
            BitOperation operation = deviceOnly ? BitOperation.Read : BitOperation.Read | BitOperation.Cache;
            // Results are matched to registers by index, so they rely on the controller keeping
            // the input order.
            BigInteger[] results = this.WrappedController.ReadRegisters(readRegisters);

            for (int i = 0; i < readRegisters.Length; i++)
            {
                readRegisters[i].SetData(operation, results[i]);
            }
        }

        private void DoExtendedRead(IEnumerable<IRegister> registers, bool deviceOnly)
        {
            List<IRegister> workingCollection = new List<IRegister>();
            // Sorting by address lets consecutive addresses be gathered into blocks. It also means
            // results are stored in address order rather than the caller's order.
            IRegister[] readRegisters = registers.OrderBy(reg => reg.Address).ToArray();
            int position = 0;
            int expectedAddress;
            BigInteger[] results;
            BitOperation operation = deviceOnly ? BitOperation.Read : BitOperation.Read | BitOperation.Cache;

            if (!readRegisters.Any())
            {
                return;
            }

            // Block length in registers, using the first register's width for all of them.
            // Example: MaxBlockByteCount 16 and width 16 bits give 16 / 2 = 8 registers per block.
            int maxCollectionSize = this.extController.MaxBlockByteCount / (readRegisters[0].Width / 8);

            expectedAddress = readRegisters[0].Address;

            BigInteger[] final = new BigInteger[readRegisters.Length];

            foreach (IRegister register in readRegisters)
            {
                // A block is flushed when the next address breaks the run or the block is full.
                // Example with addresses 3, 4, 5, 9: 3, 4 and 5 join one block, expected becomes
                // 6. Then 9 flushes [3,4,5] and starts [9], and the loop's end flushes [9]. A
                // repeated address also breaks the run, because expectedAddress is already past
                // it.
                if (register.Address != expectedAddress
                    || workingCollection.Count >= maxCollectionSize)
                {
                    results = this.extController.ReadExtended(workingCollection.ToArray());
                    // Blocks are read in ascending order, so position keeps final aligned
                    // index-for-index with readRegisters.
                    Array.Copy(results, 0, final, position, results.Length);
                    position += results.Length;
                    workingCollection.Clear();
                    workingCollection.Add(register);
                    expectedAddress = register.Address + 1;
                }
                else
                {
                    workingCollection.Add(register);
                    expectedAddress++;
                }
            }

            // The last open block is never flushed inside the loop.
            if (workingCollection.Any())
            {
                results = this.extController.ReadExtended(workingCollection.ToArray());
                Array.Copy(results, 0, final, position, results.Length);
            }

            for (int i = 0; i < readRegisters.Length; i++)
            {
                readRegisters[i].SetData(operation, final[i]);
            }
        }
    }
}
