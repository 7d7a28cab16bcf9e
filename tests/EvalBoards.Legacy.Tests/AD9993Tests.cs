using System.Linq;
using DortaTor.IXNEBEX.EvalBoard.AD9993;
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
    }
}
