/*
 * Tests the FPGA register and memory I/O classes against FakeFpga by asserting the exact word
 * arrays that reach the control port. DynamicFpgaRegisterIo takes a register width and a
 * controller. In these tests the board id of that controller decides whether it sends Blackfin
 * words or FX3 commands. The HadFx3 and Hsdac classes are handed the port directly and send FX3
 * commands. A final test covers controllers that cannot serve register I/O.
 */
using System;
using System.Linq;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.SdpSupport.UnifiedSpiMaster;
using Xunit;

namespace DortaTor.Csa.Hardware.SdpSupport.Tests
{
    public class FpgaRegisterIoTests
    {
        [Fact]
        public void BlackfinRegistersTravelAsAddressAndDataWordsOverTheControlPort()
        {
            var fpga = new FakeFpga();
            // Register width 16 with board id ADS7V2 takes the Blackfin path, which also sets the
            // port clock and word size checked below.
            var io = new DynamicFpgaRegisterIo(16, new FakeController("ADS7V2", fpga));

            // Consecutive values go to consecutive addresses, so 0x0001 lands at 0x0130 and 0x1234
            // at 0x0131, packed as 0x01300001 and 0x01311234.
            io.WriteRegisters(0x0130, 0x0001, 0x1234);
            // Reading two registers sends two words with bit 31 set, and the fake answers them
            // from the values just written.
            var read = io.ReadRegisters(0x0130, 2);

            Assert.Equal(25 * 1000 * 1000, fpga.fpgaControlSClk);
            Assert.Equal(32, fpga.ControlWordSize);
            Assert.Equal(new uint[] { 0x01300001, 0x01311234 }, fpga.Calls[0]);
            Assert.Equal(new uint[] { 0x81300000, 0x81310000 }, fpga.Calls[1]);
            Assert.Equal(new uint[] { 0x0001, 0x1234 }, read);
        }

        [Fact]
        public void Fx3RegistersTravelAsCommandAddressAndDataInTheMapOfTheProtocol()
        {
            var fpga = new FakeFpga();
            var unified = new DynamicFpgaRegisterIo(16, new FakeController("ADS9V1", fpga));
            unified.WriteRegisters(0x203, 0xABCD);

            var direct = new HadFx3FpgaRegisterIo(fpga, false);
            // The value 0x12345 reaches the port as 0x2345, so only its low 16 bits are sent; the
            // address word is 0x10 with 0x08000000 set.
            direct.WriteRegisters(0x10, 0x12345);
            var read = direct.ReadRegisters(0x10);

            Assert.Equal(new uint[] { 0x20000000, 0x11280203, 0xABCD }, fpga.Calls[0]);
            Assert.Equal(new uint[] { 0x20000000, 0x08000010, 0x2345 }, fpga.Calls[1]);
            Assert.Equal(new uint[] { 0x30000000, 0x08000010 }, fpga.Calls[2]);
            Assert.Equal(new uint[] { 0x2345 }, read);
        }

        [Fact]
        public void DdrAddressIsSetInOneSequenceOfEightBitRegisterWrites()
        {
            var fpga = new FakeFpga();
            var registerIo = new HsdacFx3FpgaRegisterIo(fpga);
            // The memory I/O sends its setup through the register I/O built on the same fake, so
            // its words show up in that fake's Calls.
            var memory = new HsdacBlackfinFpgaMemoryIo(fpga, registerIo, HsdacBlackfinFpgaMemoryIo.MemorySegment.DDR1);

            memory.Configure(0x12345678, true);

            // CSR_1 (0x101) gets the four auto-increment bits, then PBUF_0_3 (0x180) the address MSB first.
            Assert.Single(fpga.Calls);
            Assert.Equal(
                new uint[]
                {
                    0x20000000, 0x08000101, 0x0F,
                    0x20000000, 0x08000180, 0x12,
                    0x20000000, 0x08000181, 0x34,
                    0x20000000, 0x08000182, 0x56,
                    0x20000000, 0x08000183, 0x78,
                },
                fpga.Calls[0]);
        }

        [Fact]
        public void ControllersThatCannotServeTheRegistersAreRefused()
        {
            // An unsupported register width is refused at construction. The other three failures
            // below surface only at the first read or write.
            Assert.Throws<ArgumentException>(() => new DynamicFpgaRegisterIo(12, new FakeController("ADS8V1", new FakeFpga())));

            var unknown = new DynamicFpgaRegisterIo(16, new FakeController("SDP-B", new FakeFpga()));
            Assert.Throws<Exception<ProtocolExceptionArgs>>(() => unknown.ReadRegisters(0x10));

            var noFpga = new DynamicFpgaRegisterIo(8, new FakeController("ADS9V2", null));
            Assert.Throws<Exception<ProtocolExceptionArgs>>(() => noFpga.WriteRegisters(0x10, 1));

            // A finder that yields no controller leads to InvalidOperationException rather than a
            // protocol exception.
            var gone = new DynamicFpgaRegisterIo(8, new NoControllerFinder());
            Assert.Throws<InvalidOperationException>(() => gone.ReadRegisters(0x10));
        }

        [Fact]
        public void BramTakesOnlyAutoIncrementedAddresses()
        {
            var fpga = new FakeFpga();
            var memory = new HsdacBlackfinFpgaMemoryIo(fpga, new HsdacFx3FpgaRegisterIo(fpga), HsdacBlackfinFpgaMemoryIo.MemorySegment.BRAM);

            Assert.Throws<ArgumentException>(() => memory.Configure(0x10, false));
            memory.Configure(0x0A0B0C0D, true);

            // The fake keys FX3 registers by the whole address word, so each expected key carries
            // 0x08000000. The four address bytes land at 0x708 to 0x70B, most significant first.
            Assert.Equal(new uint[] { 0x0A, 0x0B, 0x0C, 0x0D }, Enumerable.Range(0x708, 4).Select(a => fpga.Registers[0x08000000u | (uint)a]));
        }

        /// <summary>
        /// A finder whose Service is always null and whose events, refresh and dispose do nothing.
        /// </summary>
        private sealed class NoControllerFinder : IServiceFinder<IController>
        {
            public event EventHandler ServiceChanged { add { } remove { } }

            public IController Service => null;

            object IServiceFinder.Service => null;

            public bool AutoRefresh { get; set; }

            public void Refresh()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
