// Plain stand-in for DortaTor.IXNEBEX.EvaluationBoards.IEvalBoard and EvalBoardReference (a USB evaluation
// board attached by the Evaluation Board Service). Boards come only from the service, which is not reached
// here, so none is ever made; a reference without its board fails every transfer.
using System.IO;

namespace DortaTor.IXNEBEX.EvaluationBoards
{
    /// <summary>
    /// The SPI and GPIO operations of an evaluation board.
    /// </summary>
    public interface IEvalBoard
    {
        void SPI_Write(SPI_Settings settings, byte[] data);

        byte[] SPI_Read(SPI_Settings settings, int bytesToRead);

        void GPIO_Set(int data);
    }

    public class EvalBoardReference : IEvalBoard
    {
        internal EvalBoardReference(string devicePath, string partNumber)
        {
            this.DevicePath = devicePath;
            this.PartNumber = partNumber;
        }

        /// <summary>The board's USB device path (holds its VID_ and PID_).</summary>
        public string DevicePath { get; private set; }

        /// <summary>The board's part number or ID.</summary>
        public string PartNumber { get; private set; }

        public void Open()
        {
            throw NotAttached();
        }

        public void Close()
        {
            throw NotAttached();
        }

        public void BlinkLED()
        {
            throw NotAttached();
        }

        public void SPI_Write(SPI_Settings settings, byte[] data)
        {
            throw NotAttached();
        }

        public byte[] SPI_Read(SPI_Settings settings, int bytesToRead)
        {
            throw NotAttached();
        }

        public void GPIO_Set(int data)
        {
            throw NotAttached();
        }

        private IOException NotAttached()
        {
            return new IOException("Evaluation board " + this.PartNumber + " is not attached: " + this.DevicePath);
        }
    }
}
