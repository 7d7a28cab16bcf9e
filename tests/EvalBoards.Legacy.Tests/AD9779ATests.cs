using System.Linq;
using DortaTor.IXNEBEX.EvalBoard.AD9779A;
using DortaTor.IXNEBEX.Hardware.SDPH1;
using DortaTor.IXNEBEX.HardwareControl;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>The AD9779A/8A/6A boards, found by their own USB interface beside the pattern generator.</summary>
    public class AD9779ATests
    {
        [Fact]
        public void TheBoardOnUsbIsShownAndAChosenVectorDownloadsOnTheEightBitPort()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var items = host.ListBoards(@"USB\VID_0456&PID_7024\5&1A2B&0&AD9778A", @"USB\VID_0456&PID_7025\AD9779A");
                var item = items.Single(b => b.Interface is AD9779A);
                Assert.Equal("AD9778A", item.Device.DisplayName);
                var board = host.Show<UserInterface>(item);

                UnitHost.Download(board, "vectorSelectionBoxI", 128);

                // one 16-bit word a sample of I alone on the 8-bit port
                var device = (SDPH1Device)host.Device;
                new DeviceController(host.UnitPath).FpgaRead(6, out byte[] memory);
                Assert.Equal(new byte[] { 0xC0, 0xFF, 0xC1, 0xFF, 0xC2, 0xFF }, memory);
                Assert.Equal(0u, device.ReadRegister(0x388));
            }
        }
    }
}
