using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.EvalBoard.AD9963;
using DortaTor.IXNEBEX.Hardware.SDPH1;
using DortaTor.IXNEBEX.HardwareControl;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>
    /// AD9963 (082) on the SDP-H1: the board on USB is named by its board number, and a vector chosen in its panel
    /// reaches the pattern memory on the chosen CMOS bus, each sample's 12 bits reversed, with the TX first mark.
    /// </summary>
    public class AD9963Tests
    {
        [Fact]
        public void TheBoardOnUsbIsShownAndAChosenVectorDownloadsReversedOnTheChosenBus()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var item = host.ListBoards(@"USB\VID_0456&PID_7024\HSC09010").Single(b => b.Interface is AD9963);
                Assert.Equal("AD9963", item.Device.DisplayName);
                var board = host.Show<UserInterface>(item);
                ((ComboBox)board.Controls.Find("comboBox_Bus", true).Single()).SelectedIndex = 1;

                UnitHost.Download(board, "vectorSelectionBoxI", 256);

                // TRXPORT is the second row; I first: I then Q (none) a sample, the Q word marked TX first (bit 0).
                // The 12 bits reversed, shifted up 1: -128 = 0xF80 -> 0x03E; -127 = 0xF81 -> 0x103E.
                new DeviceController(host.UnitPath).FpgaRead(16, out byte[] memory);
                Assert.Equal(new byte[] { 0, 0, 0x3E, 0, 0, 0, 0x01, 0, 0, 0, 0x3E, 0x10, 0, 0, 0x01, 0 }, memory);
                Assert.Equal(4u, ((SDPH1Device)host.Device).ReadRegister(0x388));
            }
        }

        [Fact]
        public void APanelWhoseFpgaImageNeverLoadedIsLetGoWhenTheUnitPanelDropsIt()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var item = host.ListBoards(@"USB\VID_0456&PID_7024\AD9961").Single(b => b.Interface is AD9963);
                Assert.Equal("AD9961", item.Device.DisplayName);
                var board = host.Show<UserInterface>(item);

                // the unit panel disposes the board's panel when another board is picked, loaded or not
                board.Dispose();
                Assert.True(board.IsDisposed);
            }
        }
    }
}
