/*
 * Finds the AD9739A plug-in for a registered ADS7-V2 unit. It checks that a USB path naming the
 * DAC counts only together with the FMC adapter path under this unit's own prefix. The board found
 * this way yields a GenericUserInterface, built with no parent panel.
 */
using System.Linq;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using Xunit;

namespace EvalBoards.Tests
{
    /// <summary>AD9739A (104) as the ADS7-V2 unit's plug-in (155) finds it: on an ADS7 unit only behind its FMC adapter.</summary>
    public class AD9739ATests : System.IDisposable
    {
        private readonly Units units = new Units();

        public void Dispose()
        {
            units.Dispose();
        }

        [Fact]
        public void OnAnAds7UnitTheBoardIsListedOnlyBehindItsAdapter()
        {
            IControllerDevice device = units.Register("ADS72", "ADS7V2 1.5.1440.52 2017-07-01");
            var board = new PluginFinder<IEvalBoardInterface>("DortaTor.IXNEBEX.EvalBoard.", new object[] { device }).Plugins
                .Single(p => p.GetType().Name == "AD9739A");
            Assert.Contains(device.FriendlyName, board.CompatiblePatternGenerators);

            // Friendly name, Unit plus the device index, then a trailing backslash.
            string unit = device.FriendlyName + @"\Unit" + device.DeviceIndex + @"\";
            string dac = @"\\?\usb#vid_0456&pid_7024#AD9739A";
            Assert.Empty(board.GetAttachedEvalBoards(new[] { dac }));
            // DeviceIndex + 1 puts the adapter under another unit, so the DAC stays unlisted.
            Assert.Empty(board.GetAttachedEvalBoards(new[] { dac, @"ADS7-V2\Unit" + (device.DeviceIndex + 1) + @"\P1\AD-DAC-FMC-ADP" }));

            var found = board.GetAttachedEvalBoards(new[] { unit + @"P1\AD-DAC-FMC-ADP", dac });
            Assert.Equal("AD9739A", found.Single().DisplayName);
            Assert.Equal("GenericUserInterface", board.GenerateUI(found.Single(), null).GetType().Name);
        }
    }
}
