// Plain stand-in for NationalInstruments.VisaNS.VisaException and VisaStatusCode (NI-VISA):
// the error a VISA call reports, with the codes that the callers test.
using System;

namespace NationalInstruments.VisaNS
{
    [Serializable]
    public class VisaException : Exception
    {
        public VisaException(VisaStatusCode errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public VisaStatusCode ErrorCode { get; private set; }
    }

    public enum VisaStatusCode
    {
        ErrorResourceNotFound,
        ErrorConnectionLost,
    }
}
