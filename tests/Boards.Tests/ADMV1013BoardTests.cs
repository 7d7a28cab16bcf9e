/*
 * Checks the binding between the control voltage of the ADMV1013 board's DAC and its DataBits
 * code. One code step is 12.890625, and a voltage is rounded to the nearest code. A voltage above
 * the range is refused, and the code is left as it was.
 */
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using Xunit;

namespace Boards.Tests
{
    public class ADMV1013BoardTests
    {
        private readonly BoardHost host = BoardHost.Load("Chip.ADMV1013", "Board.ADMV1013");

        [Fact]
        public void ControlVoltageSetsTheDacCodeAndIsRefusedAboveFullScale()
        {
            // Last takes the board's last chip as the DAC.
            var dac = this.host.Board("ADMV1013").Children.OfType<ChipBase>().Last();
            var voltage = (IDeviceParameter<decimal>)dac.Parameters["virtual-parameter-VCTRL_Voltage"];
            var code = (IDeviceParameter<BigInteger>)dac.Parameters["DataBits"];

            // 1800 / 12.890625 = 139.6, code 140, which reads back as 1804.6875.
            // 1800 is the default: set another value first, so that the binding runs.
            voltage.Data = 1000m;
            voltage.Data = 1800m;
            Assert.Equal(new BigInteger(140), code.Data);
            code.Data = 100;
            // The binding also runs the other way: code 100 gives 100 × 12.890625 = 1289.0625.
            Assert.Equal(1289.0625m, voltage.Data);

            Assert.False(voltage.TrySetData(3300m, out var result));
            Assert.True(result.IsError);
            // 3300 is refused, so the code keeps 100.
            Assert.Equal(new BigInteger(100), code.Data);
        }
    }
}
