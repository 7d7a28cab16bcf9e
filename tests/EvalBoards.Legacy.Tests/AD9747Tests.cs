using System.Linq;
using DortaTor.IXNEBEX.EvalBoard.AD9747;
using DortaTor.IXNEBEX.Hardware.SDPH1;
using DortaTor.IXNEBEX.HardwareControl;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>The AD9747/6/5/3/1 boards: a narrower part's samples are left-aligned in the 16-bit word.</summary>
    public class AD9747Tests
    {
        [Fact]
        public void TheBoardOnUsbIsShownAndAChosenVectorDownloadsLeftAligned()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var item = host.ListBoards(@"USB\VID_0456&PID_7024\AD9745").Single(b => b.Interface is AD9747);
                Assert.Equal("AD9745 RevB", item.Device.DisplayName);
                var board = host.Show<TwoChannelUI>(item);

                UnitHost.Download(board, "comboBox_dataVectorI", 128);

                // AD9745 (12 bits): -64 << 4; I and Q (none) interleaved on both ports
                var device = (SDPH1Device)host.Device;
                new DeviceController(host.UnitPath).FpgaRead(8, out byte[] memory);
                Assert.Equal(new byte[] { 0x00, 0xFC, 0x00, 0x00, 0x10, 0xFC, 0x00, 0x00 }, memory);
                Assert.Equal(4u, device.ReadRegister(0x388));
            }
        }
    }
}
