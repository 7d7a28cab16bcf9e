using System.Linq;
using DortaTor.IXNEBEX.EvalBoard.AD9993;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>The AD9993 board, found by its own USB interface beside the pattern generator.</summary>
    public class AD9993Tests
    {
        [Fact]
        public void TheBoardOnUsbIsListedAndShowsItsPanel()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var item = host.ListBoards(@"USB\VID_0456&PID_7024\AD9993", @"USB\VID_0456&PID_7025\AD9993").Single(b => b.Interface is AD9993);
                Assert.Equal(@"USB\VID_0456&PID_7024\AD9993", item.Device.ResourceName);
                host.Show<UserInterface72pin>(item);
            }
        }

        [Fact]
        public void AVectorOfNoWholeNumberOf128SamplesDownloadsAllItsSamples()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var item = host.ListBoards(@"USB\VID_0456&PID_7024\AD9993").Single(b => b.Interface is AD9993);
                var board = host.Show<UserInterface72pin>(item);
                // the panel leaves the LVDS port width as the unit has it (other tests may have widened it): 8 bits, row 0
                ((ILvds)host.Device.ConverterInterface).LVDSPortWidth = LVDSPortWidth.Bit8;

                UnitHost.Download(board, "vectorSelectionBoxI", 200);

                // two words (four bytes) a sample: the last one (I = 99) ends in its low 7 bits in the board's bit order, 0x6300
                new DeviceController(host.UnitPath).FpgaRead(4 * 200, out byte[] memory);
                Assert.Equal(new byte[] { 0x00, 0x63 }, memory.Skip(4 * 199 + 2));
            }
        }
    }
}
