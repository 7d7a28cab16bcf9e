/*
 * Controls one direction's SerDes through the shared CSR_3 register, where Tx uses bits 7 to 4 and
 * Rx uses bits 3 to 0. The lowest bit of each half selects the QPLL when set and the CPLL when
 * clear. It also reads a per-direction frequency counter and issues a SerDes reset.
 */
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;

// ReSharper disable once CheckNamespace

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class SerDesController
    {
        private readonly IAds7FpgaRegIo regIo;
        private readonly uint csrAddress;
        private readonly int rstDoneHiStky;
        private readonly int rstDoneLoStky;
        private readonly int rstDone;
        private readonly int qpll;
        private uint cntrAddress;

        public SerDesController(ControllerDirection direction, IAds7FpgaRegIo regIo)
        {
            this.regIo = regIo;
            csrAddress = FPGARegisterMap.FMC_JESD204.CSR_3.Address;
            switch (direction)
            {
                case ControllerDirection.Tx:
                    rstDoneHiStky = (1 << 7);
                    rstDoneLoStky = (1 << 6);
                    rstDone = (1 << 5);
                    qpll = (1 << 4);
                    cntrAddress = FPGARegisterMap.FMC_JESD204.TX_CNTR3.Address;
                    break;
                case ControllerDirection.Rx:
                    rstDoneHiStky = (1 << 3);
                    rstDoneLoStky = (1 << 2);
                    rstDone = (1 << 1);
                    qpll = (1 << 0);
                    cntrAddress = FPGARegisterMap.FMC_JESD204.RX_CNTR3.Address;
                    break;
            }
        }

        public void SetPllSelect(PllSelect pll)
        {
            int pllSelect = regIo.ReadRegister(csrAddress);

            // This is a read-modify-write so that the other direction's bits in the shared
            // register are kept.
            pllSelect = (pll == PllSelect.QPll) ? pllSelect | qpll : pllSelect & ~qpll;

            regIo.WriteRegister(csrAddress, (byte)pllSelect);
        }

        public PllSelect GetPllSelect()
        {
            var pllSelect = regIo.ReadRegister(csrAddress);
            return ((pllSelect & qpll) == 0) ? PllSelect.CPll : PllSelect.QPll;
        }

        public double GetTranceiverFreq()
        {
            double freq;

            var raw = regIo.ReadRegister32(cntrAddress);
            // A reading of all ones is reported as 0. Any other count is multiplied by 10, so
            // 12288000 becomes 122880000.
            if (raw != 0xFFFFFFFF)
            {
                freq = raw * 10.0;
            }
            else
            {
                freq = 0;
            }
            return freq;
        }

        public void Reset()
        {
            // This write goes to the SERDES register, not CSR_3, and is the same for both
            // directions.
            regIo.WriteRegister(FPGARegisterMap.FMC_JESD204.SERDES.Address, 0xAA);
        }
    }
}
