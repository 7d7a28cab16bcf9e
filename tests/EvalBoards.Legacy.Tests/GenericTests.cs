using System.Linq;
using DortaTor.IXNEBEX.EvalBoard.Generic;
using DortaTor.IXNEBEX.Hardware.SDPH1;
using DortaTor.IXNEBEX.HardwareControl;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>The generic board: listed for any unit, its panel downloads the I and Q vectors chosen in it.</summary>
    public class GenericTests
    {
        [Fact]
        public void TheGenericBoardIsListedForTheUnitAndAChosenVectorDownloads()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var item = host.ListBoards().Single(b => b.Interface is Generic);
                Assert.Equal("Generic", item.Device.DisplayName);
                var board = host.Show<UserInterface>(item);

                // once the FPGA image is in, the panel drives frame sync from the FPGA
                var device = (SDPH1Device)host.Device;
                Assert.Equal(1u, device.ReadRegister(0x360) & 3);

                UnitHost.Download(board, "vectorSelectionBoxI", 128);

                // 16-bit port: I and Q samples in pairs; Q (none) is zero
                new DeviceController(host.UnitPath).FpgaRead(8, out byte[] memory);
                Assert.Equal(new byte[] { 0xC0, 0xFF, 0x00, 0x00, 0xC1, 0xFF, 0x00, 0x00 }, memory);
                Assert.Equal(4u, device.ReadRegister(0x388));
            }
        }
    }
}
