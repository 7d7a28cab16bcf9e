namespace Chip.AD9144.Sequences
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Evaluation.Chips;
    using DortaTor.Csa.Evaluation.Control;
    using DortaTor.Csa.Evaluation.Devices.Sequences;
    using DortaTor.Csa.Evaluation.MemoryMap.Paged;
    using DortaTor.Csa.Evaluation.MemoryMap;
    using DortaTor.Csa.Evaluation.Devices.Parameters;

    /// <summary>
    /// A sequencer transaction that ensures an NCO register is written only once.
    /// </summary>
    [ContextName("CheckAndUpdateNco")]
    public class AD9144CheckAndUpdateNcoSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// The start address of the NCO register.
        /// </summary>
        private const int NcoStart = 0x113;

        /// <summary>
        /// The end address of the NCO register.
        /// </summary>
        private const int NcoEnd = 0x11B;

        /// <summary>
        /// Stores a cached instance of <see cref="WriteRegisterTransaction"/>.
        /// </summary>
        private WriteRegisterTransaction writeRegister;

        /// <summary>
        /// Stores a cached instance of <see cref="SelectPageTransaction"/>.
        /// </summary>  
        private SelectPageTransaction selectPage;

        /// <summary>
        /// Finds the NCO register and determines which pages are modified, writing only those
        /// pages to the chip. This
        /// sequencer transaction ensures that two sets of data are written to the register - the 
        /// first with the update bit cleared and the second with the update bit set. If the NCO
        /// register (the first register in the NCO group defined by <see cref="NcoStart"/>) has any
        /// pages updated along with other registers in the NCO group, those are updated first so the
        /// update bit for the NCO register is the last bit written to the register.
        /// </summary>
        protected override void DoInvoke()
        {
            // Ordered by address so ncoRegs[0] is the register at NcoStart, which DoWrite treats
            // as holding the update bit; registers that are not paged are dropped.
            List<IPagedRegister> ncoRegs = ((IMemoryMapDevice)this.Context).MemoryMap.RegisterMaps
                .SelectMany(map => map.Registers)
                .Where(reg => reg.Address >= NcoStart && reg.Address <= NcoEnd)
                .OrderBy(reg => reg.Address)
                .OfType<IPagedRegister>()
                .ToList();

            // First() throws if no paged register lies in the NCO range; every NCO register is
            // assumed to share this page group.
            PageGroup group = ncoRegs.First().PageGroup;          
            int oldIndex = group.ActivePageIndex;
            try
            {
                // A page is written only when a register other than the one at NcoStart changed on
                // it; a change limited to NcoStart writes nothing.
                for (int i = 0; i < group.PageCount; ++i)
                {
                    // If any NCO registers are updated on this page, update those registers, including the NCO register.
                    if (ncoRegs.Any(reg => reg.GetState(i) == BitElementState.Dirty && reg.Address != NcoStart))
                    {
                        this.DoSelectPage(group, i);
                        this.DoWrite(ncoRegs, i);
                    }
                }
            }
            finally
            {
                // Restores the previously active page even if a write throws.
                group.ActivePageIndex = oldIndex;
            }
        }

        /// <summary>
        /// Writes data to the IO Port.
        /// </summary>
        /// <param name="ncoRegs">List of NCO Registers to write.</param>
        /// <param name="index">Index of the page.</param>
        private void DoWrite(List<IPagedRegister> ncoRegs, int index)
        {
            // Created once and reused for every page and register written.
            if (this.writeRegister == null)
            {
                this.writeRegister = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }

            this.writeRegister.Context = this.Context;

            // Write any other NCO registers.
            foreach (var reg in ncoRegs.Where(reg => reg.State == BitElementState.Dirty && reg.Address != NcoStart))
            {
                this.writeRegister.RegisterToWrite = reg;
                this.writeRegister.Data = reg.GetData(index, DeviceDataLevel.Active);
                TransactionManager.ExecuteTransaction(this.writeRegister);
            }

            // Write the NCO_update_bit to 0.
            this.writeRegister.RegisterToWrite = ncoRegs[0];
            // Masking with 0xFE clears bit 0 and also drops any bits above bit 7. Example: active
            // data 0x03 is written as 0x02 and then as 0x03.
            this.writeRegister.Data = ncoRegs[0].GetData(index, DeviceDataLevel.Active) & 0xFE;
            TransactionManager.ExecuteTransaction(this.writeRegister);

            // Open the latch by writing the NCO_update_bit to 1.
            this.writeRegister.Data = ncoRegs[0].GetData(index, DeviceDataLevel.Active) | 1;
            // Writing 0 and then 1 makes bit 0 go from 0 to 1 on every page written, even if it
            // was already set, and only after the other NCO registers are written.
            TransactionManager.ExecuteTransaction(this.writeRegister);
        }

        /// <summary>
        /// Selects a page for the evaluation board.
        /// </summary>
        /// <param name="group">The group to operate on.</param>
        /// <param name="index">Index of the page.</param>
        private void DoSelectPage(PageGroup group, int index)
        {
            if (this.selectPage == null)
            {
                this.selectPage = TransactionManager.TransactionBroker.Create<SelectPageTransaction>();
            }

            this.selectPage.Context = this.Context;
            this.selectPage.PageGroupName = group.PageGroupName;
            this.selectPage.PageIndex = index;
            TransactionManager.ExecuteTransaction(this.selectPage);
        }
    }
}
