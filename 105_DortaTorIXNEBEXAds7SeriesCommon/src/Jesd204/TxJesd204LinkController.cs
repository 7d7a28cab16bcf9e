/*
 * Transmit link controller that reads sync and enable status from the low nibble of CSR_4 on the
 * TX register page, selected by link number.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class TxJesd204LinkController : Jesd204LinkContoller
    {
        public TxJesd204LinkController(Ads7FpgaRegIo regIo, int linkNumber)
            : base(regIo, new Ads7FpgaPagedRegIo(regIo, FPGARegisterMap.FMC_JESD204.TX_PAGE.Address), linkNumber)
        {
        }

        public override SyncState SyncState
        {
            get
            {
                byte txCsr4 = this.pagedRegIo.ReadRegister(LinkNumber, FPGARegisterMap.FMC_JESD204.CSR_4.Address);

                // double read (should not be necessary)
                txCsr4 = this.pagedRegIo.ReadRegister(LinkNumber, FPGARegisterMap.FMC_JESD204.CSR_4.Address);
                // Bits 3 and 2 both set means Toggling; otherwise bit 1 means High. For example,
                // 0x0E gives Toggling, 0x06 gives High and 0x04 gives Low.
                if ((txCsr4 & 0x0C) == 0x0C)
                {
                    return SyncState.Toggling;
                }
                else if ((txCsr4 & 0x02) != 0)
                {
                    return SyncState.High;
                }

                return SyncState.Low;
            }
        }

        public override bool IsEnabled
        {
            get
            {
                byte txCsr4 = this.pagedRegIo.ReadRegister(LinkNumber, FPGARegisterMap.FMC_JESD204.CSR_4.Address);
                // Bit 0 of CSR_4 is the transmit enable flag, read once without the double read.
                return (txCsr4 & 0x01) != 0;
            }
        }
    }
}
