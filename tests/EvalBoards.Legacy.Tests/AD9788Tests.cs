using System.Linq;
using DortaTor.IXNEBEX.EvalBoard.AD9788;
using DortaTor.IXNEBEX.Hardware.SDPH1;
using DortaTor.IXNEBEX.HardwareControl;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>
    /// AD9788 family (028) on the SDP-H1: the board on USB is named by its part and shows the 3.3V CMOS I/Q panel of
    /// its family (177's); the panel sets the frame sync mode and a chosen vector reaches the pattern memory.
    /// </summary>
    public class AD9788Tests
    {
        [Fact]
        public void TheBoardOnUsbIsShownSetsFrameSyncAndAChosenVectorDownloads()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var item = host.ListBoards(@"USB\VID_0456&PID_7024\AD9787").Single(b => b.Interface is AD9788);
                Assert.Equal("AD9787", item.Device.DisplayName);
                var board = host.Show<DortaTor.IXNEBEX.EvalBoard.AD9779A.UserInterface>(item);
                var device = (SDPH1Device)host.Device;
                Assert.Equal(1u, device.ReadRegister(0x360) & 3);

                UnitHost.Download(board, "vectorSelectionBoxI", 128);

                // one 16-bit word a sample of I alone on the 8-bit port: -64 = 0xFFC0, -63, -62
                new DeviceController(host.UnitPath).FpgaRead(6, out byte[] memory);
                Assert.Equal(new byte[] { 0xC0, 0xFF, 0xC1, 0xFF, 0xC2, 0xFF }, memory);
            }
        }
    }
}
