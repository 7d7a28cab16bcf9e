/*
 * Wraps register transactions as extension methods on StandardMemoryChip, so board code can write
 * one register, read one, read one without getting its value back, or read the whole map named
 * "All". One instance of each transaction type is created once and held in a static field, and
 * every call reuses it. Each call points the transaction's Context at the given chip, sets the
 * address or map name, executes it through TransactionManager, and then calls TryThrow before any
 * result is read.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Transactions;
using System;

namespace Board.AD9162
{
    static class AD9162Extensions
    {
        /// <summary>
        /// These are shared by every call and every chip. Each call overwrites Context and Address
        /// before executing, so those two fields never carry over from an earlier call.
        /// </summary>
        static RawWriteRegisterTransaction writer;
        static RawReadRegisterTransaction reader;
        static ReadRegisterTransaction updateReader;
        static ReadRegisterMapTransaction mapReader;

        static AD9162Extensions()
        {
            writer = TransactionManager.TransactionBroker.Create<RawWriteRegisterTransaction>();
            reader = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
            updateReader = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            mapReader = TransactionManager.TransactionBroker.Create<ReadRegisterMapTransaction>();
        }

        public static void WriteAddress(this StandardMemoryChip chip, ushort address, UInt64 data)
        {
            writer.Context = chip;
            writer.Address = address;
            writer.Data = data;

            TransactionManager.ExecuteTransaction(writer);
            writer.TryThrow();
        }

        public static UInt16 ReadAddress(this StandardMemoryChip chip, UInt16 address)
        {
            reader.Context = chip;
            reader.Address = address;

            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();

            // Keeps only the low 16 bits of the raw result.
            return (ushort)reader.Result;
        }
        public static void Update(this StandardMemoryChip chip, ushort address)
        {
            updateReader.Context = chip;
            updateReader.Address = address;

            TransactionManager.ExecuteTransaction(updateReader);
            updateReader.TryThrow();

        }

        /// <summary>
        /// Reads every register of the chip from the device into its map (the Setup sequence's call without an address).
        /// </summary>
        public static void Update(this StandardMemoryChip chip) => chip.ReadAllRegisters();

        public static void ReadAllRegisters(this StandardMemoryChip chip)
        {
            mapReader.Context = chip;

            mapReader.MapName = "All";

            TransactionManager.ExecuteTransaction(mapReader);
            mapReader.TryThrow();
        }


    }
}
