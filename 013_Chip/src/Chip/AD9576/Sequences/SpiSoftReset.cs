using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Numerics;

namespace Chip.AD9576.Sequences
{
    [ContextName("SpiSoftReset")]
    public class SpiSoftReset : DeviceSequenceTransaction
    {
        /// <summary>
        /// These transactions are static, so they are shared by every instance and every device.
        /// Context is reassigned before each use.
        /// </summary>
        private static WriteRegisterTransaction regWriter = null;
        private static ReadRegisterTransaction regReader = null;
        private static RawReadRegisterTransaction rawReader = null;

        /// <summary>
        /// Performs the soft reset
        /// </summary>
        protected override void DoInvoke()
        {
            // The context must be a memory-map device, otherwise this cast throws
            // InvalidCastException.
            IMemoryMapDevice device = (IMemoryMapDevice)Context;

            // This gets the register at address 0. If none exists, it is null and the calls below
            // throw.
            IRegister configRegister = GetRegister(device.MemoryMap, 0);

            //Read the current value
            RawReadRegister(Context, configRegister);

            //Get the current value
            BigInteger restoreValue = configRegister.Data;

            //Set this bit's value, and then write the current value and then the old value back.
            configRegister.SetData(BitOperation.None, 129);
            //Write the current value.
            WriteRegister(Context, configRegister);

            //Set this bit's value, and then write the original value back.
            configRegister.SetData(BitOperation.None, restoreValue);
            // This restores the value that was read, so that interface settings such as four-wire
            // mode survive the reset.
            WriteRegister(Context, configRegister);
        }

        /// <summary>
        /// Helper method to perform bulk register writes.
        /// </summary>
        /// <param name="context">Device to perform the writes on.</param>
        /// <param name="registers">Registers to write.</param>
        private static void WriteRegisters(IObjectNode context, IEnumerable<IRegister> registers)
        {
            if (regWriter == null)
            {
                regWriter = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }

            regWriter.Context = context;
            foreach (var reg in registers)
            {
                regWriter.RegisterToWrite = reg;
                TransactionManager.ExecuteTransaction(regWriter);
                // Any transaction error stops the loop, so the remaining registers are not
                // written.
                regWriter.TryThrow();
            }
        }

        /// <summary>
        /// Helper method to perform bulk register reads.
        /// </summary>
        /// <param name="context">Device to read</param>
        /// <param name="registers">Registers to read.</param>
        private static void ReadRegisters(IObjectNode context, IEnumerable<IRegister> registers)
        {
            if (regReader == null)
            {
                regReader = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            }

            regReader.Context = context;
            foreach (var reg in registers)
            {
                regReader.RegisterToRead = reg;
                TransactionManager.ExecuteTransaction(regReader);
                regReader.TryThrow();
            }
        }

        /// <summary>
        /// Reads the given register.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="register"></param>
        private static void RawReadRegister(IObjectNode context, IRegister register)
        {
            if (rawReader == null)
            {
                rawReader = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
            }

            rawReader.Context = context;
            rawReader.RegisterToRead = register;
            TransactionManager.ExecuteTransaction(rawReader);
            rawReader.TryThrow();
        }

        /// <summary>
        /// Performs a 'smart' read of the given register.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="register"></param>
        private static void ReadRegister(IObjectNode context, IRegister register)
        {
            if (regReader == null)
            {
                regReader = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            }

            regReader.Context = context;
            regReader.RegisterToRead = register;
            TransactionManager.ExecuteTransaction(regReader);
            regReader.TryThrow();
        }

        /// <summary>
        /// Writes the given register.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="register"></param>
        private static void WriteRegister(IObjectNode context, IRegister register)
        {
            if (regWriter == null)
            {
                regWriter = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }

            regWriter.Context = context;
            regWriter.RegisterToWrite = register;
            TransactionManager.ExecuteTransaction(regWriter);
            regWriter.TryThrow();
        }

        /// <summary>
        /// Writes the given register.
        /// </summary>
        /// <param name="context">Device to operate on</param>
        /// <param name="Address">Address of register to write</param>
        /// <param name="Data">Data to write</param>
        private static void WriteRegister(IObjectNode context, int Address, BigInteger Data)
        {
            if (regWriter == null)
            {
                regWriter = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }

            // This looks up the register from the memory map, so it will be null if the address is
            // absent. The data is applied in hex entry form.
            IRegister reg = GetRegister(((IMemoryMapDevice)context).MemoryMap, Address);
            reg.SetData(BitOperation.None, Data);

            regWriter.Context = context;
            regWriter.RegisterToWrite = reg;
            TransactionManager.ExecuteTransaction(regWriter);
            regWriter.TryThrow();
        }


        /// <summary>
        /// Gets the register with the given address
        /// </summary>
        /// <param name="memoryMap"></param>
        /// <param name="Address"></param>
        /// <returns></returns>
        public static IRegister GetRegister(IMemoryMap memoryMap, int Address)
        {
            //Returns the first register in the given memory map with the given address.
            return memoryMap.GetRegistersWithinElement(true).FirstOrDefault(r => r.Address == Address);
        }
    }
}
