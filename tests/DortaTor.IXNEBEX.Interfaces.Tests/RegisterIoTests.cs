/*
 * Uses an in-memory Registers class as the FPGA register space to check that FpgaRegisterIoOffset
 * adds its base to each address and that a bit-field write changes only its own bits.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.IXNEBEX.Interfaces.IoExtensions;
using Xunit;

namespace DortaTor.IXNEBEX.Interfaces.Tests
{
    public class RegisterIoTests
    {
        /// <summary>The FPGA's register space, kept in memory.</summary>
        private class Registers : IFpgaRegisterIo
        {
            /// <summary>
            /// Addresses never written read as 0 in ReadRegisters.
            /// </summary>
            public readonly Dictionary<uint, uint> Values = new Dictionary<uint, uint>();
            public int AddressWidth => 16;
            public int RegisterWidth => 32;

            public uint[] ReadRegisters(uint startAddress, uint count)
            {
                return Enumerable.Range(0, (int)count).Select(i => Values.TryGetValue(startAddress + (uint)i, out var v) ? v : 0u).ToArray();
            }

            public void WriteRegisters(uint startAddress, params uint[] data)
            {
                for (uint i = 0; i < data.Length; i++)
                    Values[startAddress + i] = data[i];
            }
        }

        [Fact]
        public void CoreRegistersAreReachedAtTheirBaseAndFieldsChangeAlone()
        {
            var fpga = new Registers();
            fpga.Values[0x1002] = 0xABCD;
            IFpgaRegisterIo core = new FpgaRegisterIoOffset(fpga, 0x1000);

            // Offset 2 plus base 0x1000 reaches 0x1002. The value 0x1F is wider than the four-bit
            // field, so only 0xF lands in bits 4 to 7, turning 0xABCD into 0xABFD.
            core.ChangeBitField(2, 0x1F, 4, 4);

            Assert.Equal(0xABFDu, fpga.Values[0x1002]);
            Assert.Equal(0xFu, core.ReadBitField(2, 4, 4));
            // A whole-register read through the offset view sees the same word.
            Assert.Equal(0xABFDu, core.ReadRegister(2));
        }
    }
}
