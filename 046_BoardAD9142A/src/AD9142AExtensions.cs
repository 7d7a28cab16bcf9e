/*
 * Extension methods that write a register, read a register, refresh one register and read the
 * whole register map of a StandardMemoryChip through the TransactionManager. Init creates the four
 * transaction objects on first use, and every later call reuses them. Each call sets the Context
 * and inputs, executes the transaction, then calls TryThrow so that a failure it reports leaves
 * the method. Because the transactions are shared static state, each call's inputs stay in them
 * until the next call.
 */
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Transactions;
using System;

namespace Board.AD9142A
{
    static class AD9142AExtensions
    {
        /// <summary>
        /// Set once Init has created all four transactions and never cleared, so the same objects
        /// serve every later call.
        /// </summary>
        private static bool initDone = false;
        private static RawWriteRegisterTransaction writer;
        private static RawReadRegisterTransaction reader;
        private static ReadRegisterTransaction updateReader;
        private static ReadRegisterMapTransaction mapReader;


        /// <summary>
        /// Every public method calls this first, so no field is read before the broker has created
        /// it.
        /// </summary>
        private static void Init()
        {
            if (initDone)
            {
                return;
            }

            writer = TransactionManager.TransactionBroker.Create<RawWriteRegisterTransaction>();
            reader = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
            updateReader = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            mapReader = TransactionManager.TransactionBroker.Create<ReadRegisterMapTransaction>();

            initDone = true;
        }

        public static void WriteAddress(this StandardMemoryChip chip, UInt16 address, UInt64 data)
        {
            Init();

            writer.Context = chip;
            writer.Address = address;
            writer.Data = data;

            TransactionManager.ExecuteTransaction(writer);
            writer.TryThrow();
        }

        /// <summary>
        /// Executes a raw read at the address on the given chip.
        /// </summary>
        public static UInt16 ReadAddress(this StandardMemoryChip chip, UInt16 address)
        {
            Init();

            reader.Context = chip;
            reader.Address = address;

            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();

            // The result is cast to UInt16, so only a 16-bit value reaches the caller.
            return (UInt16)reader.Result;
        }

        /// <summary>
        /// Runs a ReadRegisterTransaction at the address and, unlike ReadAddress, returns no value.
        /// </summary>
        public static void Update(this StandardMemoryChip chip, UInt16 address)
        {
            Init();

            updateReader.Context = chip;
            updateReader.Address = address;

            TransactionManager.ExecuteTransaction(updateReader);
            updateReader.TryThrow();
        }

        public static void ReadAllRegisters(this StandardMemoryChip chip)
        {
            Init();

            mapReader.Context = chip;
            // Reads the register map named "All" instead of a single address.
            mapReader.MapName = "All";

            TransactionManager.ExecuteTransaction(mapReader);
            mapReader.TryThrow();
        }
    }
}
