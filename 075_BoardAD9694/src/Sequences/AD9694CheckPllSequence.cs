using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Transactions;

namespace Board.AD9694.Sequences
{
    /// <summary>
    /// Sequence that requests a check of the PLL lock status.
    /// </summary>
    [ContextName("CheckPll")]
    public class AD9694CheckPllSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Performs the sequence.
        /// </summary>
        protected override void DoInvoke()
        {
            // This needs an AD9694Board context with AD9694Chip set; any other context throws.
            var board = Context as AD9694Board;

            IDeviceParameter<bool> param = board.AD9694Chip.Parameters.FindParameter<bool>("check-status");
            // Setting check-status only asks for a lock check. CheckState does the register reads
            // on its next run and clears the flag.
            param.Data = true;

        }

        readonly AssertExceptionArgs<HardwareState> unknownState = new AssertExceptionArgs<HardwareState>(HardwareState.Unknown);
    }
}
