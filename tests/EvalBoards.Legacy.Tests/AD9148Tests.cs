using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.EvalBoard.AD9148;
using DortaTor.IXNEBEX.Hardware.SDPH1;
using DortaTor.IXNEBEX.HardwareControl;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>The AD9148 quad DAC board: four vectors laid out by the chosen interface mode.</summary>
    public class AD9148Tests
    {
        [Fact]
        public void TheBoardOnUsbIsShownAndAChosenVectorDownloadsInTwoPortMode()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var item = host.ListBoards(@"USB\VID_0456&PID_7024\AD9148").Single(b => b.Interface is AD9148);
                var board = host.Show<UserInterface>(item);
                var mode = (ComboBox)board.Controls.Find("comboBox_interfaceMode", true).Single();
                mode.SelectedItem = "Two Port Mode";

                UnitHost.Download(board, "vectorSelectionBox1", 128);

                // port A carries vectors 1 and 2 sample by sample (I0, Q0, I1, ...), port B vectors 3 and 4
                var device = (SDPH1Device)host.Device;
                new DeviceController(host.UnitPath).FpgaRead(12, out byte[] memory);
                Assert.Equal(new byte[] { 0xC0, 0xFF, 0, 0, 0, 0, 0, 0, 0xC1, 0xFF, 0, 0 }, memory);
                Assert.Equal(4u, device.ReadRegister(0x388));
            }
        }

        [Theory]
        [InlineData("Two Port Mode")]
        [InlineData("One Port Mode")]
        public void EverySampleOfAVectorLongerThanTheOthersDownloads(string interfaceMode)
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var item = host.ListBoards(@"USB\VID_0456&PID_7024\AD9148").Single(b => b.Interface is AD9148);
                var board = host.Show<UserInterface>(item);
                var mode = (ComboBox)board.Controls.Find("comboBox_interfaceMode", true).Single();
                mode.SelectedItem = interfaceMode;

                UnitHost.Download(board, "vectorSelectionBox1", 128);

                // 8 bytes a sample index in either mode: the last sample of vector 1 (63) opens the 128th
                new DeviceController(host.UnitPath).FpgaRead(8 * 128, out byte[] memory);
                Assert.Equal(new byte[] { 0x3F, 0x00 }, memory.Skip(8 * 127).Take(2));
            }
        }
    }
}
