/*
 * Exception args that tag a hardware error as coming from a Linduino, suggest power cycling as
 * recovery and pass -1 as the ADC reading timestamp; the finder uses them when wrapping a failed
 * registration.
 */
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Exceptions;

namespace DortaTor.Csa.Hardware.LinduinoSupport
{
    /// <summary>
    /// Linduino exception args
    /// </summary>
    public class LinduinoHardwareExceptionArgs : HardwareExceptionArgs
    {
        /// <summary>
        /// New instance
        /// </summary>
        public LinduinoHardwareExceptionArgs()
        {
            HardwareExceptionSource source = HardwareExceptionSource.Linduino;
            HardwareErrorRecoveryAction recoveryAction = HardwareErrorRecoveryAction.PowerCycle;
            int adcReadingTimestamp = -1;

            InitHardwareException(source, recoveryAction, adcReadingTimestamp);
        }
    }
}
