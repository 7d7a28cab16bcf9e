/*
 * Checks that the ADC read handler clamps a configured SampleCount of zero or below to one,
 * reading the value after each Configure call.
 */
using DortaTor.Csa.Hardware.SdpSupport.Protocol;
using Xunit;

namespace DortaTor.Csa.Hardware.SdpSupport.Tests
{
    public class AdcReadHandlerTests
    {
        [Fact]
        public void ASampleCountBelowOneIsCoercedToOne()
        {
            var adc = new CsaAdcReadHandler();

            adc.Configure("SampleCount", 0);
            var zero = adc.SampleCount;
            adc.Configure("SampleCount", -5);

            Assert.Equal(new[] { 1, 1 }, new[] { zero, adc.SampleCount });
        }
    }
}
