using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;

namespace Board.AD9208.Sequences
{
    /// <summary>
    /// Programs the FPGA image for the AD9208 board
    /// </summary>
    [ContextName("ProgramFpga")]
    public class AD9208ProgramFpgaSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// This sequence does nothing unless the context is a board.
        /// </summary>
        protected override void DoInvoke()
        {
            if (Context is DortaTor.Csa.Evaluation.Boards.BoardBase board)
            {
                FpgaProgrammer.Program(board);
            }
        }
    }
}
