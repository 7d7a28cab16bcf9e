/*
 * Reports a transmit link's sync and enable status from CSR_4 on the link's own page, through the
 * paged accessor built on TX_PAGE. Transmit status uses bits 0..3 of CSR_4, while the receive link
 * controller reads bits 4..7 of the same register.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class TxJesd204LinkController : Jesd204LinkContoller
    {
        public TxJesd204LinkController(Ads7FpgaRegIo regIo, int linkNumber) :
              base(regIo,
                      new Ads7FpgaPagedRegIo(regIo, (uint)FPGARegisterMap.FMC_JESD204.TX_PAGE.Address),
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

                // Only the second read's value decides the state. Toggling needs both bits 2 and 3
                // set, otherwise bit 1 decides. For example, 0x0C is Toggling, 0x06 is High, and
                // 0x04 is Low.
                if ((csr & (1 << 2 | 1 << 3)) == (1 << 2 | 1 << 3))
                    return SyncState.Toggling;
                else if ((csr & (1 << 1)) != 0)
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
                // Bit 0 is the transmit enable bit, the counterpart of bit 4 for the receive link.
                return (csr & (1 << 0)) != 0;
            }
        }
    }
}
