using System;
using System.Linq;
using DortaTor.IXNEBEX.EvalBoard.AD9129;
using DortaTor.IXNEBEX.EvalBoard.AD9739;
using DortaTor.IXNEBEX.HardwareControl;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>
    /// AD9129 (140) on the SDP-H1: the board on USB is named by its variant, shown in the generic LVDS
    /// panel, and a vector chosen there reaches the pattern memory shifted to the DAC's upper bits.
    /// </summary>
    public class AD9129Tests
    {
        [Fact]
        public void TheBoardOnUsbIsNamedByItsVariantAndAChosenVectorDownloadsScaled()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var items = host.ListBoards(@"USB\VID_0456&PID_7024\AD9129-2-7", @"USB\VID_0456&PID_7024\AD9119")
                    .Where(b => b.Interface is AD9129).ToArray();
                // one board a plug-in: the first path that names a variant
                Assert.Equal("AD9129 2.7", items.Single().Device.DisplayName);
                var board = host.Show<GenericUserInterface>(items.Single());

                UnitHost.Download(board, "vectorSelectionBox1", 256);

                new DeviceController(host.UnitPath).FpgaRead(4, out byte[] memory);
                Assert.Equal(BitConverter.GetBytes((short)(-128 * 8)).Concat(BitConverter.GetBytes((short)(-127 * 8))), memory);
            }
        }
    }
}
