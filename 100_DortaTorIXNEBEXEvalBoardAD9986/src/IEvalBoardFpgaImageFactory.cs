/*
 * Returns a string that identifies the default FPGA image.
 */
namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
    interface IEvalBoardFpgaImageFactory
    {
        string GetDefaultImage();
    }
}
