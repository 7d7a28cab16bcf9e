// Plain stand-in for DortaTor.IXNEBEX.EvaluationBoards.IEvalBoard and EvalBoardReference (a USB evaluation
// board attached by the Evaluation Board Service). The service is not reached here: the board that the
// appSetting attaches (Client) is a plain SPI register memory.
using System;
using System.Collections.Generic;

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
        /// <summary>Register values written to the board, by chip select &lt;&lt; 16 | address.</summary>
        private readonly Dictionary<int, byte[]> registers = new Dictionary<int, byte[]>();
        private int readAddress = -1;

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
        }

        public void Close()
        {
        }

        public void BlinkLED()
        {
        }

        /// <summary>
        /// A transfer that keeps chip select low is the address phase of a read (its first bit, the read
        /// bit, is dropped); any other transfer is a register write: the address (settings.AddressWidth bits,
        /// else all but the last byte), then the data.
        /// </summary>
        public void SPI_Write(SPI_Settings settings, byte[] data)
        {
            if (!settings.CSHighAtCompletion)
            {
                this.readAddress = (settings.ChipSelect << 16) | (ToNumber(data, 0, data.Length) & ~(0x80 << (8 * (data.Length - 1))));
                return;
            }
            int addressBytes = settings.AddressWidth > 0 ? settings.AddressWidth / 8 : data.Length - 1;
            var value = new byte[data.Length - addressBytes];
            Array.Copy(data, addressBytes, value, 0, value.Length);
            this.registers[(settings.ChipSelect << 16) | ToNumber(data, 0, addressBytes)] = value;
        }

        public byte[] SPI_Read(SPI_Settings settings, int bytesToRead)
        {
            byte[] value;
            if (!this.registers.TryGetValue(this.readAddress, out value))
            {
                value = new byte[0];
            }
            var result = new byte[bytesToRead];
            Array.Copy(value, Math.Max(0, value.Length - bytesToRead), result, Math.Max(0, bytesToRead - value.Length), Math.Min(value.Length, bytesToRead));
            return result;
        }

        public void GPIO_Set(int data)
        {
        }

        private static int ToNumber(byte[] data, int offset, int count)
        {
            int number = 0;
            for (int i = offset; i < offset + count; i++)
            {
                number = (number << 8) | data[i];
            }
            return number;
        }
    }
}
