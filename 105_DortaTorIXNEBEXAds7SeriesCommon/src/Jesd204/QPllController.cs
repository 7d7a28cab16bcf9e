// ReSharper disable once CheckNamespace

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class QPllController : PllController
    {
        /// <summary>
        /// Sets the register addresses and bit masks used by the members inherited from
        /// PllController. The control and status bits all sit in CSR_1, one bit each from bit 7
        /// down to bit 0, and the counter is QPLL_CNTR3.
        /// </summary>
        public QPllController(IAds7FpgaRegIo regIo, double maxInputFreq)
        {
            this.regIo = regIo;
            Name = "QPllController";
            MaxInputFreq = maxInputFreq;
            SuppportsDrpRegsiters = false;

            CsrAddress = FPGARegisterMap.FMC_JESD204.CSR_1.Address;

            RESET = (1 << 7);
            LOCK_HI_STKY = (1 << 6);
            LOCK_LO_STKY = (1 << 5);
            LOCK = (1 << 4);
            REFLOST_HI_STKY = (1 << 3);
            REFLOST_LO_STKY = (1 << 2);
            REFLOST = (1 << 1);
            REF1 = (1 << 0);

            CntrAddress = FPGARegisterMap.FMC_JESD204.QPLL_CNTR3.Address;
        }

        public override bool IsSelectedTx
        {
            get
            {
                // Bit 4 of CSR_3 is the same bit that the Tx SerDesController sets when it selects
                // the QPLL. Bit 0, used by IsSelectedRx below, is the matching Rx bit.
                return (regIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_3.Address) & (1 << 4)) != 0;
            }
        }

        public override bool IsSelectedRx
        {
            get
            {
                return (regIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_3.Address) & (1 << 0)) != 0;
            }
        }
    }
}
