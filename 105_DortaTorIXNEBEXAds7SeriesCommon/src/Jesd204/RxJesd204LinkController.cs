/*
 * Receive link controller that reads sync and enable status from CSR_4 on the RX register page,
 * selected by link number.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class RxJesd204LinkController : Jesd204LinkContoller
    {
        public RxJesd204LinkController(Ads7FpgaRegIo regIo, int linkNumber)
            : base(regIo, new Ads7FpgaPagedRegIo(regIo, FPGARegisterMap.FMC_JESD204.RX_PAGE.Address), linkNumber)
        {
        }

        #region IJesd204LinkController Members

        public override SyncState SyncState
        {
            get
            {
                byte rxCsr4 = this.pagedRegIo.ReadRegister(LinkNumber, FPGARegisterMap.FMC_JESD204.CSR_4.Address);

                // double read (should not be necessary)
                rxCsr4 = this.pagedRegIo.ReadRegister(LinkNumber, FPGARegisterMap.FMC_JESD204.CSR_4.Address);
                // Bits 7 and 6 both set means Toggling; otherwise bit 5 means High. For example,
                // 0xE0 gives Toggling, 0x60 gives High through bit 5 because bit 7 is clear, and
                // 0x40 gives Low.
                if ((rxCsr4 & 0xC0) == 0xC0)
                {
                    return SyncState.Toggling;
                }
                else if ((rxCsr4 & 0x20) != 0)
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
                byte rxCsr4 = this.pagedRegIo.ReadRegister(LinkNumber, FPGARegisterMap.FMC_JESD204.CSR_4.Address);
                // Bit 4 of the same CSR_4 byte is the receive enable flag; it is read only once
                // here.
                return (rxCsr4 & 0x10) != 0;
            }
        }

        #endregion
    }
}
