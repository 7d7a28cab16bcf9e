using System.Linq;
using DortaTor.IXNEBEX.EvalBoard.AD9783;
using DortaTor.IXNEBEX.Hardware.SDPH1;
using DortaTor.IXNEBEX.HardwareControl;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>
    /// AD9783 family (103) on the SDP-H1: the board on USB is named by its part and shows its panel, which downloads
    /// I and Q in turn on the 16-bit LVDS port.
    /// </summary>
    public class AD9783Tests
    {
        [Fact]
        public void TheBoardOnUsbIsShownAndAChosenVectorDownloadsIAndQInTurn()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var item = host.ListBoards(@"USB\VID_0456&PID_7024\AD9781").Single(b => b.Interface is AD9783);
                Assert.Equal("AD9781", item.Device.DisplayName);
                var board = host.Show<UserInterface>(item);

                UnitHost.Download(board, "vectorSelectionBoxI", 128);

                // I word, then Q word (none: 0): -64 = 0xFFC0, -63 = 0xFFC1; the port at 16 bits
                new DeviceController(host.UnitPath).FpgaRead(8, out byte[] memory);
                Assert.Equal(new byte[] { 0xC0, 0xFF, 0, 0, 0xC1, 0xFF, 0, 0 }, memory);
                Assert.Equal(4u, ((SDPH1Device)host.Device).ReadRegister(0x388));
            }
        }
    }
}
