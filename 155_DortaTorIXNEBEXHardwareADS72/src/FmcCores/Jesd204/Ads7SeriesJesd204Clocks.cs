/*
 * Adapts a pair of Tx and Rx subsystem controllers to the JESD204 clock interface. Configure
 * passes a reference clock number and a PLL choice to one direction's controller and marks that
 * direction as configured. SyncClocks reads those marks to decide which directions to check for
 * lock and restart. Reset calls Configure for every direction and PLL type on reference clock 0,
 * then clears the marks, so afterwards neither direction counts as configured.
 */
using System;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.Jesd204
{
    /// <summary>
    /// The class takes advantage of the generic nature of the controllers in DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
    /// and exposes the IJesd204 interfaces.
    /// </summary>
    public class Ads7SeriesJesd204Clocks : IJESD204CoreInterfaceClocks
    {
        /// <summary>
        /// Set by Configure and cleared only by Reset; SyncClocks skips the lock check and restart
        /// for a direction whose flag is false.
        /// </summary>
        private bool isTxConfigured;
        private bool isRxConfigured;

        private ISubSystemController txSubSystemController;
        private ISubSystemController rxSubSystemController;

        public Ads7SeriesJesd204Clocks(ISubSystemController txSubSystemController, ISubSystemController rxSubSystemController)
        {
            this.txSubSystemController = txSubSystemController;
            this.rxSubSystemController = rxSubSystemController;

            AutoPllSelect = false;
        }
 
        public void Reset()
        {
            Configure(Jesd204XcvrType.Tx, Jesd204PllType.CPLL, 0);
            Configure(Jesd204XcvrType.Rx, Jesd204PllType.CPLL, 0);
            Configure(Jesd204XcvrType.Tx, Jesd204PllType.QPLL, 0);
            Configure(Jesd204XcvrType.Rx, Jesd204PllType.QPLL, 0);

            // These must come after the Configure calls, because each of those calls sets its
            // direction's flag back to true.
            isTxConfigured = false;
            isRxConfigured = false;

            AutoPllSelect = false;
        }

        /// <summary>
        /// Returns true only when at least one direction is configured and every configured
        /// direction reports its active PLL locked; with nothing configured it returns false even
        /// though both statuses start as true.
        /// </summary>
        public bool SyncClocks(bool force)
        {
            if (AutoPllSelect)
            {
                txSubSystemController.AutoSelectPll(force);
                rxSubSystemController.AutoSelectPll(force);
            }

            // The PLL objects come from the Tx controller only, and both are reset on every call
            // whatever force is.
            var cpll = txSubSystemController.PllSubSystem.CPll;
            var qpll = txSubSystemController.PllSubSystem.QPll;
            cpll.Reset();
            qpll.Reset();

            if (force)
            {
                txSubSystemController.SerDesController.Reset();
                rxSubSystemController.SerDesController.Reset();
            }

            var txStatus = true;
            var rxStatus = true;

            if (isTxConfigured)
            {
                // If the first lock reading is false it is read once more, and the second reading
                // is the one kept.
                txStatus = TxPllLocked;
                
                if (!txStatus)
                {
                    txStatus = TxPllLocked;
                }
                
                // Cycling Enable off and on restarts a subsystem that was running; a disabled
                // subsystem is left disabled.
                if (txSubSystemController.Enable)
                {
                    txSubSystemController.Enable = false;
                    txSubSystemController.Enable = true;
                }
            }

            if (isRxConfigured)
            {
                rxStatus = RxPllLocked;

                if (!rxStatus)
                {
                    rxStatus = RxPllLocked;
                }

                if (rxSubSystemController.Enable)
                {
                    rxSubSystemController.Enable = false;
                    rxSubSystemController.Enable = true;
                }
            }

            // Example: Tx configured and locked with Rx never configured gives true & true & true,
            // so true.
            return txStatus & rxStatus & (isTxConfigured || isRxConfigured);
        }

        public bool AutoPllSelect { get; set; }

        /// <summary>
        /// An xcvrType other than Tx or Rx throws before any controller call or flag change.
        /// </summary>
        public void Configure(Jesd204XcvrType xcvrType, Jesd204PllType pllType, int refClockNum)
        {
            if(xcvrType == Jesd204XcvrType.Tx)
            {
                // Any PLL type other than CPLL maps to QPll.
                txSubSystemController.ConfigureClocks(refClockNum, pllType == Jesd204PllType.CPLL ? PllSelect.CPll : PllSelect.QPll);
                isTxConfigured = true;
            }
            else if (xcvrType == Jesd204XcvrType.Rx)
            {
                rxSubSystemController.ConfigureClocks(refClockNum, pllType == Jesd204PllType.CPLL ? PllSelect.CPll : PllSelect.QPll);
                isRxConfigured = true;
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public double QpllRefClkFreq => txSubSystemController.PllSubSystem.QPll.GetInputFreq();

        public double CpllRefClkFreq => txSubSystemController.PllSubSystem.CPll.GetInputFreq();

        public int TxRefClkNum => txSubSystemController.RefClockNum;

        public int RxRefClkNum => (int)rxSubSystemController.ActivePll.GetRefClk();

        /// <summary>
        /// An active PLL whose name contains "QPllController" reports QPLL; any other name reports
        /// CPLL.
        /// </summary>
        public Jesd204PllType TxPllSelected => txSubSystemController.ActivePll.Name.Contains("QPllController") ? Jesd204PllType.QPLL : Jesd204PllType.CPLL;

        public Jesd204PllType RxPllSelected => rxSubSystemController.ActivePll.Name.Contains("QPllController") ? Jesd204PllType.QPLL : Jesd204PllType.CPLL;

        public bool TxPllLocked => txSubSystemController.ActivePll.IsLocked;

        public bool RxPllLocked => rxSubSystemController.ActivePll.IsLocked;
    }
}
