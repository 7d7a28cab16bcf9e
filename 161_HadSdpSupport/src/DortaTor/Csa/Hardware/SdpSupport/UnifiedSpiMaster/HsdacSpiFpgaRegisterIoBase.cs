using System;
using System.Linq;

using DortaTor.Csa.Hardware.UnifiedSpiMaster;
using DortaTor.Csa.Numerics;

using sdpApi1.Peripherals;


namespace DortaTor.Csa.Hardware.SdpSupport.UnifiedSpiMaster
{
    /// <summary>
    /// 8 bit register access to the HSDAC FPGA of Blackfin-based boards over their 24-bit SPI port.
    /// Each register takes one 24-bit word: the address in bits 8 to 22 and the data in the low
    /// byte; a read sets bit 23 and takes the data from the low byte of the word clocked back, so
    /// reading 0x0708 sends 0x870800.
    /// </summary>
    public abstract class HsdacSpiFpgaRegisterIoBase : FpgaRegisterIoBase
    {
        private const uint ReadFlag = 0x800000;

        protected HsdacSpiFpgaRegisterIoBase(ISpi spi) : base(15, 8)
        {
            spi.AssertNotNull(nameof(spi));
            this.Spi = spi;
        }

        protected ISpi Spi { get; }

        protected override void DoWriteRegisters(int[] addresses, uint[] data)
        {
            this.Transfer(addresses.Select((a, i) => ((uint)a << 8) | (data[i] & 0xFF)).ToArray(addresses.Length));
        }

        protected override uint[] DoReadRegisters(int[] addresses)
        {
            var readData = this.Transfer(addresses.Select(a => ReadFlag | ((uint)a << 8)).ToArray(addresses.Length));
            return readData.Select(d => d & 0xFF).ToArray(addresses.Length);
        }

        /// <summary>
        /// Clocks the words out over the SPI port and returns the words clocked back.
        /// </summary>
        protected virtual uint[] Transfer(uint[] words)
        {
            this.Spi.writeRead(words, out var readData);
            return readData;
        }
    }
}
