/*
 * Runs single register writes, reads and register-map reads on a StandardMemoryChip through four
 * transaction objects. The static constructor creates these objects once, and every call shares
 * them. Each method points its transaction at the given chip, fills in the request fields,
 * executes it through TransactionManager and then calls TryThrow, so a failed transaction reaches
 * the caller. Because the same instances are reused, each call overwrites the fields left by the
 * previous one.
 */
using System.Numerics;

using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Transactions;

namespace Board.AD9154.Sequences
{
    internal static class AD9154Extensions
    {
        private static readonly RawWriteRegisterTransaction writer;
        private static readonly RawReadRegisterTransaction reader;
        private static readonly ReadRegisterTransaction updateReader;
        private static readonly ReadRegisterMapTransaction mapReader;

        static AD9154Extensions()
        {
            writer = TransactionManager.TransactionBroker.Create<RawWriteRegisterTransaction>();
            reader = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
            updateReader = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            mapReader = TransactionManager.TransactionBroker.Create<ReadRegisterMapTransaction>();
        }

        public static void WriteAddress(this StandardMemoryChip chip, ushort address, ulong data)
        {
            writer.Context = chip;
            writer.Address = address;
            writer.Data = data;
            TransactionManager.ExecuteTransaction(writer);
            writer.TryThrow();
        }

        public static ushort ReadAddress(this StandardMemoryChip chip, ushort address)
        {
            reader.Context = chip;
            reader.Address = address;
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            // Result is narrowed to 16 bits before being returned to the caller.
            return (ushort)reader.Result;
        }


        /// <summary>
        /// Executes a read of the address but returns nothing; only the TryThrow check reaches the
        /// caller.
        /// </summary>
        public static void Update(this StandardMemoryChip chip, ushort address)
        {
            updateReader.Context = chip;
            updateReader.Address = address;
            TransactionManager.ExecuteTransaction(updateReader);
            updateReader.TryThrow();
        } 

        /// <summary>
        /// Reads the whole register map in one transaction, with map and page group both named
        /// "All".
        /// </summary>
        public static void ReadAllRegisters(this StandardMemoryChip chip)
        {
            mapReader.Context = chip;
            mapReader.MapName = "All";
            mapReader.PageGroupName = "All";
            mapReader.PageIndex = -1;
            TransactionManager.ExecuteTransaction(mapReader);           
            mapReader.TryThrow();
        }
    }
}
