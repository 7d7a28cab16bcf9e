/*
 * Reports the sync state and enabled flag of one JESD204 link by reading the status register
 * CSR_4. The constructor picks the Tx or Rx page and the matching bit masks. Each property then
 * reads CSR_4 through that paged accessor, passing the link number as the first argument, and
 * tests the masks. The Tx masks sit in the low nibble of that byte and the Rx masks in the high
 * nibble.
 */
using System.Collections.Generic;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class Jesd204LinkController : IJESD204CoreFramer
    {
        private IAds7FpgaRegIo regIo;
        private Ads7FpgaPagedRegIo pagedRegIo;

        public Jesd204LinkController(ControllerDirection direction, IAds7FpgaRegIo regIo, int linkNumber, List<IJESD204CoreLane> activeLanes)
        {
            this.regIo = regIo;
            FramerIndex = linkNumber;

            switch (direction)
            {
                case ControllerDirection.Tx:
                    pagedRegIo = new Ads7FpgaPagedRegIo(this.regIo, FPGARegisterMap.FMC_JESD204.TX_PAGE.Address);
                    syncStateToggleMask = 0x0C;
                    syncStateHighMask = 0x02;
                    linkEnabledMask = 0x01;
                    break;
                case ControllerDirection.Rx:
                    pagedRegIo = new Ads7FpgaPagedRegIo(this.regIo, FPGARegisterMap.FMC_JESD204.RX_PAGE.Address);
                    syncStateToggleMask = 0xC0;
                    syncStateHighMask = 0x20;
                    linkEnabledMask = 0x10;
                    break;
            }

            ActiveLanes = activeLanes;
        }

        public SyncState SyncState
        {
            get
            {
                // Only the second read's value is used; the first read's result is overwritten.
                byte data = pagedRegIo.ReadRegister(FramerIndex, FPGARegisterMap.FMC_JESD204.CSR_4.Address);
                data = pagedRegIo.ReadRegister(FramerIndex, FPGARegisterMap.FMC_JESD204.CSR_4.Address);
                // If both toggle bits are set the state is Inputs10, and that check comes first.
                // Otherwise the single high bit decides. For Tx, 0x0E gives 0x0E & 0x0C = 0x0C, so
                // Inputs10. The value 0x06 gives 0x04 for the toggle bits, which is not a full
                // match, and 0x02 is set, so InputsHigh.
                if ((data & syncStateToggleMask) == syncStateToggleMask)
                    return SyncState.Inputs10;
                else if ((data & syncStateHighMask) != 0x00)
                    return SyncState.InputsHigh;
                else
                    return SyncState.InputsLow;
            }
        }

        /// <summary>
        /// Unlike SyncState, this reads CSR_4 once.
        /// </summary>
        public bool IsEnabled { get { return (pagedRegIo.ReadRegister(FramerIndex, FPGARegisterMap.FMC_JESD204.CSR_4.Address) & linkEnabledMask) != 0; } }

        private readonly int syncStateToggleMask;
        private readonly int syncStateHighMask;
        private readonly int linkEnabledMask;

        public int FramerIndex { get; }
        public List<IJESD204CoreLane> ActiveLanes { get; }
    }
}
