using System.Linq;
using DortaTor.IXNEBEX.EvalBoard.AD9142;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>
    /// AD9142 family (069) on the SDP-H1: the board on USB is named by its part and shows the 72-pin panel, whose
    /// download interleaves I and Q in the board's bit order beside the frame sync and TX ENABLE row.
    /// </summary>
    public class AD9142Tests
    {
        private static EvalBoardDeviceUserControl ShowBoard(UnitHost host, string path)
        {
            var item = host.ListBoards(path).Single(b => b.Interface is AD9142);
            var board = host.Show<EvalBoardDeviceUserControl>(item);
            Assert.Equal("UserInterface_72pin", board.GetType().Name);
            // the panel leaves the LVDS port width as the unit has it (other tests may have narrowed it): 16 bits, both rows
            ((ILvds)host.Device.ConverterInterface).LVDSPortWidth = LVDSPortWidth.Bit16;
            return board;
        }

        [Fact]
        public void TheBoardOnUsbIsShownAndAChosenVectorDownloadsReversedBesideFrameSyncAndTxEnable()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                Assert.Equal("AD9142A", host.ListBoards(@"USB\VID_0456&PID_7024\AD9142A-EBZ").Single(b => b.Interface is AD9142).Device.DisplayName);
                var board = ShowBoard(host, @"USB\VID_0456&PID_7024\AD9142-EBZ");

                UnitHost.Download(board, "vectorSelectionBoxI", 128);

                // per word: the data row (I, Q, I, Q ... each 16 bits reversed for the AD9142-EBZ wiring), then the
                // control row: frame sync once a loop (bit 0, the first 8 words) and TX ENABLE always on (bit 1).
                // -64 = 0xFFC0 -> 0x03FF; Q none = 0; -63 = 0xFFC1 -> 0x83FF; -62 -> 0x43FF; -61 -> 0xC3FF; -60 -> 0x23FF.
                new DeviceController(host.UnitPath).FpgaRead(40, out byte[] memory);
                Assert.Equal(new byte[]
                {
                    0xFF, 0x03, 3, 0, 0, 0, 3, 0, 0xFF, 0x83, 3, 0, 0, 0, 3, 0, 0xFF, 0x43, 3, 0,
                    0, 0, 3, 0, 0xFF, 0xC3, 3, 0, 0, 0, 3, 0, 0xFF, 0x23, 2, 0, 0, 0, 2, 0,
                }, memory);
            }
        }
    }
}
