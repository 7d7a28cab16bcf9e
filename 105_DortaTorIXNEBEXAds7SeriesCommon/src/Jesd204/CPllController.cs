/*
 * Drives the CPLL of one JESD204 register block. The constructor fixes the CSR_2 address, its bit
 * masks and the counter address for the PllController base. DRPConfig optionally loads transceiver
 * DRP values chosen by the reference clock frequency, and two properties read CSR_3 to tell
 * whether the CPLL serves Tx or Rx.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    /// <summary>
    /// This class implements CPLL features of the FMC_JESD204 module.
    /// It is not to be confused with the SerDesController, which implements
    /// serializer/deserializer related features of the FMC_JESD204 module.
    /// </summary>
    public class CPllController : PllController
    {

        public CPllController( IAds7FpgaRegIo regIo, double maxInputFreq, bool supportsDrpRegisters)
        {
            this.regIo = regIo;
            this.Name = "CPllController";
            this.MaxInputFreq = maxInputFreq;
            this.SuppportsDrpRegsiters = supportsDrpRegisters;
            this.CsrAddress = FPGARegisterMap.FMC_JESD204.CSR_2.Address;
            // One bit per flag in the CSR_2 byte, from 0x80 for reset down to 0x01.
            RESET       = 0x80;
            LOCK_HI_STKY= 0x40;
            LOCK_LO_STKY= 0x20;
            LOCK        = 0x10;
            REFLOST_HI_STKY = 0x08;
            REFLOST_LO_STKY = 0x04;
            REFLOST         = 0x02;
            REF1            = 0x01;
            CntrAddress = FPGARegisterMap.FMC_JESD204.CPLL_CNTR3.Address;
        }

        /// <summary>
        /// Returns without any write when DRP registers are unsupported. Otherwise it writes the
        /// same eight DRP addresses with one of two value sets. The first set is used only when
        /// refClkFreq is strictly above MaxInputFreq, so a frequency equal to the limit takes the
        /// second set. Each write blocks until the hardware clears its enable bits.
        /// </summary>
        public void DRPConfig(double refClkFreq)
        {
            if (!SuppportsDrpRegsiters) return;

            DRPRegisterIo drp = new DRPRegisterIo(regIo);

            if (refClkFreq > MaxInputFreq)
            {
                drp.SetAllTransceiversDRPregister(0x11, 0x6B30);
                drp.SetAllTransceiversDRPregister(0x5d, 0x7C00);
                drp.SetAllTransceiversDRPregister(0x61, 0x08);
                drp.SetAllTransceiversDRPregister(0x65, 0x04);
                drp.SetAllTransceiversDRPregister(0x6A, 0x0C);
                drp.SetAllTransceiversDRPregister(0x99, 0x7080);
                drp.SetAllTransceiversDRPregister(0x9A, 0x1E);
                drp.SetAllTransceiversDRPregister(0xA8, 0x1A);
            }
            else
            {
                drp.SetAllTransceiversDRPregister(0x11, 0x6930);
                drp.SetAllTransceiversDRPregister(0x5d, 0x0400);
                drp.SetAllTransceiversDRPregister(0x61, 0xC008);
                drp.SetAllTransceiversDRPregister(0x65, 0x01);
                drp.SetAllTransceiversDRPregister(0x6A, 0x04);
                drp.SetAllTransceiversDRPregister(0x99, 0x8480);
                drp.SetAllTransceiversDRPregister(0x9A, 0x01);
                drp.SetAllTransceiversDRPregister(0xA8, 0x18);
            }
        }

        /// <summary>
        /// A clear bit in CSR_3 means the CPLL is selected, 0x10 for Tx and 0x01 for Rx.
        /// </summary>
        public override bool IsSelectedTx { get { return (regIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_3.Address) & 0x10) == 0; } }
        public override bool IsSelectedRx { get { return (regIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_3.Address) & 0x01) == 0; } }
    }
}
