using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Transactions;

namespace Board.AD9144.Sequences
{
    /// <summary>
    /// The register access that the board's Setup sequence calls on its chips (written from its calls, as the other
    /// board plug-ins of this family hold theirs): one shared transaction of each kind, created on first use, so
    /// calls must not overlap.
    /// </summary>
    internal static class AD9144Extensions
    {
        private static RawWriteRegisterTransaction writer;
        private static RawReadRegisterTransaction reader;
        private static ReadRegisterTransaction updateReader;
        private static ReadRegisterMapTransaction mapReader;

        private static void Init()
        {
            if (writer != null)
            {
                return;
            }

            writer = TransactionManager.TransactionBroker.Create<RawWriteRegisterTransaction>();
            reader = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
            updateReader = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            mapReader = TransactionManager.TransactionBroker.Create<ReadRegisterMapTransaction>();
        }

        public static void WriteAddress(this StandardMemoryChip chip, ushort address, ulong data)
        {
            Init();
            writer.Context = chip;
            writer.Address = address;
            writer.Data = data;
            TransactionManager.ExecuteTransaction(writer);
            writer.TryThrow();
        }

        public static ushort ReadAddress(this StandardMemoryChip chip, ushort address)
        {
            Init();
            reader.Context = chip;
            reader.Address = address;
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            return (ushort)reader.Result;
        }

        /// <summary>
        /// Reads one register of the map from the device into the map.
        /// </summary>
        public static void Update(this StandardMemoryChip chip, ushort address)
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
            mapReader.MapName = "All";
            TransactionManager.ExecuteTransaction(mapReader);
            mapReader.TryThrow();
        }
    }
}
