/*
 * Runs one fixed register sequence on the context chip: it writes 0 and then 1 to register 0x113,
 * reads that register back, and throws if bit 1 is clear. DoInvoke calls init first, so the shared
 * read and write transactions exist and point at the current Context before write and read reuse
 * them.
 */
using System;
using System.Numerics;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Transactions;
using DortaTor.Csa.Evaluation.Chips.Standard;

namespace Chip.AD9163.Sequence
{
    [ContextName("NCOFrequencyUpdate")]
    class AD9163NCOFrequencyUpdateSequence : DeviceSequenceTransaction
    {
        const int HOP_FREQ_REG_START = 0x0806;
        const int HOP_FREQ_REG_END = 0x0881;

        ReadRegisterTransaction readTransaction;
        WriteRegisterTransaction writeTransaction;
        PauseTransaction sleepTask;

        protected override void DoInvoke()
        {
            StandardMemoryChip chip = (StandardMemoryChip)Context;
            init();

            // Writing 0 before 1 makes every invocation drive bit 0 through a low-to-high change,
            // even if it was already 1.
            write(0x113, 0x0000);
            write(0x113, 0x0001);

            // Only bit 1 is tested: a readback of 0x0003 passes, while 0x0001 throws.
            if ((read(0x113) & 0x0002) != 0x0002)
                throw new InvalidOperationException("FTW was not updated!");
        }

        /// <summary>
        /// Transactions are created once and then reused, but Context is reassigned on every call
        /// so they follow this sequence's current context.
        /// </summary>
        private void init()
        {
            if (writeTransaction == null)
                writeTransaction = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();

            if (readTransaction == null)
                readTransaction = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();

            if (sleepTask == null)
                sleepTask = TransactionManager.TransactionBroker.Create<PauseTransaction>();

            writeTransaction.Context = Context;
            readTransaction.Context = Context;
        }

        private void write(int address, BigInteger data)
        {
            writeTransaction.Address = address;
            writeTransaction.Data = data;
            TransactionManager.ExecuteTransaction(writeTransaction);
            // TryThrow runs right after execution, so a failed write stops the sequence before the
            // next step.
            writeTransaction.TryThrow();
        }

        private ulong read(int address)
        {
            readTransaction.Address = address;
            TransactionManager.ExecuteTransaction(readTransaction);
            readTransaction.TryThrow();
            // The result is cast to ulong so DoInvoke can mask it with an integer constant.
            return (ulong)readTransaction.Result;
        }
    }
}
