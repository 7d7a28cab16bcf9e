using System.Linq;
using DortaTor.IXNEBEX.EvalBoard.AD9707;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>
    /// AD9707 family (027) on the SDP-H1: the board on USB is named by its part, and a vector chosen in its
    /// panel reaches the pattern memory in the board's bit order at the part's width.
    /// </summary>
    public class AD9707Tests
    {
        [Fact]
        public void TheBoardOnUsbIsShownAndAChosenVectorDownloadsReversedAtThePartsWidth()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var item = host.ListBoards(@"USB\VID_0456&PID_7024\AD9705").Single(b => b.Interface is AD9707);
                Assert.Equal("AD9705", item.Device.DisplayName);
                var board = host.Show<DortaTor.IXNEBEX.EvalBoard.AD9707.UserControl>(item);
                // the panel leaves the LVDS port width as the unit has it (other tests may have widened it)
                ((ILvds)host.Device.ConverterInterface).LVDSPortWidth = LVDSPortWidth.Bit8;

                UnitHost.Download(board, "vectorSelectionBoxI", 256);

                // 14 bits reversed, then down to the 10-bit AD9705: -128 = 0x3F80 -> 0x007F >> 4 = 0x0007,
                // -127 = 0x3F81 -> 0x207F >> 4 = 0x0207; one port, so only the first data row is sent.
                new DeviceController(host.UnitPath).FpgaRead(4, out byte[] memory);
                Assert.Equal(new byte[] { 0x07, 0x00, 0x07, 0x02 }, memory);
            }
        }
    }
}
