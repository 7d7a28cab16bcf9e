/*
 * Extension methods that read and write registers on a StandardMemoryChip through the transaction
 * broker. Five transaction objects are created once and reused by every call. Each method points
 * one of them at the chip, fills in the address or data, runs it with
 * TransactionManager.ExecuteTransaction and then calls TryThrow on it. Because the instances are
 * shared, their fields keep the values from the most recent call.
 */
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Transactions;
using System.IO;
using System.Numerics;

namespace Chip.AD9172.Sequences
{
    static class AD9172Extensions
    {
        static bool initDone = false;
        static RawWriteRegisterTransaction writer;
        static WriteRegisterTransaction swwriter;
        static ReadRegisterTransaction reader;
        static ReadRegisterTransaction updateReader;
        static ReadRegisterMapTransaction mapReader;
        /// <summary>
        /// Runs once before the class is first used, so every method below finds its transaction
        /// already created.
        /// </summary>
        static AD9172Extensions() 
        {
            writer = TransactionManager.TransactionBroker.Create<RawWriteRegisterTransaction>();
            swwriter = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            reader = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            updateReader = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            mapReader = TransactionManager.TransactionBroker.Create<ReadRegisterMapTransaction>();
        }

        /// <summary>
        /// Uses the raw write transaction; WriteSWAddress below performs the same steps with a
        /// WriteRegisterTransaction instead.
        /// </summary>
        public static void WriteAddress(this StandardMemoryChip chip, ushort address, ulong data)
        {
            writer.Context = chip;
            writer.Address = address;
            writer.Data = data;
            TransactionManager.ExecuteTransaction(writer);
            writer.TryThrow();
        }

        public static void WriteSWAddress(this StandardMemoryChip chip, ushort address, ulong data)
        {
            swwriter.Context = chip;
            swwriter.Address = address;
            swwriter.Data = data;
            TransactionManager.ExecuteTransaction(swwriter);
            swwriter.TryThrow();
        }

        public static ushort ReadAddress(this StandardMemoryChip chip, ushort address)
        {
            reader.Context = chip;
            reader.Address = address;
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            // Result is read only after TryThrow has returned, and is then cast to ushort for the
            // caller.
            return (ushort) reader.Result;
        }

        public static void Update(this StandardMemoryChip chip, ushort address)
        {
            // Uses its own transaction rather than the one ReadAddress uses, and returns nothing,
            // so the Result held by reader is left untouched.
            updateReader.Context = chip;
            updateReader.Address = address;
            TransactionManager.ExecuteTransaction(updateReader);
            updateReader.TryThrow();
        }

        public static void ReadAllRegisters(this StandardMemoryChip chip)
        {
            // Selects a whole register map instead of one address, with fixed name, page group and
            // page index values.
            mapReader.Context = chip;
            mapReader.MapName = "All";
            mapReader.PageGroupName = "All";
            mapReader.PageIndex = -1;
            TransactionManager.ExecuteTransaction(mapReader);
            mapReader.TryThrow();
        }
    }
}
