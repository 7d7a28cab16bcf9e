using System.Numerics;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.MemoryMap;

namespace Chip.AD5592R
{
    /// <summary>
    /// Register access of the AD5592R over its 16-bit SPI frame: the register address (with the frame's
    /// control/DAC bit) above the data bits. A control register frame has a 5-bit command and 11 data bits, a DAC
    /// frame a 4-bit command and 12 data bits. A register is read back by writing the readback command register
    /// with its enable bit and the register's address; the frame clocked out with it holds the data.
    /// Written for the chip's calls (AD5592RChip); no copy of it stands in the project.
    /// </summary>
    public class AD5592RegisterController : SpiRegisterControllerBase
    {
        /// <summary>
        /// Bit of the readback command register that enables the readback of the register named in bits 5..2.
        /// </summary>
        private const int ReadbackEnable = 0x40;

        /// <summary>
        /// Width of a control register frame's data, where the readback command register sits.
        /// </summary>
        private const int ControlDataWidth = 11;

        public AD5592RegisterController(int commandWidth, int dataWidth)
            : base(false, commandWidth, commandWidth, dataWidth)
        {
        }

        /// <summary>
        /// Gets or sets the control register written to read a register back.
        /// </summary>
        public IRegister ReadCommandRegister { get; set; }

        protected override BigInteger ProcessRawReadData(IRegister reg, byte[] wordBytes)
        {
            return new BigInteger(wordBytes) & ((BigInteger.One << this.PayloadWidth) - 1);
        }

        protected override byte[] GetReadCommandBytes(IRegister reg)
        {
            var command = (this.ReadCommandRegister.Address << ControlDataWidth) | ReadbackEnable | ((reg.Address & 0xF) << 2);
            return new[] { (byte)command, (byte)(command >> 8) };
        }

        protected override byte[] GetWriteCommandBytes(IRegister reg)
        {
            var word = ((BigInteger)reg.Address << this.PayloadWidth) | (reg.Data & ((BigInteger.One << this.PayloadWidth) - 1));
            var bytes = word.ToByteArray();
            return new[] { bytes[0], bytes.Length > 1 ? bytes[1] : (byte)0 };
        }
    }
}
