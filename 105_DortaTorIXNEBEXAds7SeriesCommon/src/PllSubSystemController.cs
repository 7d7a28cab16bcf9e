/*
 * Holds the CPll and QPll controllers and decides which one a reference clock or a line rate
 * needs. The CPll's MaxInputFreq is the threshold: a required input frequency above it selects the
 * QPll. PllControlStatusSnapshot is a plain property bag with no behaviour of its own. The
 * constructor calls Reset, so both PLLs are on RefClk0 before the object is used.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon {
    public class PllControlStatusSnapshot {
        public bool IsLock { get; set; }
        public bool IsLockHiStky { get; set; }
        public bool IsLockLoStky { get; set; }
        public bool IsRefLostHiStky { get; set; }
        public bool IsRefLostLoStky { get; set; }
        public bool IsSelectedTx { get; set; }
        public bool IsSelectedRx { get; set; }
        public int RefSource { get; set; }
    }

    public class PllSubSystemController : IPllSubSystemController, IController

    {
        private Ads7FpgaRegIo regIo;
        /// <summary>
        /// Both qpll and cpll must be non-null, because Reset inside the constructor dereferences
        /// them.
        /// </summary>
        public PllSubSystemController(Ads7FpgaRegIo regIo, QPllController qpll, CPllController cpll) {
            this.regIo = regIo;
            QPll = qpll;
            CPll = cpll;
            Reset();
        }

        public QPllController QPll
        {
            get;
            private set;
        }


        public CPllController CPll
        {
            get;
            private set;
        }

        public void Reset()
        {
            CPll.SetRefClk(PllController.RefClk.RefClk0);
            QPll.SetRefClk(PllController.RefClk.RefClk0);
        }

        public PllController GetRequiredPll(int refClockNum)
        {
            // If the CPll is currently on refClockNum, its input frequency is used; otherwise the
            // QPll's input frequency is used.
            double cpllInputFreq = ((int) CPll.GetRefClk() == refClockNum) ? CPll.GetInputFreq() : QPll.GetInputFreq();

            // The comparison is strictly greater. For example, with a CPll limit of 200e6, 250e6
            // picks the QPll, while exactly 200e6 stays on the CPll.
            if (cpllInputFreq > CPll.MaxInputFreq)
            {
                return QPll;
            }
            else
            {
                return CPll;
            }
        }

        public PllController SelectPll(double serialLineRate)
        {
            // A line rate of 10e9 gives 10e9 / 40 = 250e6, above a 200e6 CPll limit, so the QPll
            // is chosen. A line rate of 6e9 gives 150e6, which keeps the CPll. A rate of 0 falls
            // back to the QPll's current input frequency.
            double inputFreq = (serialLineRate == 0) ? QPll.GetInputFreq() : serialLineRate / 40;

            PllController pll;
            if (inputFreq > CPll.MaxInputFreq)
            {
                pll = QPll;
            }
            else
            {
                pll = CPll;
            }

            // The DRP setup always goes to the CPll, whichever PLL was picked, and it happens
            // before the chosen PLL is reset.
            CPll.DRPConfig(inputFreq);
            pll.Reset();

            return pll;
        }
    }
}
