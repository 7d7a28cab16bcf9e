/*
 * Runs a device setup sequence once, when a controller becomes attached to this board. The
 * constructor subscribes to hardware state-change events and Dispose unsubscribes. Each event
 * checks attachment, then either a Good hardware state or a network attachment, before running
 * setup. The isInitialized flag is the shared state that stops setup from repeating.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Hardware.Enumerations;

namespace Board.AD9576
{
    public class AD9576Board: ControllerBoardBase
    {
        public AD9576Board(IChipFactory chipFactory) : base(chipFactory)
        {
            this.StateControl.StateChanged += OnHardwareStateChanged;
        }
        
        /// <summary>
        /// Public setter: setting it false lets the next attached state change run setup again.
        /// </summary>
        public Boolean isInitialized { get; set; }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                this.StateControl.StateChanged -= OnHardwareStateChanged;
            }
            base.Dispose(disposing);
        }

        private void OnHardwareStateChanged(object sender, EventArgs e)
        {
            if (this.Controller.AttachmentState == ControllerAttachmentState.Attached)
            {
                if (this.isInitialized)
                {
                    return;
                }
                var stateControl = sender as DortaTor.Csa.Hardware.Interfaces.IHardwareStateControl;
                // The sender must be the hardware state control and report Ready; otherwise setup
                // runs only over a network (wireless) link.
                if (stateControl != null && stateControl.CurrentState == DortaTor.Csa.Hardware.Enumerations.HardwareState.Good)
                {
                    this.ExecuteSetupSequence();
                }
                else
                {
                    if (this.Controller.AttachmentCategory == ControllerAttachmentCategory.Network)
                    {
                        this.ExecuteSetupSequence();
                    }
                }
            }
        }

        private void ExecuteSetupSequence()
        {
            // Takes the first sequence whose id is Setup, or null if there is none.
            var sequence = this.Sequences.FirstOrDefault(seq => seq.SequenceId == DortaTor.Csa.Evaluation.Devices.Sequences.DeviceSequenceId.Setup);
            if (sequence != null)
            {
                // Context is assigned before Execute, so the sequence runs with this board as its
                // context.
                sequence.Context = this;
                sequence.Command.Execute(null);
            }
            // With no Setup sequence this is true, so nothing retries; a sequence that reports an
            // exception leaves it false, so the next attached event tries again.
            isInitialized = sequence == null || !sequence.HasException;
        }   
    }
}
