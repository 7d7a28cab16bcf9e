/*
 * Loads the FPGA image for the board this sequence runs on by passing it to
 * FpgaProgrammer.Program.
 */
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;

namespace Board.AD9689.Sequences
{
    /// <summary>
    /// Program AD9689 FPGA sequence
    /// </summary>
    [ContextName("ProgramFpga")]
    public class AD9689ProgramFpgaSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Execute this transaction
        /// </summary>
        protected override void DoInvoke()
        {
            BoardBase board = this.Context as BoardBase;
            // A context that is not a BoardBase is ignored without raising an error.
            if (board != null)
            {
                FpgaProgrammer.Program(board);
            }
        }
    }
}
