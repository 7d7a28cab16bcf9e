/*
 * Declares the csaDriverInterface.dll functions for P/Invoke, bound by their decorated C++ names
 * with the cdecl convention, and adds two managed helpers that turn native character buffers into
 * strings. Most calls return an SdpErr status for the caller to check, while DevUnlock and CleanUp
 * return nothing. The device numbers from ListAllDevices, or from the path overload of DevLock,
 * are what the other calls take as devNum.
 */
namespace sdpApi1
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Text;

    internal sealed class CsaImports
    {
        /// <summary>
        /// Endpoint 1, the same value CSA_USB gives bulk_endpoint at the start.
        /// </summary>
        internal const int DEFAULTENDPOINT = 0x1;
        /// <summary>
        /// CSA_USB's static setup registers this GUID before any device is listed.
        /// </summary>
        internal static byte[] DEFAULTGUID = new Guid(0x7ee362c2, 0xa453, 0x4976, 0xa1, 0x4a, 0x0c, 0x6a, 0x80, 0x1a, 0xd2, 0x1c).ToByteArray();

        /// <summary>
        /// Each EntryPoint is a mangled C++ name, so a renamed or re-signed native function fails
        /// at its first call with EntryPointNotFoundException.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?AddDeviceGuid@CSANative@@YAHQAE@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr AddDeviceGuid([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0x10)] byte[] guidBytes);
        [DllImport("csaDriverInterface.dll", EntryPoint="?BindDeviceEvent@CSANative@@YAHP6GXHW4CsaDevEvt@@@Z@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr BindDeviceEvent([In] DeviceEvent callback);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?ListAllDevices@CSANative@@YAHQAHHAAH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr ListAllDevices([In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.I4, SizeParamIndex=1)] int[] devList, [In] int listSize, [Out] out int numDevs);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?ListEndpoints@CSANative@@YAHHQAHHAAH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr ListEndpoints([In] int devNum, [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.I4, SizeParamIndex=2)] int[] endptList, [In] int listSize, [Out] out int numEndpts);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?GetAssociatedDev@CSANative@@YAHHHAAH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr GetAssociatedDev([In] int devNum, [In] int index, [Out] out int asocDevNum);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?BlackListDev@CSANative@@YAHHH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr BlackListDev([In] int devNum, [In] int milliTimeout);
        /// <summary>
        /// Two overloads: one locks a known device number, and the other looks the device up by
        /// path and returns its number in devNum.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?DevLock@CSANative@@YAHHH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr DevLock([In] int devNum, [In] int milliTimeout);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?DevLock@CSANative@@YAHPADAAHH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr DevLock([In] string devPath, [Out] out int devNum, [In] int milliTimeout);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?DevUnlock@CSANative@@YAXH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern void DevUnlock([In] int devNum);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?SetXferTimeout@CSANative@@YAHHHH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr SetXferTimeout([In] int devNum, [In] int endpt, [In] int timeout);
        /// <summary>
        /// The IntPtr is passed unchanged, so the caller must pin a buffer of at least numBytes and
        /// keep it pinned for the call.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?XferIn@CSANative@@YAHHHQAEHAAH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr XferIn([In] int devNum, [In] int endpt, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=3)] IntPtr byteData, [In] int numBytes, [Out] out int bytesXfered);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?XferOut@CSANative@@YAHHHQAEHAAH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr XferOut([In] int devNum, [In] int endpt, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=3)] IntPtr byteData, [In] int numBytes, [Out] out int bytesXfered);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?CancelXferIn@CSANative@@YAHHH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr CancelXferIn([In] int devNum, [In] int endpt);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?CancelXferOut@CSANative@@YAHHH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr CancelXferOut([In] int devNum, [In] int endpt);
        /// <summary>
        /// Takes no bytesXfered argument; completion is collected later by WaitXferOut, so CSA_USB
        /// keeps the buffer pinned until then.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?StartXferOut@CSANative@@YAHHHQAEH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr StartXferOut([In] int devNum, [In] int endpt, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=3)] IntPtr byteData, [In] int numBytes);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?WaitXferOut@CSANative@@YAHHHHAAH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr WaitXferOut([In] int devNum, [In] int endpt, [In] int milliTimeout, [Out] out int bytesXfered);
        [DllImport("csaDriverInterface.dll", EntryPoint="?StartXferIn@CSANative@@YAHHHH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr StartXferIn([In] int devNum, [In] int endpt, [In] int numBytes);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?WaitXferIn@CSANative@@YAHHHH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr WaitXferIn([In] int devNum, [In] int endpt, [In] int milliTimeout);
        /// <summary>
        /// This overload and the next share one entry point: this one takes a pointer the caller
        /// has pinned, and the next takes a byte array that the marshaller passes for the call.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?GetWaitedXferIn@CSANative@@YAHHHQAEHAAH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr GetWaitedXferIn([In] int devNum, [In] int endpt, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=3)] IntPtr byteData, [In] int numBytes, [Out] out int bytesXfered);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?GetWaitedXferIn@CSANative@@YAHHHQAEHAAH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr GetWaitedXferIn([In] int devNum, [In] int endpt, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=3)] byte[] byteData, [In] int numBytes, [Out] out int bytesXfered);
        [DllImport("csaDriverInterface.dll", EntryPoint="?ControlTransfer@CSANative@@YAHHEEGGQAEHAAH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr ControlTransfer([In] int devNum, [In] byte requestType, [In] byte request, [In] ushort value, [In] ushort index, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=6)] IntPtr byteData, [In] int numBytes, [Out] out int bytesXfered);
        [DllImport("csaDriverInterface.dll", EntryPoint="?GetLogLevel@CSANative@@YAHPBDAAH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr GetLogLevel([In] string loggerPath, [Out] out int level);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?LogEvent@CSANative@@YAHPBDH0@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr LogEvent([In] string loggerPath, [In] int level, [In] string evtMsg);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?PushContextInfo@CSANative@@YAHPBD0@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr PushContextInfo([In] string name, [In] string value);
        [DllImport("csaDriverInterface.dll", EntryPoint = "?CleanUp@CSANative@@YAXXZ", CallingConvention=CallingConvention.Cdecl)]
        internal static extern void CleanUp();
        [DllImport("csaDriverInterface.dll", EntryPoint = "?CheckRequestCount@CSANative@@YAHHHAAH@Z", CallingConvention=CallingConvention.Cdecl)]
        internal static extern SdpErr CheckRequestCount([In] int devNum, [In] int milliTimeout, [Out] out int reqCnt);
        /// <summary>
        /// Raw form. The public overload below supplies the buffer and converts it to a string.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?GetDevInfo@CSANative@@YAHHHQADH@Z", CallingConvention = CallingConvention.Cdecl)]
        private static extern SdpErr GetDevInfo([In] int devNum, [In] CsaDevInfo infoType, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.I1, SizeParamIndex=3)] byte[] infoBuff, [In] int buffSize);
        /// <summary>
        /// Raw form that writes into a caller-pinned pointer; the overload below manages that
        /// buffer.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?GetErrorString@CSANative@@YAHHQADH@Z", CallingConvention = CallingConvention.Cdecl)]
        private static extern SdpErr GetErrorString([In] SdpErr error, [In] IntPtr strBuff, [In] int buffSize);
        internal static SdpErr GetDevInfo(int devNum, CsaDevInfo infoType, out string infoStr)
        {
            // 260 bytes hold the longest string this can return, NUL included.
            byte[] infoBuff = new byte[260];
            SdpErr csaErr = SdpErr.Success;
            int length = 0;
            Array.Clear(infoBuff, 0, infoBuff.Length);
            // The native status goes back unchanged, and the buffer is converted either way. If
            // nothing was written, the first byte is 0 and infoStr is empty.
            csaErr = GetDevInfo(devNum, infoType, infoBuff, infoBuff.Length);
            for (length = 0; length < infoBuff.Length; length++)
            {
                if (infoBuff[length] == 0)
                {
                    break;
                }
            }
            // Keeps only the bytes before the first NUL, or the whole buffer if none was found.
            // For example, "abc\0..." becomes 3 bytes,
            // "abc".
            Array.Resize<byte>(ref infoBuff, length);
            // ASCII decoding turns any byte above 0x7F into '?'.
            infoStr = Encoding.ASCII.GetString(infoBuff);
            return csaErr;
        }

        internal static string GetErrorString(SdpErr error)
        {
            byte[] strBuff = new byte[260];
            GCHandle hstrBuff = new GCHandle();
            string errStr = string.Empty;
            // Any exception inside is swallowed and string.Empty is returned. The handle is freed
            // only if it was allocated.
            try
            {
                hstrBuff = GCHandle.Alloc(strBuff, GCHandleType.Pinned);
                // The native status is ignored, and the text is read up to the first NUL.
                GetErrorString(error, hstrBuff.AddrOfPinnedObject(), strBuff.Length);
                errStr = Marshal.PtrToStringAnsi(hstrBuff.AddrOfPinnedObject());
            }
            catch
            {
            }
            finally
            {
                if (hstrBuff.IsAllocated)
                {
                    hstrBuff.Free();
                }
            }
            return errStr;
        }
    }
}
