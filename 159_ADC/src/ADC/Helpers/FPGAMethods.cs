using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System.Linq;

namespace ADC.Helpers
{
    /// <summary>
    /// The FPGA is taken to be the first chip on the first controller board that is not the device
    /// itself.
    /// </summary>
    public static class FpgaMethods
    {
        /// <summary>
        /// Runs a sequence on the FPGA (should it exists), using the device as a placeholder
        /// for finding the EvalSubsystem hierarchy
        /// </summary>
        /// <param name="device">Device whose hierarchy holds the board containing the FPGA we need</param>
        /// <param name="sequenceId">Sequence Id of the sequence we intend to run</param>
        public static void RunFpgaSequence(this ChipBase device, DeviceSequenceId sequenceId)
        {
            // Every missing step, whether subsystem, board, FPGA or sequence, makes the call do
            // nothing, with no error reported.
            EvalSubsystem subsystem = device.FirstParentOfType<EvalSubsystem>();
            if (subsystem != null)
            {
                var board = subsystem.Children.OfType<ControllerBoardBase>().FirstOrDefault();

                if (board != null)
                {
                    var fpga = board.Children.OfType<ChipBase>().FirstOrDefault(f => f != device);
                    if (fpga != null)
                    {
                        DeviceSequenceTransaction seq;
                        fpga.Sequences.TryGetSequence(sequenceId, out seq);
                        if (seq != null)
                        {
                            TransactionManager.ExecuteTransaction(seq);
                        }
                    }
                }
            }
        }
    }
}
