// Plain stand-in for sdpApi1.CsaImports and its codes (SDP API): the calls into the native USB
// driver (csaDriverInterface) by device number. No driver is loaded, so no device number is
// valid and every call returns ERR_DEV_NOT_FOUND.
using System;

namespace sdpApi1
{
    public enum SdpErr
    {
        OK = 0,
        ERR_DEV_NOT_FOUND = 2,
        ERR_XFER_IN_PROGRESS = 3003,
        ERR_XFER_COMPLETE = 3006
    }

    public enum CsaDevInfo
    {
        SERIAL_NUMBER
    }

    public enum CsaDevEvt
    {
        CONNECTED,
        DISCONNECTED
    }

    public static class CsaImports
    {
        public static SdpErr SetXferTimeout(int devNum, int endpoint, int milliseconds)
        {
            return SdpErr.ERR_DEV_NOT_FOUND;
        }

        public static SdpErr GetDevInfo(int devNum, CsaDevInfo info, out string value)
        {
            value = null;
            return SdpErr.ERR_DEV_NOT_FOUND;
        }

        public static SdpErr XferIn(int devNum, int endpoint, IntPtr buffer, int count, ref int transferCount)
        {
            return SdpErr.ERR_DEV_NOT_FOUND;
        }

        public static SdpErr StartXferOut(int devNum, int endpoint, IntPtr buffer, int count)
        {
            return SdpErr.ERR_DEV_NOT_FOUND;
        }

        public static SdpErr WaitXferOut(int devNum, int endpoint, int timeout, ref int transferCount)
        {
            return SdpErr.ERR_DEV_NOT_FOUND;
        }

        public static string GetErrorString(SdpErr error)
        {
            switch (error)
            {
                case SdpErr.OK:
                    return "No error";
                case SdpErr.ERR_DEV_NOT_FOUND:
                    return "Device not found";
                case SdpErr.ERR_XFER_IN_PROGRESS:
                    return "A transfer is already in progress";
                case SdpErr.ERR_XFER_COMPLETE:
                    return "Transfer complete";
                default:
                    return error.ToString();
            }
        }
    }
}
