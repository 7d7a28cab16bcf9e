using System.Linq;
using DortaTor.IXNEBEX.EvalBoard.AD9789;
using DortaTor.IXNEBEX.HardwareControl;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>
    /// AD9789 (174) on the SDP-H1: the board on USB is shown in its panel, whose download spreads each bus word's bits
    /// over the two LVDS data rows through the board's bit mangler.
    /// </summary>
    public class AD9789Tests
    {
        [Fact]
        public void TheBoardOnUsbIsShownAndAChosenVectorDownloadsThroughTheBitMangler()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var item = host.ListBoards(@"USB\VID_0456&PID_7024\AD9789").Single(b => b.Interface is RevG);
                Assert.Equal("AD9789", item.Device.DisplayName);
                var board = host.Show<RevGUserInterface>(item);

                UnitHost.Download(board, "vectorSelectionBoxI", 128);

                // 16-bit bus: each word's even bits to row 0, odd bits to row 1, then a zero word pair.
                // -64 = 0xFFC0: bits 6,8,10,12,14 -> 0x100|0x20|0x10|0x08|0x04 = 0x13C; bits 7,9,11,13,15 -> 0x100|0x10|0x08|0x04|0x02 = 0x11E.
                // -63 = 0xFFC1: bit 0 -> 0x800 more in row 0 = 0x93C.
                new DeviceController(host.UnitPath).FpgaRead(16, out byte[] memory);
                Assert.Equal(new byte[] { 0x3C, 0x01, 0x1E, 0x01, 0, 0, 0, 0, 0x3C, 0x09, 0x1E, 0x01, 0, 0, 0, 0 }, memory);
            }
        }
    }
}
