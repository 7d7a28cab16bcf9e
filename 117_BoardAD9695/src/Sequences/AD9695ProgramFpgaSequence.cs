/*
 * Runs the shared FPGA programming routine whenever the sequence context is a board. Any other
 * context returns without doing anything and without raising an error.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;

namespace Board.AD9695.Sequences
{
    /// <summary>
    /// Executes an explicit ProgramFpga sequence.
    /// </summary>
    [ContextName("ProgramFpga")]
    public class AD9695ProgramFpgaSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            if (Context is BoardBase board)
            {
                FpgaProgrammer.Program(board);
                return;
            }
        }
    }
}
