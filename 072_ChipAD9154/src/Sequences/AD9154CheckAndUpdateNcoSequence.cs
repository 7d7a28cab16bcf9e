using System.Linq;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using System.Collections.Generic;

namespace Chip.AD9154.Sequences
{
    [ContextName("CheckAndUpdateNco")]
    public class AD9154CheckAndUpdateNcoSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// The range is inclusive. The register at NcoStart is the update register, and after
        /// sorting by address it sits at index 0.
        /// </summary>
        private const int NcoStart = 275;
        private const int NcoEnd = 283;
        
        private WriteRegisterTransaction writeRegister;
        private SelectPageTransaction selectPage;

        protected override void DoInvoke()
        {

            // Go through every page and find where the data needs to be updated
            var ncos = ((IMemoryMapDevice)Context).MemoryMap.RegisterMaps.SelectMany(map => map.Registers).
                        Where(reg => reg.Address >= NcoStart && reg.Address <= NcoEnd).OrderBy(reg => reg.Address).OfType<IPagedRegister>().ToList();

            // All NCO registers are taken to share the first one's page group. First() throws if
            // no paged register lies between 275 and 283.
            var pageElement = ncos.First().PageGroup;
            var ogPage = pageElement.ActivePageIndex;
            try
            {
                for (int pageIx = 0; pageIx < pageElement.PageCount; pageIx++)
                {
                    // Only changes outside the update register cause a page to be selected and
                    // rewritten. A page whose only change is in the update register is skipped.
                    if (ncos.Any(reg => reg.GetState(pageIx) == BitElementState.Dirty && reg.Address != NcoStart))
                    {
                        DoSelectPage(pageElement, pageIx);
                        DoWrite(ncos, pageIx);
                    }
                }
            }
            finally
            {
                // The model's active page is restored even if a page select or write throws.
                pageElement.ActivePageIndex = ogPage;
            }
        }

        /// <summary>Writes the modified data based on which register(s) were modified in the UI. </summary>
        /// <param name="ncoRegs">NCO registers ordered by address; the first one holds the update bit.</param>
        /// <param name="index">Index value to get the data from.</param>
        private void DoWrite(List<IPagedRegister> ncoRegs, int index)
        {
            //iterate through the registers and write any that are dirty.
            if (writeRegister == null)
            {
                // The transaction is created once and reused for every register and page. Only its
                // fields change between executions.
                writeRegister = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }
            writeRegister.Context = Context;

            //write all but the update register and then write it twice to toggle the update bit
            foreach (var modReg in ncoRegs.Where(reg => reg.State == BitElementState.Dirty && reg.Address != NcoStart))
            {
                writeRegister.RegisterToWrite = modReg;
                writeRegister.Data = modReg.GetData(index, DeviceDataLevel.Software);
                TransactionManager.ExecuteTransaction(writeRegister);
            }

            writeRegister.RegisterToWrite = ncoRegs[0];
            // Writing the update register with bit 0 cleared and then set gives the device a
            // 0-to-1 edge on that bit. The other bits keep the page's stored value. For example, a
            // stored 0x05 is written as 0x04 and then 0x05.
            writeRegister.Data = ncoRegs[0].GetData(index, DeviceDataLevel.Device) & 0xFE;
            TransactionManager.ExecuteTransaction(writeRegister);
            writeRegister.Data = ncoRegs[0].GetData(index, DeviceDataLevel.Device) | 0x1;
            TransactionManager.ExecuteTransaction(writeRegister);

        }

        private void DoSelectPage(PageGroup group, int index)
        {
            if (selectPage == null)
            {
                selectPage = TransactionManager.TransactionBroker.Create<SelectPageTransaction>();
            }
            selectPage.Context = Context;
            selectPage.PageGroupName = group.PageGroupName;
            selectPage.PageIndex = index;
            TransactionManager.ExecuteTransaction(selectPage);
        }
    }
}
