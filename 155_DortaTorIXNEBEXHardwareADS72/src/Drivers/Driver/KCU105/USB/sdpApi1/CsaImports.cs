/*
 * Declares P/Invoke bindings to csaDriverInterface.dll for finding, locking and transferring data
 * with USB devices, plus logging and cleanup. Two managed wrappers turn fixed-size native byte
 * buffers into strings. Every import uses the Cdecl convention with an explicit decorated entry
 * point, so each managed signature has to match its native one exactly for marshaling to be
 * correct. Most calls return an SdpErr status rather than throwing, which leaves checking to the
 * caller. The device number that ListAllDevices or DevLock yields is the value later passed as
 * devNum to the lock and transfer functions.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.KCU105.USB.sdpApi1
{
    internal sealed class CsaImports
    {
        // default endpoint is used to setup target device
        internal const int DEFAULTENDPOINT = 1; // default endpoint
        /// <summary>
        /// Holds the 16 bytes from Guid.ToByteArray, whose first three fields are little-endian;
        /// this byte array is the form AddDeviceGuid takes.
        /// </summary>
        internal static byte[] DEFAULTGUID = new Guid("7EE362C2-A453-4976-A14A-0C6A801AD21C").ToByteArray();

        // add guid to be used when looking for devices
        [DllImport("csaDriverInterface.dll", EntryPoint = "?AddDeviceGuid@CSANative@@YAHQAE@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr AddDeviceGuid(byte[] guidBytes);

        // using event callback method gives better error handling for devices that are disconnected
        [DllImport("csaDriverInterface.dll", EntryPoint = "?BindDeviceEvent@CSANative@@YAHP6GXHW4CsaDevEvt@@@Z@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr BindDeviceEvent(DeviceEvent callback);

        /// <summary>
        /// The caller supplies the array and its length, and the number of devices found comes back
        /// in numDevs.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?ListAllDevices@CSANative@@YAHQAHHAAH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr ListAllDevices(int[] devList, int listSize, out int numDevs);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?ListEndpoints@CSANative@@YAHHQAHHAAH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr ListEndpoints(int devNum, int[] endptList, int listSize, out int numEndpts);

        [DllImport("csaDriverInterface.dll", EntryPoint = "?GetAssociatedDev@CSANative@@YAHHHAAH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr GetAssociatedDev(int devNum, int index, out int asocDevNum);

        // blacklist device, useful when coming off a failed flashing operation.
        [DllImport("csaDriverInterface.dll", EntryPoint = "?BlackListDev@CSANative@@YAHHH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr BlackListDev(int devNum, int milliTimeout);
        // lock a device
        [DllImport("csaDriverInterface.dll", EntryPoint = "?DevLock@CSANative@@YAHHH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr DevLock(int devNum, int milliTimeout);
        // lock endpoints and get a device number
        [DllImport("csaDriverInterface.dll", EntryPoint = "?DevLock@CSANative@@YAHPADAAHH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr DevLock(string devPath, out int devNum, int milliTimeout);
        // unlock device, blocking
        [DllImport("csaDriverInterface.dll", EntryPoint = "?DevUnlock@CSANative@@YAXH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void DevUnlock(int devNum);

        /// <summary>
        /// The timeout is set for each endpoint of a device.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?SetXferTimeout@CSANative@@YAHHHH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr SetXferTimeout(int devNum, int endpt, int timeout);
        /// <summary>
        /// XferIn and XferOut take an IntPtr, so the caller must keep the buffer pinned or
        /// unmanaged for the whole call, as GetErrorString does with a GCHandle.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?XferIn@CSANative@@YAHHHQAEHAAH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr XferIn(int devNum, int endpt, IntPtr byteData, int numBytes, out int bytesXfered);

        [DllImport("csaDriverInterface.dll", EntryPoint = "?XferOut@CSANative@@YAHHHQAEHAAH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr XferOut(int devNum, int endpt, IntPtr byteData, int numBytes, out int bytesXfered);

        [DllImport("csaDriverInterface.dll", EntryPoint = "?CancelXferIn@CSANative@@YAHHH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr CancelXferIn(int devNum, int endpt);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?CancelXferOut@CSANative@@YAHHH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr CancelXferOut(int devNum, int endpt);

        [DllImport("csaDriverInterface.dll", EntryPoint = "?StartXferOut@CSANative@@YAHHHQAEH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr StartXferOut(int devNum, int endpt, IntPtr byteData, int numBytes);

        [DllImport("csaDriverInterface.dll", EntryPoint = "?WaitXferOut@CSANative@@YAHHHHAAH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr WaitXferOut(int devNum, int endpt, int milliTimeout, out int bytesXfered);

        /// <summary>
        /// StartXferIn carries only a byte count; the data is collected after WaitXferIn by calling
        /// GetWaitedXferIn.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?StartXferIn@CSANative@@YAHHHH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr StartXferIn(int devNum, int endpt, int numBytes);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?WaitXferIn@CSANative@@YAHHHH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr WaitXferIn(int devNum, int endpt, int milliTimeout);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?GetWaitedXferIn@CSANative@@YAHHHQAEHAAH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr GetWaitedXferIn(int devNum, int endpt, IntPtr byteData, int numBytes, out int bytesXfered);

        /// <summary>
        /// Both GetWaitedXferIn overloads bind the same entry point. With the byte[] form the
        /// marshaler pins the array for the call, while the IntPtr form leaves the buffer to the
        /// caller.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?GetWaitedXferIn@CSANative@@YAHHHQAEHAAH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr GetWaitedXferIn(int devNum, int endpt, byte[] byteData, int numBytes, out int bytesXfered);
        /// <summary>
        /// The arguments follow the USB setup packet fields (request type, request, value and
        /// index), followed by the data stage buffer and its length.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?ControlTransfer@CSANative@@YAHHEEGGQAEHAAH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr ControlTransfer(int devNum, byte requestType, byte request,
                                                      ushort value, ushort index, IntPtr byteData,
                                                      int numBytes, out int bytesXfered);

        /// <summary>
        /// The logger path and message strings are marshaled as ANSI strings.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?GetLogLevel@CSANative@@YAHPBDAAH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr GetLogLevel([MarshalAs(UnmanagedType.LPStr)] string loggerPath, out int level);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?LogEvent@CSANative@@YAHPBDH0@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr LogEvent([MarshalAs(UnmanagedType.LPStr)] string loggerPath,
                                               int level, [MarshalAs(UnmanagedType.LPStr)] string evtMsg);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?PushContextInfo@CSANative@@YAHPBD0@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr PushContextInfo([MarshalAs(UnmanagedType.LPStr)] string name,
                                                      [MarshalAs(UnmanagedType.LPStr)] string value);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?CleanUp@CSANative@@YAXXZ", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void CleanUp();

        [DllImport("csaDriverInterface.dll", EntryPoint = "?CheckRequestCount@CSANative@@YAHHHAAH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr CheckRequestCount(int devNum, int milliTimeout, out int reqCnt);

        /// <summary>
        /// Raw form of GetDevInfo; the overload below wraps it and returns a string.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?GetDevInfo@CSANative@@YAHHHQADH@Z", CallingConvention = CallingConvention.Cdecl)]
        private static extern SdpErr GetDevInfo(int devNum, CsaDevInfo infoType, byte[] infoBuff, int buffSize);

        /// <summary>
        /// Fills a 260-byte buffer and converts the bytes up to and including the first zero byte
        /// as ASCII. For example, a reply of "AB" followed by a zero byte stops at i = 2, keeps 3
        /// bytes and yields "AB\0". If there is no zero byte, i reaches 260 and the resize adds one
        /// zero byte. The native status is returned even when it reports failure.
        /// </summary>
        internal static SdpErr GetDevInfo(int devNum, CsaDevInfo infoType, out string infoStr)
        {
            byte[] infoBuff = new byte[260];
            SdpErr error = SdpErr.Success;
            int i;

            // clear the output string... and get the info
            Array.Clear(infoBuff, 0, infoBuff.Length);
            error = GetDevInfo(devNum, infoType, infoBuff, infoBuff.Length);

            // translate to ASCII string
            for (i = 0; i < infoBuff.Length; i++)
            {
                if (infoBuff[i] == 0)
                    break;
            }
            Array.Resize(ref infoBuff, i + 1);
            infoStr = Encoding.ASCII.GetString(infoBuff);

            // return the API error code
            return (error);
        }

        [DllImport("csaDriverInterface.dll", EntryPoint = "?GetErrorString@CSANative@@YAHHQADH@Z", CallingConvention = CallingConvention.Cdecl)]
        private static extern SdpErr GetErrorString(SdpErr error, IntPtr strBuff, int buffSize);

        /// <summary>
        /// Pins a 260-byte buffer so native code can write into it by address, then reads back a
        /// null-terminated ANSI string. Any exception is swallowed and yields an empty string, and
        /// the native status is not checked.
        /// </summary>
        internal static string GetErrorString(SdpErr error)
        {
            byte[] buff = new byte[260];
            // A default GCHandle reports IsAllocated as false, so the check in the finally block
            // still holds if Alloc itself fails.
            GCHandle arrayHandle = new GCHandle();
            string s = string.Empty;

            try
            {
                arrayHandle = GCHandle.Alloc(buff, GCHandleType.Pinned);

                GetErrorString(error, arrayHandle.AddrOfPinnedObject(), buff.Length);
                s = Marshal.PtrToStringAnsi(arrayHandle.AddrOfPinnedObject());
            }
            catch
            {
            }
            finally
            {
                if (arrayHandle.IsAllocated)
                    arrayHandle.Free();
            }
            return s;

        }
    }
}
