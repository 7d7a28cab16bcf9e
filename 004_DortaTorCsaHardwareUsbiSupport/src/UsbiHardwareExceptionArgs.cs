/*
 * Hardware exception details for USBi failures: each instance names the controller as the source,
 * suggests verifying connections as recovery, and passes -1 as the numeric value.
 */
using System;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Exceptions;

namespace DortaTor.Csa.Hardware.UsbiSupport
{
    [Serializable]
    public class UsbiHardwareExceptionArgs : HardwareExceptionArgs
    {
        public UsbiHardwareExceptionArgs(Exception ex)
        {
            HardwareExceptionSource source = HardwareExceptionSource.Controller;
            HardwareErrorRecoveryAction recovery = HardwareErrorRecoveryAction.VerifyConnections;

            InitHardwareException(source, recovery, -1);
        }
    }
}
