using System.Collections.Generic;
using DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.SpiMaster;
using DortaTor.IXNEBEX.Interfaces;
using Xunit;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Tests
{
    /// <summary>
    /// The SPI master of the HSDAC image, on the FPGA registers of an ADS7-V2 unit whose transfers
    /// end at once.
    /// </summary>
    public class HsdacUnifiedSpiMasterTests
    {
        private const uint SpiDataAddress = 0x564;

        private class Registers : IFpgaRegisterIo
        {
            public readonly List<uint> Data = new List<uint>();

            public int AddressWidth { get { return 16; } }

            public int RegisterWidth { get { return 32; } }

            public void WriteRegisters(uint startAddress, params uint[] data)
            {
                if (startAddress >= SpiDataAddress && startAddress < SpiDataAddress + 4)
                    Data.AddRange(data);
            }

            public uint[] ReadRegisters(uint startAddress, uint count)
            {
                // board id 2 (ADS7-V2); every other register, the run flag too, reads 0
                return new uint[] { startAddress == 0xFF ? 2u : 0u };
            }
        }

        [Fact]
        public void TheSameBufferWrittenTwiceGoesOutTheSameWayAndStaysAsItWas()
        {
            var registers = new Registers();
            var master = new HsdacUnifiedSpiMaster(registers);
            byte[] data = { 0x12, 0x34, 0x56 };

            master.Write(new byte[] { 0x05 }, data);
            master.Write(new byte[] { 0x05 }, data);

            Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, data);
            Assert.Equal(new uint[] { 0x56, 0x34, 0x12, 0x56, 0x34, 0x12 }, registers.Data);
        }
    }
}
