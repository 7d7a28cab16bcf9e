/*
 * Checks how SdpHardwareExceptionArgs classifies exceptions from the sdpApi1 library. Each wrapped
 * exception yields a recommended recovery action, and the tested cases also expose the error code
 * or the layer it came from.
 */
using DortaTor.Csa.Hardware.Enumerations;
using sdpApi1.Exceptions;
using Xunit;

namespace DortaTor.Csa.Hardware.SdpSupport.Tests
{
    public class SdpHardwareExceptionArgsTests
    {
        [Fact]
        public void SdpErrorsMapToTheirRecoveryActionAndSource()
        {
            // The I2C case shows ErrorCode returns the code given to the exception unchanged.
            var i2c = new SdpHardwareExceptionArgs(new SdpI2cErrEx("nak", 120001));
            var api = new SdpHardwareExceptionArgs(new SdpApiErrEx("gone", 100001));
            var warn = new SdpHardwareExceptionArgs(new SdpApiWarnEx("no fpga", 100002));
            var driver = new SdpHardwareExceptionArgs(new SdpDriverInterfaceException("driver", 7));

            Assert.Equal(HardwareErrorRecoveryAction.Reset, i2c.RecommendedAction);
            Assert.Equal(120001, i2c.ErrorCode);
            Assert.Equal(HardwareErrorRecoveryAction.Critical, api.RecommendedAction);
            Assert.Equal(HardwareExceptionSource.Core, api.Layer);
            Assert.Equal(HardwareErrorRecoveryAction.Warning, warn.RecommendedAction);
            Assert.Equal(HardwareErrorRecoveryAction.Critical, driver.RecommendedAction);
            Assert.Equal(HardwareExceptionSource.Driver, driver.Layer);
        }
    }
}
