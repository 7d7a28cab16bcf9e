using System.Numerics;
using Chips.Tests;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using Xunit;

namespace ChipPlugins.Tests
{
    public class ADF4355Tests
    {
        [Fact]
        public void WriteOnlyChipWritesItsFieldsAboveTheFourAddressBits()
        {
            var host = ChipHost.Load("Chip.ADF4355", "ADF4355");

            host.Parameter<BigInteger>("int_value").Data = 0x78;
            host.Parameter<bool>("prescaler").Data = true;
            host.Run("ApplySettings");

            // A write-only chip is not read back: the device level holds what was written.
            Assert.Equal(new BigInteger((0x78 << 4) | (1 << 20)), host.Register("reg_r0").GetData(DeviceDataLevel.Device));
        }
    }
}
