/*
 * Reports a receive link's sync and enable status from CSR_4 on the link's own page. The page is
 * chosen by passing LinkNumber to the paged accessor built on RX_PAGE. Receive status uses bits
 * 4..7 of CSR_4, while the transmit link controller reads bits 0..3 of the same register.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class RxJesd204LinkController : Jesd204LinkContoller
    {
        public RxJesd204LinkController(Ads7FpgaRegIo regIo, int linkNumber) :
              base(regIo,
                      new Ads7FpgaPagedRegIo(regIo, (uint)FPGARegisterMap.FMC_JESD204.RX_PAGE.Address),
                      linkNumber
              )
        {
        }

        public override SyncState SyncState
        {
            get
            {
                byte csr = pagedRegIo.ReadRegister((byte)(LinkNumber), (uint)FPGARegisterMap.FMC_JESD204.CSR_4.Address);
                // This bit is STKY so read it twice to ensure it is cleared.
                csr = pagedRegIo.ReadRegister((byte)(LinkNumber), (uint)FPGARegisterMap.FMC_JESD204.CSR_4.Address);

                // Only the second read's value decides the state. Toggling needs both bits 6 and 7
                // set, otherwise bit 5 decides. For example, 0xC0 is Toggling, 0x60 is High, and
                // 0x40 is Low.
                if ((csr & (1 << 6 | 1 << 7)) == (1 << 6 | 1 << 7))
                    return SyncState.Toggling;
                else if ((csr & (1 << 5)) != 0)
                    return SyncState.High;
                else
                    return SyncState.Low;

            }
        }

        public override bool IsEnabled
        {
            get
            {
                byte csr = pagedRegIo.ReadRegister((byte)(LinkNumber), (uint)FPGARegisterMap.FMC_JESD204.CSR_4.Address);
                // Bit 4 is the enable bit that RxSubSystemController.EnableLinks sets or clears.
                return (csr & (1 << 4)) != 0;
            }
        }
    }
}
