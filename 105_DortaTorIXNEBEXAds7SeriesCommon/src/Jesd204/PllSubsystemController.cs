/*
 * Holds a QPLL and a CPLL and picks one of them. When a reference frequency is above the CPLL's
 * MaxInputFreq, the QPLL is chosen; otherwise the CPLL. The constructor calls Reset, which points
 * both PLLs at RefClk0.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class PllSubSystemController : IPllSubSystemController
    {
        private IAds7FpgaRegIo regIo;

        public PllSubSystemController(IAds7FpgaRegIo regIo, QPllController qpll, CPllController cpll)
        {
            this.regIo = regIo;
            QPll = qpll;
            CPll = cpll;
            Reset();
        }

        public QPllController QPll { get; private set; }
        public CPllController CPll { get; private set; }

        public void Reset()
        {
            CPll.SetRefClk(RefClk.RefClk0);
            QPll.SetRefClk(RefClk.RefClk0);
        }

        public PllController GetRequiredPll(int refClockNum)
        {
            // If refClockNum matches the CPLL's current reference, the CPLL's measured input is
            // compared; otherwise the QPLL's input is. Both are compared against the CPLL's
            // maximum.
            if (refClockNum == (int)CPll.GetRefClk())
                return (CPll.GetInputFreq() > CPll.MaxInputFreq) ? QPll : CPll;
            else
                return (QPll.GetInputFreq() > CPll.MaxInputFreq) ? QPll : CPll;
        }

        public PllController SelectPll(double serialLineRate)
        {
            double referenceFreq;
            // A line rate of 0 means the QPLL input is measured instead. Otherwise the reference
            // is the rate divided by 40. For example, 10,000,000,000 / 40 = 250,000,000, which is
            // above a maximum of 200,000,000, so the QPLL is chosen.
            if (serialLineRate == 0.0)
                referenceFreq = QPll.GetInputFreq();
            else
                referenceFreq = serialLineRate / 40.0;
            PllController selectedPll = (referenceFreq > CPll.MaxInputFreq) ? QPll : CPll;

            // DRPConfig runs on the CPLL whichever PLL was selected, and then only the selected
            // PLL is reset.
            CPll.DRPConfig(referenceFreq);
            selectedPll.Reset();

            return selectedPll;
        }
    }
}
