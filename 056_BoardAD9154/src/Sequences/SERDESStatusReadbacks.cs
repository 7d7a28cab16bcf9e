/*
 * Reads a fixed set of status registers from the first child chip whose ComponentId contains
 * AD9154 when the sequence is invoked. Init creates the transaction objects on first use and
 * points them at that chip on every run. DoInvoke then issues reads in a fixed order and switches
 * the page of the M1 page group before each group of reads at 0x470 to 0x473. The same four
 * addresses are read twice, once on page 0 and once on page 1, and the values DoRead returns are
 * not kept.
 */
using System.Linq;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;
using System.Numerics;
using DortaTor.Csa.UI.Transactions;
using System;
using DortaTor.Csa.Evaluation.Chips.Standard;

namespace Board.AD9154.Sequences
{
    [ContextName("SERDESStatus")]
    public class SERDESStatusReadbacks : DeviceSequenceTransaction
    {
        private ReadRegisterTransaction readRegister;
        private WriteRegisterTransaction writeRegister;
        private SelectPageTransaction selectPage;
        private PauseTransaction sleepTask;

        protected override void DoInvoke()
        {
            // Must run first, so that the transactions exist and target the current chip before
            // any read.
            Init();

            DoRead(0x084);
            DoRead(0x281);
            DoRead(0x300);

            DoSelectPage(0);
            DoRead(0x470);
            DoRead(0x471);
            DoRead(0x472);
            DoRead(0x473);

            DoRead(0x300);

            // The page selection applies to the reads that follow, so these same addresses now
            // return page 1's values.
            DoSelectPage(1);
            DoRead(0x470);
            DoRead(0x471);
            DoRead(0x472);
            DoRead(0x473);
        }

        private void Init()
        {
            if(writeRegister == null)
            {
                writeRegister = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }

            if(readRegister == null)
            {
                readRegister = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            }

            if(selectPage == null)
            {
                selectPage = TransactionManager.TransactionBroker.Create<SelectPageTransaction>();
            }

            if (sleepTask == null)
            {
                sleepTask = TransactionManager.TransactionBroker.Create<PauseTransaction>();
            }

            // Each lookup takes the first match, so if several AD9154 children exist, only the
            // first is used; if none match, the context is null.
            writeRegister.Context = Context.Children.OfType<StandardMemoryChip>().Where(chip => chip.Info.ComponentId.Contains("AD9154")).FirstOrDefault();
            readRegister.Context = Context.Children.OfType<StandardMemoryChip>().Where(chip => chip.Info.ComponentId.Contains("AD9154")).FirstOrDefault();
            selectPage.Context = Context.Children.OfType<StandardMemoryChip>().Where(chip => chip.Info.ComponentId.Contains("AD9154")).FirstOrDefault();
        }

        private void DoWrite(int address, BigInteger data)
        {
            writeRegister.Address = address;
            writeRegister.Data = data;
            TransactionManager.ExecuteTransaction(writeRegister);
        }

        private ushort DoRead(int address)
        {
            readRegister.Address = address;
            TransactionManager.ExecuteTransaction(readRegister);
            return (ushort)readRegister.Result;
        }

        private void DoSelectPage(int index)
        {
            var chip = Context.Children.OfType<StandardMemoryChip>().Where(c => c.Info.ComponentId.Contains("AD9154")).FirstOrDefault();
            selectPage.Context = chip;
            // The page group is found by its UniqueId "M1", and its name is what the transaction
            // takes.
            selectPage.PageGroupName = chip.MemoryMap.PageGroups.FirstOrDefault(x => x.UniqueId == "M1").PageGroupName;
            selectPage.PageIndex = index;
            TransactionManager.ExecuteTransaction(selectPage);
        }

    }
}
