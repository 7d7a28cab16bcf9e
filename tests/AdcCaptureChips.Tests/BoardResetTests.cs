using System.Linq;
using System.Numerics;
using Boards.Tests;
using Chips.Tests;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class BoardResetTests
    {
        // The AD9695 board's Reset on its carrier, which holds the FPGA chip that FpgaProgrammer has it load (the
        // programming itself shows the WPF wait cursor, which Mono cannot load): the FPGA chip's Reset, then the
        // chip's, put their registers back to the reset values of their maps and write every register (the FPGA's in
        // 16-bit words, the chip's 48-bit NCO word a byte a register), and Reset ends.
        [Fact]
        public void ResetWritesTheResetValuesOfTheChipAndItsFpga()
        {
            var (board, _) = AdcHost.Load("Chip.GenericFpga", "Chip.AD9695", "Board.AD9695").BoardOnCarrier("AD9695-1300", "ADS7-V2", "Chip.AD9695.AD9695Fpga");
            var phaseIncrement = (IDeviceParameter<BigInteger>)board.Children.OfType<ChipBase>().Single().Parameters["ddc_0_phase_inc"];
            phaseIncrement.Data = 0x123456789A;
            GpioSpiDevice.Written.Clear();

            BoardHost.Run(board, "@Reset");

            Assert.Equal(0, phaseIncrement.Data);
            Assert.True(Sent(0x00, 0x10, 0x03) && Sent(0x00, 0x15, 0x03), "chip's NCO word at 0x310-0x315 not reset");
            Assert.True(Sent(0x00, 0x00, 0x4E, 0x00), "FPGA capture size's upper half at 0x4E not reset");
        }

        // Whether a word (data, then the address, low byte first) went out on the carrier's SPI bus.
        private static bool Sent(params byte[] word) => GpioSpiDevice.Written.Any(w => w.Length % word.Length == 0 &&
            Enumerable.Range(0, w.Length / word.Length).Any(i => w.Skip(i * word.Length).Take(word.Length).SequenceEqual(word)));
    }
}
