using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.EvalBoard.AD9744;
using DortaTor.IXNEBEX.Hardware.SDPH1;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>
    /// The AD974x FMC boards on the SDP-H1: the board on the unit's FMC connector (forced as
    /// AD9744-FMC-EBZ) is listed and shown, and a vector chosen in its panel goes to the pattern memory.
    /// </summary>
    public class AD9744Tests
    {
        [Fact]
        public void TheBoardOnTheFmcConnectorIsShownAndAChosenVectorDownloads()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var item = host.ListBoards().Single(b => b.Interface is AD9744);
                Assert.Equal("AD9744", item.Device.DisplayName);
                var board = host.Board<UserInterface>();

                // the panel's step once the FPGA image is in: 16-bit registers, frame sync mode to the FPGA
                var device = (SDPH1Device)host.Device;
                Assert.Equal(1u, device.ReadRegister(0x360) & 3);

                UnitHost.Download(board, "vectorSelectionBoxI", 128);

                // I and Q samples are packed in pairs, 16 bits each; Q (none) is zero
                new DeviceController(host.UnitPath).FpgaRead(8, out byte[] memory);
                Assert.Equal(new byte[] { 0xC0, 0xFF, 0x00, 0x00, 0xC1, 0xFF, 0x00, 0x00 }, memory);
                Assert.Equal(4u, device.ReadRegister(0x388));
            }
        }
    }
}
