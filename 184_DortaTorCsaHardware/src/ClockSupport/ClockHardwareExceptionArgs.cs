/*
 * Turns a ClockEvalError from the clock driver into hardware exception details for the Csa
 * exception wrapper. The source is always ProtocolHandler, and the raw error code is stored as its
 * integer value. The switch picks the recovery action. ERR_NO_DEVICES_FOUND gives Retry. The
 * listed connection, path, matching, firmware, transfer, endpoint, reset and vendor-request errors
 * give Reattach. Any other value keeps None.
 */
using System;

using DortaTor.Csa.Hardware.ClockSupport.DriverInterface;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Enumerations;


namespace DortaTor.Csa.Hardware.ClockSupport
{
    /// <summary>
    /// Hardware exception information for the Clock.
    /// </summary>
    [Serializable]
    public class ClockHardwareExceptionArgs : HardwareExceptionArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="error">Error message from the Clock DLL</param>
        public ClockHardwareExceptionArgs(ClockEvalError error)
            : base()
        {
            HardwareExceptionSource source = HardwareExceptionSource.ProtocolHandler;
            HardwareErrorRecoveryAction code = HardwareErrorRecoveryAction.None;

            // For example, ERR_INVALID_PATH becomes Reattach, while a code not named in any case
            // falls through with None.
            switch (error)
            {
                case ClockEvalError.ERR_NO_DEVICES_FOUND:
                    code = HardwareErrorRecoveryAction.Retry;
                    break;

                case ClockEvalError.ERR_CONNECTION_ERROR:
                case ClockEvalError.ERR_GET_STRING_DESC_FAILED:
                case ClockEvalError.ERR_INVALID_PATH:
                case ClockEvalError.ERR_PATH_NOT_MATCHING:
                    code = HardwareErrorRecoveryAction.Reattach;
                    break;

                case ClockEvalError.ERR_NO_MATCHING_DEVICE:
                    code = HardwareErrorRecoveryAction.Reattach;
                    break;

                case ClockEvalError.ERR_NO_DEVICE_CONNECTED_TO_DRIVER:
                case ClockEvalError.ERR_FIRMWARE_FILE_NOT_FOUND:
                case ClockEvalError.ERR_FIRMWARE_FILE_CORRUPTED:
                case ClockEvalError.ERR_FIRMWARE_DL_FAILED:
                case ClockEvalError.ERR_XFER_INCOMPLETE:
                case ClockEvalError.ERR_UNEXPECTED_ENDPOINT_ERROR:
                case ClockEvalError.ERR_RESET_FAILED:
                case ClockEvalError.ERR_INVALID_EP_ADDRESS:
                case ClockEvalError.ERR_BULK_TRANSFER:
                case ClockEvalError.NO_FIRMWARE_PRESENT:
                case ClockEvalError.ERR_VENDOR_REQ:
                    code = HardwareErrorRecoveryAction.Reattach;
                    break;
            }

            // The numeric value of the enum is passed on, so the driver's error number is kept
            // next to the chosen action.
            InitHardwareException(source, code, (int)error);
        }
    }
}
