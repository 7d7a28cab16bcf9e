/*
 * Pulses the low bit of the paged registers found at two fixed addresses on a memory-mapped
 * device. For each page of each register's page group where any matched register is dirty, it
 * selects that page and writes the register twice: first with bit 0 cleared, then with bit 0 set.
 * The active page index of both groups is saved beforehand and restored in a finally block, so a
 * throwing write does not leave them changed. The write and page-select transactions are created
 * on first use and reused afterwards.
 */
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Transactions;
using System.Linq;

namespace Chip.AD9172.Sequences
{
    [ContextName("AD9174NCOUpdateSequence")]
    public class AD9174NCOUpdateSequence: DeviceSequenceTransaction
    {
        private const int DP_NCO_UPDATE_REQ = 275;
        private const int CH_NCO_UPDATE_REQ = 305;
        private WriteRegisterTransaction writeRegister;
        private SelectPageTransaction selectPage;
         
        protected override void DoInvoke()
        {
            IMemoryMapDevice device = (IMemoryMapDevice)Context;
            var ncoRegs = device.MemoryMap.RegisterMaps
                .SelectMany(map => map.Registers)
                .Where(reg => reg.Address == DP_NCO_UPDATE_REQ)
                .OfType<IPagedRegister>()
                .ToList();
            // The page group comes from the first paged register at that address; First throws
            // InvalidOperationException when none matched.
            PageGroup ncoPageGroup = ncoRegs.First().PageGroup;

            var chNcoRegs = device.MemoryMap.RegisterMaps
                .SelectMany(map => map.Registers)
                .Where(reg => reg.Address == CH_NCO_UPDATE_REQ)
                .OfType<IPagedRegister>()
                .ToList();
            PageGroup chNcoPageGroup = chNcoRegs.First().PageGroup;

            // These are saved because DoSelectPage switches pages as the loops run.
            int activeNcoPageState = ncoPageGroup.ActivePageIndex;
            int chNcoActivePageState = chNcoPageGroup.ActivePageIndex;

            try
            {
                for (int i = 0; i < ncoPageGroup.PageCount; i++)
                {
                    // Pages with no dirty register are skipped, so an unchanged page causes no bus
                    // traffic.
                    if (ncoRegs.Any(reg => reg.GetState(i) == BitElementState.Dirty))
                    {
                        DoSelectPage(ncoPageGroup, i);
                        DoWrite(ncoRegs, i);
                    }
                }

                for (int i = 0; i < chNcoPageGroup.PageCount; i++)
                {
                    if (chNcoRegs.Any(reg => reg.GetState(i) == BitElementState.Dirty))
                    {
                        DoSelectPage(chNcoPageGroup, i);
                        DoWrite(chNcoRegs, i);
                    }
                }
            }
            finally
            {
                ncoPageGroup.ActivePageIndex = activeNcoPageState;
                chNcoPageGroup.ActivePageIndex = chNcoActivePageState;
            }
        }

        private void DoWrite(System.Collections.Generic.List<IPagedRegister> ncoRegs, int index)
        {
            if (writeRegister == null)
            {
                this.writeRegister = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }
            writeRegister.Context = Context;
            // Only the first matched register is written, although every match is checked for
            // dirty state.
            writeRegister.RegisterToWrite = ncoRegs[0];
            // Masking with 254 clears bit 0 and drops bits above bit 7; for example, 131 (0x83)
            // becomes 130 (0x82).
            writeRegister.Data = ncoRegs[0].GetData(index, DeviceDataLevel.BitElement)  & (System.Numerics.BigInteger)254;
            TransactionManager.ExecuteTransaction(writeRegister);
            writeRegister.TryThrow();
            // OR with 1 sets bit 0 on the full stored value, so 131 stays 131 and the written low
            // bit goes from 0 to 1.
            writeRegister.Data = ncoRegs[0].GetData(index, DeviceDataLevel.BitElement) | (System.Numerics.BigInteger)(1);
            TransactionManager.ExecuteTransaction(writeRegister);
            writeRegister.TryThrow();
        }

        private void DoSelectPage(PageGroup group, int index)
        {
            // The select transaction is built once, and each call then overwrites its context,
            // group name and page index.
            if (selectPage == null)
            {
                this.selectPage = TransactionManager.TransactionBroker.Create<SelectPageTransaction>();
            }
            selectPage.Context = Context;
            selectPage.PageGroupName = group.PageGroupName;
            selectPage.PageIndex = index;
            TransactionManager.ExecuteTransaction(selectPage);
            selectPage.TryThrow();
        }
    }
}
