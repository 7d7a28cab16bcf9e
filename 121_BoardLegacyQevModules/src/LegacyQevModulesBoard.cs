using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Hardware.Enumerations;
using System;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.LinduinoSupport;

namespace Board.LegacyQevModules
{
    /// <summary>
    /// Records the module's class id once the hardware reaches the Good state.
    /// </summary>
    public class LegacyQevModulesBoard : BoardBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LegacyQevModulesBoard"/> class.
        /// </summary>
        public LegacyQevModulesBoard(IChipFactory chipFactory)
            : base(chipFactory)
        {
            // Subscribed for the board's lifetime; ClassId stays null until the first transition
            // into Good.
            this.StateControl.StateChanged += UpdateState;
        }

        /// <summary>
        /// Gets the class id.
        /// </summary>
        /// <value>
        /// The class id.
        /// </value>
        public string ClassId { get; private set; }


        private void UpdateState(object sender, EventArgs e)
        {
            // Only the Good state triggers a read, so ClassId keeps its last value through
            // later state changes.
            if (this.StateControl.CurrentState == HardwareState.Good)
            {
                var ihw = (IHardwareReportedInfo)this.Info; //hardware info will exist in the Good state
                // Parsing the id string throws if HardwareId is not in the expected format, and
                // that exception propagates out of the state-change event.
                ClassId = QuikEvalEepromIdFields.FromIdString(ihw.HardwareId).ClassId;
            }
        }
    }
}
