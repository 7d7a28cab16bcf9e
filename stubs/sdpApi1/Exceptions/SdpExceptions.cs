// Plain stand-in for the exception types of the SDP API (sdpApi1.Exceptions): errors, warnings,
// I2C errors and driver-interface errors, each with its numeric code.
using System;

namespace sdpApi1.Exceptions
{
    public enum SdpExceptionCode
    {
        ERR_DEV_NOT_CONNECTED = 100001,
        ERR_DEV_NO_FPGA = 100002
    }

    [Serializable]
    public class SdpException : Exception
    {
        public SdpException(string message, int errorCode)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }

    /// <summary>
    /// An SDP call failed.
    /// </summary>
    [Serializable]
    public class SdpApiErrEx : SdpException
    {
        public SdpApiErrEx(string message, int errorCode)
            : base(message, errorCode)
        {
        }
    }

    /// <summary>
    /// An SDP call could not do all it was asked, e.g. a peripheral the board lacks.
    /// </summary>
    [Serializable]
    public class SdpApiWarnEx : SdpException
    {
        public SdpApiWarnEx(string message, int errorCode)
            : base(message, errorCode)
        {
        }
    }

    [Serializable]
    public class SdpI2cErrEx : SdpApiErrEx
    {
        public SdpI2cErrEx(string message, int errorCode)
            : base(message, errorCode)
        {
        }

        public int number
        {
            get { return ErrorCode; }
        }
    }

    [Serializable]
    public class SdpDriverInterfaceException : SdpException
    {
        public SdpDriverInterfaceException(string message, int errorCode)
            : base(message, errorCode)
        {
        }
    }
}
