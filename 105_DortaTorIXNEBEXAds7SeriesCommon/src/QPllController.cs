/*
 * Sets up the generic PLL controller for the QPll, with its control and status bits in CSR_1, one
 * bit per flag. Its frequency counter is at QPLL_CNTR3, its MaxInputFreq is given by the caller,
 * and DRP registers are marked unsupported. Selection is read from CSR_3: bit 0x10 is the bit
 * TxSerDesController writes as its QPLL select, and bit 0x01 is the one RxSerDesController writes.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class QPllController : PllController
    {
        public QPllController(Ads7FpgaRegIo regIo, double maxInputFreq)
        {
            this.regIo = regIo;

            this.Name = "QPllController";

            this.MaxInputFreq = maxInputFreq;

            this.SuppportsDrpRegsiters = false;

            CsrAddress = (uint)FPGARegisterMap.FMC_JESD204.CSR_1.Address;

            RESET = 0x80;
            LOCK_HI_STKY = 0x40;
            LOCK_LO_STKY = 0x20;
            LOCK = 0x10;
            REFLOST_HI_STKY = 0x08;
            REFLOST_LO_STKY = 0x04;
            REFLOST = 0x02;
            REF1 = 0x01;

            CntrAddress = (uint)FPGARegisterMap.FMC_JESD204.QPLL_CNTR3.Address;
        }

        public override bool IsSelectedTx
        {
            get
            {
                byte val = this.regIo.ReadRegister((uint)FPGARegisterMap.FMC_JESD204.CSR_3.Address);
                return (val & 0x10) != 0;
            }
        }

        public override bool IsSelectedRx
        {
            get
            {
                byte val = this.regIo.ReadRegister((uint)FPGARegisterMap.FMC_JESD204.CSR_3.Address);
                return (val & 0x01) != 0;
            }
        }
    }
}
