// Plain stand-in for sdpApi1.CsaImports and its codes (SDP API): the calls into the native USB
// driver (csaDriverInterface) by device number. No driver is loaded: only the stand-in's unit
// (StandInUnit, device number 0) answers, its bulk endpoint giving back what was sent to it; any
// other device number gets ERR_DEV_NOT_FOUND.
using System;
using System.Runtime.InteropServices;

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
        private static int lastXferOut;

        /// <summary>
        /// Endpoint and milliseconds are ignored: no timeout is set, only the device number is
        /// checked.
        /// </summary>
        public static SdpErr SetXferTimeout(int devNum, int endpoint, int milliseconds)
        {
            return StandInUnit.ByDeviceNumber(devNum) == null ? SdpErr.ERR_DEV_NOT_FOUND : SdpErr.OK;
        }

        public static SdpErr GetDevInfo(int devNum, CsaDevInfo info, out string value)
        {
            StandInUnit unit = StandInUnit.ByDeviceNumber(devNum);
            // The info kind is ignored, and the value is made up from the device number (device 0
            // gives STANDIN0) rather than read from a board.
            value = unit == null ? null : "STANDIN" + devNum;
            return unit == null ? SdpErr.ERR_DEV_NOT_FOUND : SdpErr.OK;
        }

        public static SdpErr XferIn(int devNum, int endpoint, IntPtr buffer, int count, ref int transferCount)
        {
            StandInUnit unit = StandInUnit.ByDeviceNumber(devNum);
            if (unit == null)
            {
                return SdpErr.ERR_DEV_NOT_FOUND;
            }

            byte[] data = unit.BulkIn(count);
            Marshal.Copy(data, 0, buffer, count);
            transferCount = count;
            return SdpErr.OK;
        }

        public static SdpErr StartXferOut(int devNum, int endpoint, IntPtr buffer, int count)
        {
            StandInUnit unit = StandInUnit.ByDeviceNumber(devNum);
            if (unit == null)
            {
                return SdpErr.ERR_DEV_NOT_FOUND;
            }

            byte[] data = new byte[count];
            Marshal.Copy(buffer, data, 0, count);
            unit.BulkOut(data);
            lastXferOut = count;
            return SdpErr.OK;
        }

        /// <summary>
        /// Nothing is awaited. Timeout and endpoint are ignored, and the count is that of the last
        /// StartXferOut to any device.
        /// </summary>
        public static SdpErr WaitXferOut(int devNum, int endpoint, int timeout, ref int transferCount)
        {
            if (StandInUnit.ByDeviceNumber(devNum) == null)
            {
                return SdpErr.ERR_DEV_NOT_FOUND;
            }

            transferCount = lastXferOut;
            return SdpErr.OK;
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
