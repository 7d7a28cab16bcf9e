/*
 * Registers an ADS7-V2 unit, finds the AD9144 plug-in for it and checks which device paths it
 * accepts and which control it builds, then checks the JESD204 mode table looked up by the board's
 * display name.
 */
using System;
using System.Linq;
using DortaTor.IXNEBEX.EvalBoard.AD9144;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using Xunit;

namespace EvalBoards.Tests
{
    /// <summary>AD9144 (168) as the ADS7-V2 unit's plug-in (155) finds it, and the JESD204 mode table of the board it names.</summary>
    public class AD9144Tests : IDisposable
    {
        private readonly Units units = new Units();

        public void Dispose()
        {
            units.Dispose();
        }

        [Fact]
        public void TheBoardUnderTheUnitIsFoundAndItsModeTableGivesTheModeOfTheLinkParameters()
        {
            IControllerDevice device = units.Register("ADS72", "ADS7V2 1.5.1440.52 2017-07-01");
            var board = new PluginFinder<IEvalBoardInterface>("DortaTor.IXNEBEX.EvalBoard.", new object[] { device }).Plugins.OfType<AD9144>().Single();
            string unit = device.FriendlyName + @"\Unit" + device.DeviceIndex + @"\";
            // Only paths under this unit's own index match; the same board name one index up
            // yields no board.
            Assert.Empty(board.GetAttachedEvalBoards(new[] { @"ADS7-V2\Unit" + (device.DeviceIndex + 1) + @"\AD9144-FMC-EBZ" }));
            EvalBoardRef found = board.GetAttachedEvalBoards(new[] { unit + "AD9144-FMC-EBZ" }).Single();
            Assert.Equal("AD9144", found.DisplayName);
            // A null panel does not stop the direct control from being built.
            Assert.Equal("UserInterfaceDirect", board.GenerateUI(found, null).GetType().Name);

            var modes = EvalBoardDeviceModesFactory.GetInstance().CreateEvalBoardDeviceModes(board.UnconnectedEvalBoard.DisplayName);
            Assert.Equal(4, modes.DetermineModeFromJESDParams(2, 4, 1, 1).Mode);
            // A parameter set with no matching mode gives null rather than throwing.
            Assert.Null(modes.DetermineModeFromJESDParams(4, 3, 1, 1));
            // Sorted so the check does not depend on the order in which the table returns its
            // modes.
            Assert.Equal(new[] { 4, 5, 6, 7, 9, 10 }, modes.GetModesAvailForLink(true).Select(m => m.Mode).OrderBy(m => m));
            Assert.Throws<ArgumentException>(() => EvalBoardDeviceModesFactory.GetInstance().CreateEvalBoardDeviceModes("AD9999"));
        }
    }
}
