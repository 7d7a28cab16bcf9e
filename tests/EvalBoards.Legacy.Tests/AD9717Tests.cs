using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.EvalBoard.AD9717;
using DortaTor.IXNEBEX.HardwareControl;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>
    /// AD9717 family (091) on the SDP-H1: the board on USB is named by its part, and a vector chosen in its
    /// panel reaches the pattern memory with each sample in the board's wiring order.
    /// </summary>
    public class AD9717Tests
    {
        [Fact]
        public void TheBoardOnUsbIsShownAndAChosenVectorDownloadsInTheBoardsBitOrder()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var item = host.ListBoards(@"USB\VID_0456&PID_7024\AD9716").Single(b => b.Interface is AD9717);
                Assert.Equal("AD9716", item.Device.DisplayName);
                var board = host.Show<DortaTor.IXNEBEX.EvalBoard.AD9717.UserControl>(item);
                ((ComboBox)board.Controls.Find("comboBox_TX_QFIRST", true).Single()).SelectedIndex = 1;

                UnitHost.Download(board, "vectorSelectionBoxI", 256);

                new DeviceController(host.UnitPath).FpgaRead(16, out byte[] memory);
                // I first: the 14 bits of each sample (shifted up 2 for the 12-bit AD9716) reversed for the board's
                // wiring, I marked with 0xC000, then Q (none); the second data row stays zero.
                // -128 << 2 = 0x3E00 -> 0x001F; -127 << 2 = 0x3E04 -> 0x081F.
                Assert.Equal(new byte[] { 0x1F, 0xC0, 0, 0, 0, 0, 0, 0, 0x1F, 0xC8, 0, 0, 0, 0, 0, 0 }, memory);
            }
        }
    }
}
