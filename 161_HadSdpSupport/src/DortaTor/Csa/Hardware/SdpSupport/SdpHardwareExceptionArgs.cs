namespace DortaTor.Csa.Hardware.SdpSupport
{
    using DortaTor.Csa.Hardware.Enumerations;
    using DortaTor.Csa.Hardware.Exceptions;
    using sdpApi1.Exceptions;
    using System;

    /// <summary>
    /// This class extends the HardwareException object to provide an additional layer of processing around 
    /// the most common SdpExceptions that can be thrown from SDP based hardware.
    /// <para>
    /// This class also expands the HardwareException 
    /// by categorizing the suggested recovery action for the 
    /// current exception.
    /// </para>
    /// </summary>
    [Serializable]
    public class SdpHardwareExceptionArgs : HardwareExceptionArgs
    {
        /// <summary>
        /// This C'tor accepts an incoming SdpException object.
        /// </summary>
        /// <param name="ex"><see cref="SdpException"/></param>
        public SdpHardwareExceptionArgs(SdpException ex)
        {
            // Start without a specific recovery action; the known
            // SDP exception types are mapped below.
            var recoveryAction = HardwareErrorRecoveryAction.None;
            // Core is the default source; only driver interface errors change it.
            var exceptionSource = HardwareExceptionSource.Core;

            // Check here for specific SDP defined errors & map to the 
            // appropriate recovery action.
            if (ex is SdpI2cErrEx)
            {
                // An I2C error is treated as recoverable by resetting the hardware rather than as
                // critical.
                recoveryAction = HardwareErrorRecoveryAction.Reset;
            }
            else if (ex is SdpApiErrEx)
            {
                // API errors and driver interface errors both map to Critical. Only the driver
                // case also changes the source to Driver.
                recoveryAction = HardwareErrorRecoveryAction.Critical;
            }
            else if (ex is SdpApiWarnEx)
            {
                recoveryAction = HardwareErrorRecoveryAction.Warning;
            }
            else if (ex is SdpDriverInterfaceException)
            {
                recoveryAction = HardwareErrorRecoveryAction.Critical;
                exceptionSource = HardwareExceptionSource.Driver;
            }

            // Pass the mapped error code & the HardwareExceptionSource that's handling
            // the exception to the base class so it can let the core logic know what the
            // appropriate recovery strategy is & let the UI hook know whether it's a 
            // driver level exception or an actual SDP Runtime library issue!
            InitHardwareException(exceptionSource, recoveryAction, ex.ErrorCode);
        }
    }
}
