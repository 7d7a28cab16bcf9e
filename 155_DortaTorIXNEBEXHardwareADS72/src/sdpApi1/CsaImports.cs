#region Using directives
#pragma warning disable 1570, 1591
using System;
using System.Runtime.InteropServices;
using System.Text;
#endregion Using directives

namespace sdpApi1
{
    /// <summary>
    /// Interop to the "Communications Services API" (CSA) C++ interface.
    /// Simple Driver Protocol (SDP) commands can be issued with this SDP API.
    /// 
    /// This API is designed to be portable from operating system to operating 
    /// system, so the functions/methods should be consistent in behavior across
    /// OSes that support the CSA SDP API 
    /// (e.g. Windows XP, Vista, Debian, OpenSUSE, etc.).
    /// 
    /// This file represents the C# API interface. C# datatypes in the functions 
    /// below should be chosen to match the C++ datatypes between the original 
    /// CSA SDP API and this interface
    /// </summary>
    /// <remarks>
    /// When using this interop, please call the methods in the order that best suits your needs:
    /// <list type="number">
    /// <listheader>When implementing SDP, call these methods in this order:</listheader>
    /// <item><term><see cref="AddDeviceGuid"/></term></item>
    /// <item><term><see cref="BindDeviceEvent"/></term></item>
    /// <item><term><see cref="ListAllDevices"/></term></item>
    /// <item><term><see cref="ListEndpoints"/></term></item>
    /// <item><term><see cref="GetAssociatedDev"/></term></item>
    /// <item><term><see cref="BlackListDev"/></term></item>
    /// <item><term><see cref="DevLock(int, int)"/>, 
    /// <see cref="DevLock(string, out int, int)"/></term></item>
    /// <item><term><see cref="DevUnlock"/></term></item>
    /// <item><term><see cref="SetXferTimeout"/></term></item>
    /// <item><term><see cref="XferIn"/></term></item>
    /// <item><term><see cref="XferOut"/></term></item>
    /// <item><term><see cref="CancelXferIn"/></term></item>
    /// <item><term><see cref="CancelXferOut"/></term></item>
    /// <item><term><see cref="StartXferIn"/></term></item>
    /// <item><term><see cref="StartXferOut"/></term></item>
    /// <item><term><see cref="WaitXferIn"/></term></item>
    /// <item><term><see cref="WaitXferOut"/></term></item>
    /// <item><term><see cref="GetWaitedXferIn(int, int, IntPtr, int, out int)"/>, 
    /// <see cref="GetWaitedXferIn(int, int, byte[], int, out int)"/></term></item>
    /// <item><term><see cref="ControlTransfer"/></term></item>
    /// <item><term><see cref="GetLogLevel"/></term></item>
    /// <item><term><see cref="LogEvent"/></term></item>
    /// <item><term><see cref="PushContextInfo"/></term></item>
    /// <item><term><see cref="CheckRequestCount"/></term></item>
    /// <item><term><see cref="GetDevInfo"/></term></item>
    /// <item><term><see cref="CleanUp"/></term></item>
    /// <item><term><see cref="GetErrorString"/></term></item>
    /// </list>
    /// <para> 
    /// NOTE: Be sure to call the <see cref="DevUnlock"/> method to release a claimed 
    /// device. This also helps to clean up associated data on the native side.
    /// </para>
    /// </remarks>
    internal sealed class CsaImports
    {
        // ---------------------------------------------------------------------
        // Defines
        // ---------------------------------------------------------------------
        #region defines
        internal const int DEFAULTENDPOINT = 1;
        #endregion defines

        // ---------------------------------------------------------------------
        // Methods
        // ---------------------------------------------------------------------
        #region methods

        /// <summary>
        /// Used to setup search criteria for <see cref="ListAllDevices"/>
        /// </summary>
        /// <param name="guidBytes">GUID to add (max of 64 GUIDs added)</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to add; otherwise, an error outlined in 
        /// the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?AddDeviceGuid@CSANative@@YAHQAE@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr AddDeviceGuid(byte[] /*guid*/guidBytes);
        /// <summary>
        /// Default device interface GUID, passed to AddDeviceGuid as the 16 bytes produced by
        /// Guid.ToByteArray.
        /// </summary>
        internal static byte[] DEFAULTGUID =
        new Guid(0x7EE362C2, 0xA453, 0x4976,
                 0xA1, 0x4A, 0x0C, 0x6A, 
                 0x80, 0x1A, 0xD2, 0x1C).ToByteArray();

        /// <summary>
        /// To receive device status/event notifications
        /// </summary>
        /// <param name="callback">Info to pass in event call back</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to add; otherwise, an error outlined in 
        /// the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        /// <remarks>Please call this method before <see cref="ListAllDevices"/></remarks>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?BindDeviceEvent@CSANative@@YAHP6GXHW4CsaDevEvt@@@Z@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr BindDeviceEvent(DeviceEvent callback);

        /// <summary>
        /// Lists all devices to the list array supplied from the call
        /// </summary>
        /// <param name="devList">Array list of size greater than or equal 
        /// to 'listSize' = 64</param>
        /// <param name="listSize">Defined constant of 64</param>
        /// <param name="numDevs">Outputs number of devices found Indicates log 
        /// level from 0 (off) to 6 (most verbose)</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to add; otherwise, an error outlined in 
        /// the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?ListAllDevices@CSANative@@YAHQAHHAAH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr ListAllDevices(int[] devList, int listSize,
                                                     out int numDevs);

        /// <summary>
        /// Gets a list of the endpoints associated with a given device.
        /// </summary>
        /// <param name="devNum">Device number to list associated endpoints</param>
        /// <param name="endptList">Endpoint list</param>
        /// <param name="listSize">Minumim of 64 entries should be supplied for 
        /// the size of endptList</param>
        /// <param name="numEndpts">Number of endpoints in endptList to get 
        /// (on output from this call)</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to list; otherwise, an error outlined in 
        /// the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?ListEndpoints@CSANative@@YAHHQAHHAAH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr ListEndpoints(int devNum, int[] endptList,
                                                    int listSize, out int numEndpts);

        /// <summary>
        /// Get the device number of the device (or root hub) that an input device 
        /// has associated with it.
        /// </summary>
        /// <param name="devNum">Device number for device in question</param>
        /// <param name="index">Retrieves the nth associated device, 
        /// where n = 0 to 15</param>
        /// <param name="asocDevNum">Outputs the associated device's 
        /// identification number</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to retrieve; otherwise, an error outlined in 
        /// the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?GetAssociatedDev@CSANative@@YAHHHAAH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr GetAssociatedDev(int devNum, int index,
                                                       out int asocDevNum);

        /// <summary>
        /// Temporarily makes a device inaccessible to the SdpApi1.CsaDev claim method.
        /// I.e., Instead of having to do SDP operations via .NET,
        /// use this method (with <see cref="DevLock(int, int)"/>, 
        /// <see cref="DevUnlock"/>, and <see cref="AddDeviceGuid"/>) to
        /// accomplish SDP work through the straitjacket described in this file.
        /// </summary>
        /// <param name="devNum">Device number for device in question</param>
        /// <param name="milliTimeout">Timeout in millseconds to blacklist the device</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to blacklist; otherwise, an error outlined in 
        /// the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?BlackListDev@CSANative@@YAHHH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr BlackListDev(int devNum, int milliTimeout);

        #region DevLock OVERLOADS

        /// <summary>
        /// Use this method to claim a device and allow the SDP API to 
        /// communicate directly with a device.
        /// </summary>
        /// <param name="devNum">Device number to claim</param>
        /// <param name="milliTimeout">Timeout in millseconds for waiting to claim 
        /// the device</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to lock/claim; otherwise, an error outlined in 
        /// the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?DevLock@CSANative@@YAHHH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr DevLock(int devNum, int milliTimeout);

        /// <summary>
        /// Use this method to claim a device and allow the SDP API to 
        /// communicate directly with a device
        /// </summary>
        /// <param name="devPath">Device path to claim (available through
        /// /// sdpApi1.CSA_USB.AvailableDevices field)</param>
        /// <param name="devNum">Device number associated with the device to claim</param>
        /// <param name="milliTimeout">Timeout in millseconds for waiting to 
        /// claim the device</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>
        /// , if able to lock/claim; otherwise, an error outlined in 
        /// the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?DevLock@CSANative@@YAHPADAAHH@Z",
            CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Ansi)]
        internal static extern SdpErr DevLock(string /*path*/devPath,
                                              out int /*devNum*/ devNum,
                                              int milliTimeout);

        #endregion DevLock OVERLOADS

        /// <summary>
        /// Cancel an open device's claim
        /// </summary>
        /// <param name="devNum">Device number to unclaim</param>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?DevUnlock@CSANative@@YAXH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern void DevUnlock(int devNum);

        /// <summary>
        /// Sets the default timeout for bulk/interrupt transfers, at the 
        /// transaction level for an endpoint on a particular device
        /// </summary>
        /// <param name="devNum">Device number</param>
        /// <param name="endpt">Either ingress or egress endpoint 
        /// (0x01 or 0x81, respectively)</param>
        /// <param name="timeout">Transaction timeout in millseconds</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to set; otherwise, an error outlined in 
        /// the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?SetXferTimeout@CSANative@@YAHHHH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr SetXferTimeout(int devNum, int endpt, 
                                                     int timeout);

        /// <summary>
        /// Performs a synchronous INGRESS (i.e. device -> CSA --> host) 
        /// transfer
        /// </summary>
        /// <param name="devNum">Device number to transfer with</param>
        /// <param name="endpt">Endpoint number</param>
        /// <param name="byteData">Pointer to read buffer</param>
        /// <param name="numBytes">Size of read buffer</param>
        /// <param name="bytesXfered">Receives the number of bytes that 
        /// actually got read</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to read; otherwise, an error outlined in 
        /// the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?XferIn@CSANative@@YAHHHQAEHAAH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern
            SdpErr XferIn(int devNum, int endpt, IntPtr byteData, int numBytes,
                          out int bytesXfered);

        /// <summary>
        /// Performs a synchronous EGRESS (i.e. host --> CSA --> device) transfer
        /// </summary>
        /// <param name="devNum">Device number to transfer with</param>
        /// <param name="endpt">Endpoint number</param>
        /// <param name="byteData">Pointer to write buffer</param>
        /// <param name="numBytes">Size of write buffer</param>
        /// <param name="bytesXfered">Receives the number of bytes that 
        /// actually got written</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to write; otherwise, an error outlined in 
        /// the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?XferOut@CSANative@@YAHHHQAEHAAH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr XferOut(int devNum, int endpt, IntPtr byteData,
                                              int numBytes, out int bytesXfered);

        /// <summary>
        /// Cancel in-progress ingress transfers, but the device may still return data
        /// </summary>
        /// <param name="devNum">Device number to cancel transfer</param>
        /// <param name="endpt">Endpoint number for the device</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to cancel; otherwise, an error outlined in 
        /// the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?CancelXferIn@CSANative@@YAHHH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr CancelXferIn(int devNum, int endpt);
        /// <summary>
        /// Cancel in-progress egress transfers, but the host may still send unreceived data.
        /// </summary>
        /// <param name="devNum">Device number to cancel transfer</param>
        /// <param name="endpt">Endpoint number for the device</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to cancel; otherwise, an error outlined in 
        /// the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?CancelXferOut@CSANative@@YAHHH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr CancelXferOut(int devNum, int endpt);

        /// <summary>
        /// Initiates an asynchronous transfer for an EGRESS endpoint
        /// </summary>
        /// <param name="devNum">Device number to transfer with</param>
        /// <param name="endpt">Endpoint number for the device</param>
        /// <param name="byteData">Buffer of data</param>
        /// <param name="numBytes">Size of buffer in byteData</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to start egress asynchronous transfer; otherwise, an error 
        /// outlined in the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?StartXferOut@CSANative@@YAHHHQAEH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern
            SdpErr StartXferOut(int devNum, int endpt, IntPtr byteData, int numBytes);

        /// <summary>
        /// Waits for an asynchronous write to a device
        /// </summary>
        /// <param name="devNum">Device number to transfer with</param>
        /// <param name="endpt">Endpoint number of the device</param>
        /// <param name="milliTimeout">Timeout in millseconds when waiting for
        /// data to be read by the device</param>
        /// <param name="bytesXfered">Total number of data that have been written</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to wait for egress write; otherwise, an error 
        /// outlined in the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        /// <remarks>At the time of this writing, this waiting method does 
        /// NOT wait for the ACK from the device</remarks>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?WaitXferOut@CSANative@@YAHHHHAAH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern
            SdpErr WaitXferOut(int devNum, int endpt, int milliTimeout,
                               out int bytesXfered);

        /// <summary>
        /// Initiates an asynchronous transaction for an INGRESS endpoint
        /// </summary>
        /// <param name="devNum">Device number to transfer with</param>
        /// <param name="endpt">Endpoint number of the device</param>
        /// <param name="numBytes">Buffer size of data to transfer 
        /// (will grab any existing data on a CANCEL)</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to initate ingress asynchronous read; otherwise, an error 
        /// outlined in the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?StartXferIn@CSANative@@YAHHHH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr StartXferIn(int devNum, int endpt,
                                                  int numBytes);

        /// <summary>
        /// Waits for ingress data to become available synchronously
        /// </summary>
        /// <param name="devNum">Device number to transfer with</param>
        /// <param name="endpt">Endpoint address of the device</param>
        /// <param name="milliTimeout">Timeout in milliseconds of waiting 
        /// for data transfer to be completed before indicating a timeout</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to wait for ingress data transfer; otherwise, an error 
        /// outlined in the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        /// <remarks>Must be called after <see cref="StartXferIn"/>.
        /// Call <see cref="GetWaitedXferIn(int, int, IntPtr, int, out int)"/>, 
        /// to get the data from this native call</remarks>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?WaitXferIn@CSANative@@YAHHHH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr WaitXferIn(int devNum, int endpt,
                                                 int milliTimeout);

        #region GetWaitedXferIn OVERLOAD

        /// <summary>
        /// Fetches ingress data that was waited using <see cref="WaitXferIn"/>
        /// </summary>
        /// <param name="devNum">Device number to transfer with</param>
        /// <param name="endpt">Endpoint address of the device</param>
        /// <param name="byteData">Receives ingress data</param>
        /// <param name="numBytes">Buffer size of data to transfer 
        /// (will grab any existing data on a CANCEL)</param>
        /// <param name="bytesXfered">Number of bytes received 
        /// (on output of this call)</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to retrieve the ingress data; otherwise, an error outlined 
        /// in the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        /// <remarks>Must be called after <see cref="StartXferIn"/>
        /// and <see cref="WaitXferIn"/> has been called</remarks>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?GetWaitedXferIn@CSANative@@YAHHHQAEHAAH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern
            SdpErr GetWaitedXferIn(int devNum, int endpt, IntPtr byteData,
                                   int numBytes, out int bytesXfered);

        /// <summary>
        /// Same native entry point as the IntPtr overload; the runtime marshals the managed array,
        /// so the caller does not have to pin it.
        /// </summary>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?GetWaitedXferIn@CSANative@@YAHHHQAEHAAH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern
                SdpErr GetWaitedXferIn(int devNum, int endpt, byte[] byteData,
                                       int numBytes, out int bytesXfered);

        #endregion GetWaitedXferIn OVERLOAD

        /// <summary>
        /// Function to simulate the USB control transfer with
        /// </summary>
        /// <param name="devNum">Device number to control</param>
        /// <param name="requestType">Type of request - of type SDP, 
        /// e.g. USB or HID</param>
        /// <param name="request">Request type</param>
        /// <param name="value">Generic value for SDP request</param>
        /// <param name="index">Generic index value for SDP request</param>
        /// <param name="byteData">Buffer for data, if any; set to null, otherwise</param>
        /// <param name="numBytes">Size of buffer, if any; set to 0 otherwise</param>
        /// <param name="bytesXfered">Receives the bytes that were actually transfered;
        /// 0, if no data transferred</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to transfer; otherwise, an error 
        /// outlined in the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?ControlTransfer@CSANative@@YAHHEEGGQAEHAAH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        internal static extern
            SdpErr ControlTransfer(int devNum, byte requestType, byte request,
                                   ushort value, ushort index, IntPtr byteData,
                                   int numBytes, out int bytesXfered);
        /// <summary>
        /// Retrieves the global log level from the serial <see cref="Constants"/>.ini 
        /// file; if the log.globLogSvr key is missing default value of 
        /// 0 (off) is used; otherwise, a value from 0 (off) to 6 (verbose) should 
        /// be retrieved from <see cref="Constants"/>.ini
        /// </summary>
        /// <param name="loggerPath">Name of logger device (usually Program name, 
        /// e.g. <see cref="Constants.serialNumber"/> )</param>
        /// <param name="level">Level is valid ONLY after this function returns 
        /// a success value</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to get log level; otherwise, an error 
        /// outlined in the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?GetLogLevel@CSANative@@YAHPBDAAH@Z",
            CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Ansi)]
        internal static extern SdpErr GetLogLevel(string /*loggerPath*/loggerPath,
                                                  out int /*level*/level);

        /// <summary>
        /// Logs info to the .csvlog file created in Constants.dataDir at 
        /// the time of <see cref="SDPCmds.SDPApi"/> instantiation
        /// </summary>
        /// <param name="loggerPath">Event logger path (usually the program name passed)</param>
        /// <param name="level">Level of logging (0 - off to 6 - most detailed)</param>
        /// <param name="evtMsg">Event message</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to log; otherwise, an error 
        /// outlined in the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        /// <remarks>NOTE: Currently the cross-platform API does not employ granular 
        /// verbose levels (1 - 6) to log events into csvlog; it only logs events if 
        /// verbose level is 0 (turns off)</remarks>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?LogEvent@CSANative@@YAHPBDH0@Z",
            CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Ansi)]
        internal static extern SdpErr
            LogEvent(string /*loggerPath*/loggerPath, int level, string /*evtMsg*/evtMsg);

        /// <summary>
        /// To massage the log
        /// </summary>
        /// <param name="name">Name of eventual log entry tag</param>
        /// <param name="value">Value of eventual log entry tag</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to push; otherwise, an error 
        /// outlined in the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        /// <remarks>Currently this methods tags a pair of value to the event log, 
        /// e.g. [myTag='mySUPERImportantValue']: {Log event message goes here}</remarks>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?PushContextInfo@CSANative@@YAHPBD0@Z",
            CallingConvention = CallingConvention.Cdecl, 
            CharSet = CharSet.Ansi)]
        internal static extern
            SdpErr PushContextInfo(string /*name*/name, string /*value*/value);

        ///<summary>
        ///Clean everything up natively on the Interop side in preparation for any signals.
        ///</summary>
        ///<remarks>Typically called by SDPApi1's Dispose(), SDPApi1.HandleException(), 
        /// SDPApi1.HandleExceptionStatic().</remarks>
        [DllImport("csaDriverInterface.dll", EntryPoint = "?CleanUp@CSANative@@YAXXZ", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void CleanUp();

        /// <summary>
        /// Returns the pending request count for a device, waiting up to the given timeout.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "0#")]
        [DllImport("csaDriverInterface.dll", EntryPoint = "?CheckRequestCount@CSANative@@YAHHHAAH@Z", CallingConvention = CallingConvention.Cdecl)]
        internal static extern SdpErr CheckRequestCount(int devNum, int milliTimeout, out int reqCnt);

        #region GetDevInfo PRIVATE/INTERNAL PAIRS

        /// <summary>
        /// Gets any device info requested
        /// </summary>
        /// <param name="devNum">Device number of interest</param>
        /// <param name="infoType"><see cref="CsaDevInfo"/>As listed 
        /// in the <see cref="CsaDevInfo"/> enumeration, typically you call 
        /// <see cref="GetDevInfo"/> with a 
        /// <see cref="CsaDevInfo"/>.<c><see cref="CsaDevInfo.DevIndex"/></c>
        /// to retrieve the device index value, which can then be converted to an 
        /// integer</param>
        /// <param name="infoBuff">Buffer allocated by the PInvoke (C#) layer 
        /// of size <paramref name="buffSize"/>. This array is populated 
        /// with the requested info</param>
        /// <param name="buffSize">Size of buffer pointed to by 
        /// <paramref name="infoBuff"/> (C#) - usually set buffer sizes 
        /// to a value >= 256</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>, 
        /// if able to get info; otherwise, an error 
        /// outlined in the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?GetDevInfo@CSANative@@YAHHHQADH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        static extern SdpErr
            GetDevInfo(int devNum, CsaDevInfo infoType, byte[] infoBuff, 
                       int buffSize);

        /// <summary>
        /// Converts the native buffer to a string that stops at the first zero byte. The string is
        /// built even when the call fails, so check the returned error before using it.
        /// </summary>
        internal static SdpErr GetDevInfo(int devNum, CsaDevInfo infoType, 
                                          out string infoStr)
        {
            // The buffer size is passed to the native call as its upper limit.
            var rawbytes = new byte[260];
            var err = SdpErr.Success;

            // The buffer is cleared first, so a call that writes nothing yields an empty string.
            Array.Clear(rawbytes, 0, rawbytes.Length);
            err = CsaImports.GetDevInfo(devNum, infoType, rawbytes, rawbytes.Length);

            //translate the native byte[] to a managed string
            var strLen = 0;
            for (; strLen < rawbytes.Length; ++strLen) {
                if (rawbytes[strLen] == 0x00) {
                    break; //find the string terminator
                }
            }
            // The new size keeps the terminating zero, or one extra zero byte when the buffer was
            // full, so the string usually ends with a '\0' character.
            Array.Resize(ref rawbytes, strLen + 1);               //resize the rawbytes to the actual size
            infoStr = Encoding.ASCII.GetString(rawbytes);       //GetString is a little cleaner 

            return err;
        }

        #endregion GetDevInfo PRIVATE/INTERNAL PAIRS

        #region GetErrorString PRIVATE/INTERNAL PAIRS

        /// <summary>
        /// Returns the string error associated with the <see cref="SdpErr"/> native
        /// integer error number passed in this native function
        /// </summary>
        /// <param name="error"><see cref="SdpErr"/></param>
        /// <param name="strBuff">Buffer allocated from PInvoke layer (Sdpapi1 .NET source) 
        /// of size <paramref name="buffSize"/></param>
        /// <param name="buffSize">Size of buffer <paramref name="strBuff"/> - 
        /// typically set to a value that is powers of two</param>
        /// <returns><see cref="SdpErr"/>.<c><see cref="SdpErr.Success"/></c>,
        /// if able to get the error message; otherwise, an error 
        /// outlined in the <see cref="SdpErr"/> enumeration is returned accordingly</returns>
        [DllImport("csaDriverInterface.dll", 
            EntryPoint = "?GetErrorString@CSANative@@YAHHQADH@Z",
            CallingConvention = CallingConvention.Cdecl)]
        static extern SdpErr
            GetErrorString(SdpErr /*error*/error, IntPtr /*strBuff*/strBuff,
                           int /*buffSize*/buffSize);

        /// <summary>
        /// Internal method to retrieve a <see cref="SdpErr"/>
        /// associated string
        /// </summary>
        /// <param name="error"><see cref="SdpErr"/></param>
        /// <returns>If error sdpErr != 0, this method returns the equivalent 
        /// native error value as a managed string; otherwise, an empty 
        /// string is returned</returns>
        internal static string GetErrorString(SdpErr error)
        {
            // The native side writes into this buffer through a raw pointer, so it is pinned for
            // the whole call.
            var strBuffer = new byte[260];
            GCHandle pinnedBuffer = new GCHandle();
            string eStr = string.Empty;

            try
            {
                pinnedBuffer = GCHandle.Alloc(strBuffer, GCHandleType.Pinned);
                // The returned error code is ignored; whatever text is in the buffer is read
                // either way.
                GetErrorString(error, pinnedBuffer.AddrOfPinnedObject(),
                               strBuffer.Length);

                #region Marshal version

                // Reads ANSI text up to the first zero byte from the pinned buffer.
                eStr = Marshal.PtrToStringAnsi(pinnedBuffer.AddrOfPinnedObject());

                #endregion
            }
            catch
            {
            }
            finally
            {
                // The handle is freed only if Alloc succeeded, so an exception during Alloc does
                // not cause a second error here.
                if (pinnedBuffer.IsAllocated) pinnedBuffer.Free();
            }

            // Any exception is swallowed, and an empty string comes back instead.
            return eStr;
        }

        #endregion GetErrorString PRIVATE/INTERNAL PAIRS

        #endregion methods
    }
}
