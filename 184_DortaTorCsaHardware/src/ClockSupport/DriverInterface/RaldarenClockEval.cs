/*
 * Wraps a native clock-evaluation library, plus one call from a second USB library, in static
 * methods for the device. FindHardware first registers vendor/product ID pairs and returns integer
 * handles, and every later call takes one of these handles. Most methods pass arrays to native
 * code as a reference to their first element and cast the int result to ClockEvalError. They throw
 * the exception built by Wrap on anything but SUCCESS. IsConnected, GetUsbSpeed, GetLedBlink and
 * GetHostID instead fall back to false, Original or -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace DortaTor.Csa.Hardware.ClockSupport.DriverInterface
{
    /// <summary>
    /// This class provides the interface to access the driver adiclockeval.dll.
    /// </summary>
    internal static class RaldarenClockEval
    {
        /// <summary>
        /// Library that supplies all entry points except GetDeviceInstancePath; it is loaded
        /// through the normal DLL search on the first call that needs it.
        /// </summary>
        private const string _DLL_NAME = "adiclockeval.dll";
        /// <summary>
        /// Second library, used here only by GetDeviceInstancePath.
        /// </summary>
        private const string _USB4_DLL_NAME = "RALDAREN_CYUSB_USB4.dll";

        /// <summary>
        /// Receives pointers to the first VID and PID elements plus the number of pairs; the
        /// wrapper treats the return value as the count of matching devices.
        /// </summary>
        [DllImport(_DLL_NAME, EntryPoint = "FindHardware")]
        private static extern int _FindHardware(ref int vids, ref int pids, int length);

        [DllImport(_DLL_NAME, EntryPoint = "GetHardwareCount")]
        private static extern int _GetHardwareCount();

        /// <summary>
        /// Writes handles into the caller's buffer with no length argument, so the buffer must
        /// already be sized from a device count.
        /// </summary>
        [DllImport(_DLL_NAME, EntryPoint = "GetHardwareHandles")]
        private static extern void _GetHardwareHandles(ref int handles);

        /// <summary>
        /// Writes an ANSI string into the caller's buffer with no size argument; the wrapper
        /// supplies 0x100 bytes.
        /// </summary>
        [DllImport(_DLL_NAME, EntryPoint = "GetHardwareInstance")]
        private static extern int _GetHardwareInstance(int handle, IntPtr instance);

        /// <summary>
        /// Unlike _GetHardwareInstance, this call takes the buffer size, which the wrapper passes
        /// as 0x100.
        /// </summary>
        [DllImport(_USB4_DLL_NAME, EntryPoint = "GetDeviceInstancePath")]
        private static extern int _GetDeviceInstancePath(int vid, int pid, int handle, IntPtr instance, int buffsize);

        /// <summary>
        /// Declared public, so callers get the raw int with no status check.
        /// </summary>
        [DllImport(_DLL_NAME, EntryPoint = "GetVendorID")]
        public static extern int GetVendorID(int handle);

        [DllImport(_DLL_NAME, EntryPoint = "GetProductID")]
        public static extern int GetProductID(int handle);

        [DllImport(_DLL_NAME, EntryPoint = "GetFirmwareVersion")]
        private static extern int _GetFirmwareVersion(int handle, ref int major, ref int minor);

        [DllImport(_DLL_NAME, EntryPoint = "GetUsbSpeed")]
        private static extern int _GetUsbSpeed(int handle);

        [DllImport(_DLL_NAME, EntryPoint = "IsConnected")]
        private static extern int _IsConnected(int handle);

        [DllImport(_DLL_NAME, EntryPoint = "GetLedBlink")]
        private static extern int _GetLedBlink(int handle);

        [DllImport(_DLL_NAME, EntryPoint = "SetLedBlink")]
        private static extern int _SetLedBlink(int handle, int value);

        [DllImport(_DLL_NAME, EntryPoint = "Reset")]
        private static extern int _Reset(int handle);

        /// <summary>
        /// The fourWire flag crosses as 0 or 1, and the write and read buffers each come with their
        /// own length.
        /// </summary>
        [DllImport(_DLL_NAME, EntryPoint = "SpiRead")]
        private static extern int _SpiRead(int handle, ref byte writeData, int writeLength, ref byte readData, int readLength, int fourWire);

        [DllImport(_DLL_NAME, EntryPoint = "SpiWrite")]
        private static extern int _SpiWrite(int handle, ref byte writeData, int writeLength);

        /// <summary>
        /// Receives no length for writeData; how many of those bytes it uses is up to the native
        /// side.
        /// </summary>
        [DllImport(_DLL_NAME, EntryPoint = "I2CRead")]
        private static extern int _I2CRead(int handle, byte i2cAddress, ref byte writeData, ref byte readData, int readLength);

        [DllImport(_DLL_NAME, EntryPoint = "I2CWrite")]
        private static extern int _I2CWrite(int handle, byte i2cAddress, ref byte writeData, int writeLength);

        [DllImport(_DLL_NAME, EntryPoint = "I2CSetSpeed")]
        private static extern int _I2CSetSpeed(int handle, int speed);

        [DllImport(_DLL_NAME, EntryPoint = "I2CGetSpeed")]
        private static extern int _I2CGetSpeed(int handle, ref byte speedData);

        [DllImport(_DLL_NAME, EntryPoint = "I2CPing")]
        private static extern int _I2CPing(int handle, byte I2CAddress, ref byte pingData);

        [DllImport(_DLL_NAME, EntryPoint = "GetPortConfig")]
        private static extern int _GetPortConfig(int handle, int port, ref byte config);

        [DllImport(_DLL_NAME, EntryPoint = "SetPortConfig")]
        private static extern int _SetPortConfig(int handle, int port, byte config);

        [DllImport(_DLL_NAME, EntryPoint = "GetPortValue")]
        private static extern int _GetPortValue(int handle, int port, ref byte value);

        [DllImport(_DLL_NAME, EntryPoint = "SetPortValue")]
        private static extern int _SetPortValue(int handle, int port, byte value);

        /// <summary>
        /// The length is passed by reference as the buffer capacity, so the native side can write
        /// back a different value.
        /// </summary>
        [DllImport(_DLL_NAME, EntryPoint = "GetEvbdInfo")]
        private static extern int _GetEvbdInfo(int handle, ref byte boardInfo, ref int length);

        [DllImport(_DLL_NAME, EntryPoint = "SetHostID")]
        private static extern int _SetHostID(int handle, int HostID);

        [DllImport(_DLL_NAME, EntryPoint = "GetHostID")]
        private static extern int _GetHostID(int handle, ref int HostID);

        [DllImport(_DLL_NAME, EntryPoint = "GetSPIConfig")]
        private static extern int _GetSPIConfig(int handle, ref byte value);

        [DllImport(_DLL_NAME, EntryPoint = "SetSPIConfig")]
        private static extern int _SetSPIConfig(int handle, byte value);

        [DllImport(_DLL_NAME, EntryPoint = "SetClkConfig")]
        private static extern int _SetClkConfig(int handle, byte value);

        [DllImport(_DLL_NAME, EntryPoint = "GetClkConfig")]
        private static extern int _GetClkConfig(int handle, ref byte value);

        /// <summary>
        /// With no CharSet given, the path string is marshaled as ANSI.
        /// </summary>
        [DllImport(_DLL_NAME, EntryPoint = "DownloadFirmware")]
        private static extern int _DownloadFirmware(int handle, string filePath);

        [DllImport(_DLL_NAME, EntryPoint = "SetAutoCSB")]
        private static extern int _SetAutoCSB(int handle, byte value);

        [DllImport(_DLL_NAME, EntryPoint = "SetCSBMask")]
        private static extern int _SetCSBMask(int handle, byte value);

        #region public API
        /// <summary>
        /// Perform the hardware discovery. Subsequent function calls to access individual devices
        /// are accomplished through a handle as returned by GetHardwareHandles
        /// </summary>
        /// <param name="vids">Array of USB vendor IDs to match</param>
        /// <param name="pids">Array of USB product IDs to match</param>
        /// <returns>Array of hardware handles</returns>
        public static int[] FindHardware(int[] vids, int[] pids)
        {
            // Deduplicates copies of the arrays, because reassigning the ref parameters only
            // changes these locals and leaves the caller's arrays untouched. After this step both
            // arrays have equal length, so pids.Length is the pair count. An empty input array
            // makes vids[0] throw IndexOutOfRangeException before any native call.
            _removeDuplicates(ref vids, ref pids);

            int count = _FindHardware(ref vids[0], ref pids[0], pids.Length);

            if (count > 0)
            {
                int[] handles = new int[count];
                // Handles are fetched right after discovery into a buffer sized by the returned
                // count, which the native writer needs.
                _GetHardwareHandles(ref handles[0]);
                return handles;
            }
            
            // A count of zero or any negative value gives an empty array rather than an exception.
            return new int[0];
        }

        /// <summary>
        /// Keeps the first VID/PID pair for each distinct PID, comparing on PID alone. A later pair
        /// with the same PID but a different VID is dropped too. Example: vids {1,2,3}, pids
        /// {10,10,20} becomes vids {1,3}, pids {10,20}. If vids is shorter than pids, indexing vids
        /// throws.
        /// </summary>
        private static void _removeDuplicates(ref int[] vids, ref int[] pids)
        {
            List<int> id;
            List<int> pd;

            id = new List<int>();
            pd = new List<int>();

            for (int loop = 0; loop < pids.Length; loop++)
            {
                if (!pd.Contains(pids[loop]))
                {
                    id.Add(vids[loop]);
                    pd.Add(pids[loop]);
                }
            }

            vids = id.ToArray();
            pids = pd.ToArray();
            return;

        }

        /// <summary>
        /// Get all hardware handles of device matching the vendor/product IDs as specified
        /// in the previous discovery action
        /// </summary>
        /// <returns>List of handles. Each handle represent a single hardware module</returns>
        public static int[] GetHardwareHandles()
        {
            // The count reflects the most recent FindHardware discovery, so this returns handles
            // without running a new search.
            int count = _GetHardwareCount();

            if (count > 0)
            {
                int[] handles = new int[count];
                _GetHardwareHandles(ref handles[0]);
                return handles;
            }

            return new int[0];
        }

        /// <summary>
        /// Get instance name of existing hardware module
        /// </summary>
        /// <param name="handle">Specifies the module for which to return the instance name. See FindHardware and GetHardwareHandles.</param>
        /// <returns>instance name of hardware device</returns>
        public static string GetHardwareInstance(int handle)
        {
            // Unmanaged 256-byte buffer for the native string. The string is copied out before
            // FreeHGlobal, since the memory cannot be read after release. On failure that copied
            // text is discarded.
            IntPtr instance = Marshal.AllocHGlobal(0x100);
            ClockEvalError res = (ClockEvalError)_GetHardwareInstance(handle, instance);

            string value = Marshal.PtrToStringAnsi(instance);
            Marshal.FreeHGlobal(instance);

            if (res== ClockEvalError.SUCCESS)
            {
                return value;
            }

            throw res.Wrap("Could not get hardware instance name!");
        }

        /// <summary>
        /// Get full path of existing hardware module
        /// </summary>
        /// <param name="handle">Specifies the module for which to return the instance name. See FindHardware and GetHardwareHandles.</param>
        /// <returns>full serial path of hardware device</returns>
        public static string GetDeviceInstancePath(int handle)
        {
            // Takes the text after the last '-' in the instance name and parses it as an int; for
            // example, "abc-3" gives 3. A name without '-' is parsed whole, and non-numeric text
            // throws FormatException. This adds native calls for the instance name, vendor ID and
            // product ID before the path lookup.
            int instanceNumber = int.Parse(GetHardwareInstance(handle).Split(new char[] { '-' }).Last());
            IntPtr instance = Marshal.AllocHGlobal(0x100);
            ClockEvalError res = (ClockEvalError)_GetDeviceInstancePath(GetVendorID(handle),
                                                                        GetProductID(handle), 
                                                                        instanceNumber,
                                                                        instance, 
                                                                        0x100);

            // As in GetHardwareInstance, the text is copied before the buffer is freed, and the
            // result is checked only afterwards.
            string value = Marshal.PtrToStringAnsi(instance);
            Marshal.FreeHGlobal(instance);

            if (res == ClockEvalError.SUCCESS)
            {
                return value;
            }

            throw res.Wrap("Could not get hardware instance name!");
        }

        /// <summary>
        /// Get the firmware version of an specified hardware module
        /// </summary>
        /// <param name="handle">Specifies the module for which to return the version. See FindHardware and GetHardwareHandles.</param>
        public static Version GetFirmwareVersion(int handle)
        {
            int major = 0;
            int minor = 0;
            // Major and minor are filled by reference. Version's constructor throws
            // ArgumentOutOfRangeException if either comes back negative.
            ClockEvalError error =(ClockEvalError)_GetFirmwareVersion(handle, ref major, ref minor);
            if (error == ClockEvalError.SUCCESS)
                return new Version(major, minor);

            throw error.Wrap("Could not get Firmware Version!");
        }

        /// <summary>
        /// Get the usb speed of a device.
        /// </summary>
        /// <param name="handle">Specifies the module for which to return the speed. See FindHardware and GetHardwareHandles.</param>
        public static UsbSpeed GetUsbSpeed(int handle)
        {
            // A negative return is treated as failure and maps to Original. Any non-negative value
            // is cast directly, so values other than 0 and 1 yield an unnamed UsbSpeed.
            int value = _GetUsbSpeed(handle);

            if (value >= 0)
            {
                return (UsbSpeed)value;
            }

            return UsbSpeed.Original;
        }

        /// <summary>
        /// Returns the presence of hardware clock module.
        /// </summary>
        /// <param name="handle">Specifies the module for which to test.</param>
        /// <returns>true - connected. false - not connected</returns>
        public static bool IsConnected(int handle)
        {
            // Only an exact 1 counts as connected; 0, error values and anything else give false
            // without an exception.
            if (_IsConnected(handle) == 1)
                return true;

            return false;
        }

        /// <summary>
        /// Gets the state of the LED blinking
        /// </summary>
        /// <param name="handle">Specifies the module for which to perform the operation. See FindHardware and GetHardwareHandles.</param>
        public static bool GetLedBlink(int handle)
        {
            // Negative returns are read as failure and give false; of the non-negative values,
            // only 1 means blinking.
            int state = _GetLedBlink(handle);

            if (state >= 0)
            {
                return state == 1;
            }
            return false;
        }

        /// <summary>
        /// Sets the state of the LED blinking
        /// </summary>
        /// <param name="handle">Specifies the module for which to perform the operation. See FindHardware and GetHardwareHandles.</param>
        /// <param name="value">If true, turns on LED blinking; turns it off otherwise</param>
        public static void SetLedBlink(int handle, bool value)
        {
            // The bool crosses the native boundary as 1 or 0.
            ClockEvalError error = (ClockEvalError)_SetLedBlink(handle, value ? 1 : 0);
            if (error != ClockEvalError.SUCCESS)
                throw error.Wrap("Could not set LED blinking!");
        }

        /// <summary>
        /// Resets the hardware module
        /// </summary>
        /// <param name="handle">Specifies the module to reset. See FindHardware and GetHardwareHandles.</param>
        public static void Reset(int handle)
        {
            ClockEvalError error = (ClockEvalError)_Reset(handle);
            if (error != ClockEvalError.SUCCESS)
            {
                throw error.Wrap("Reset action returned an error");
            }
        }

        public static byte[] SpiRead(int handle, byte[] writeData, int readLength, bool fourWire)
        {
            // Both buffers are passed by their first element, so an empty writeData or a
            // readLength of 0 throws IndexOutOfRangeException before the native call. A negative
            // readLength throws when the array is created.
            byte[] readData = new byte[readLength];
            
            ClockEvalError error = (ClockEvalError)_SpiRead(handle, ref writeData[0], writeData.Length, 
            
                                                                    ref readData[0], 
                                                                    readLength, 
                                                                    fourWire ? 1 : 0);
            if (error == ClockEvalError.SUCCESS)
            {
                return readData;
            }

            throw error.Wrap("Spi Read failed");
        }

        public static void SpiWrite(int handle, byte[] writeData)
        {
            // writeData must hold at least one byte, and its full length is sent.
            ClockEvalError error = (ClockEvalError)_SpiWrite(handle, 
                                                                    ref writeData[0], 
                                                                    writeData.Length);

            if (error != ClockEvalError.SUCCESS)
            {
                throw error.Wrap("Spi Write failed");
            }
        }

        public static byte[] I2CRead(int handle, byte i2cAddress, byte[] writeData, int readLength)
        {
            byte[] readData = new byte[readLength];

            // Both writeData and readData need at least one element, so an empty writeData or a
            // readLength of 0 throws IndexOutOfRangeException first.
            ClockEvalError error = (ClockEvalError)_I2CRead(handle, 
                                                                    i2cAddress,
                                                                    ref writeData[0],
                                                                    ref readData[0], 
                                                                    readLength);
            if (error == ClockEvalError.SUCCESS)
            {
                return readData;
            }

            throw error.Wrap("I2c read failed");
        }

        public static void I2CWrite(int handle, byte i2cAddress, byte[] writeData)
        {
            ClockEvalError error = (ClockEvalError)_I2CWrite(handle,
                                                                    i2cAddress,
                                                                    ref writeData[0],
                                                                    writeData.Length);

            if (error != ClockEvalError.SUCCESS)
            {
                throw error.Wrap("I2c write failed");
            }
        }

        public static void I2CSetSpeed(int handle, int speed)
        {
            ClockEvalError error = (ClockEvalError)_I2CSetSpeed(handle, speed);

            if (error != ClockEvalError.SUCCESS)
            {
                throw error.Wrap("I2c set speed failed");
            }
        }

        public static byte[] I2CGetSpeed(int handle)
        {
            // The native call fills a single byte, which is returned wrapped in a one-element
            // array.
            byte[] speedData = new byte[1];

            ClockEvalError error = (ClockEvalError)_I2CGetSpeed(handle, ref speedData[0]);
            if (error == ClockEvalError.SUCCESS)
            {
                return speedData;
            }

            throw error.Wrap("I2c get speed failed");
        }

        public static byte[] I2CPing(int handle, byte i2cAddress)
        {
            // The one ping byte from the native side is returned as a one-element array, and only
            // when the status is SUCCESS.
            byte[] pingData = new byte[1];

            ClockEvalError error = (ClockEvalError)_I2CPing(handle,
                                                                        i2cAddress,
                                                                        ref pingData[0]);
            if (error == ClockEvalError.SUCCESS)
            {
                return pingData;
            }

            throw error.Wrap("I2c ping failed");
        }

        public static byte GetPortConfig(int handle, FX2IOPort port)
        {
            byte value = 0;
            // The port enum crosses as its integer value, 0 for PortA through 4 for PortE.
            ClockEvalError error = (ClockEvalError)_GetPortConfig(handle,
                                                                        (int)port,
                                                                        ref value);

            if (error == ClockEvalError.SUCCESS)
            {
                return value;
            }

            // The port is formatted by its enum name, for example "PortB".
            throw error.Wrap(String.Format("Get config for port {0} failed", port));
        }

        public static void SetPortConfig(int handle, FX2IOPort port, byte config)
        {
            ClockEvalError error = (ClockEvalError)_SetPortConfig(handle,
                                                                        (int)port,
                                                                        config);

            if (error != ClockEvalError.SUCCESS)
            {
                // The config is formatted in uppercase hex, so 0x1F appears as "0x1F" and 5 as
                // "0x5".
                throw error.Wrap(String.Format("Set config for port {0} failed for config 0x{1:X}", port,config));
            }
        }

        public static byte GetPortValue(int handle, FX2IOPort port)
        {
            byte value = 0;
            ClockEvalError error = (ClockEvalError)_GetPortValue(handle,
                                                                        (int)port,
                                                                    ref value);

            if (error == ClockEvalError.SUCCESS)
            {
                return value;
            }

            throw error.Wrap(String.Format("Get value for port {0} failed", port));
        }

        public static void SetPortValue(int handle, FX2IOPort port, byte value)
        {
            ClockEvalError error = (ClockEvalError)_SetPortValue(handle,
                                                                        (int)port,
                                                                        value);

            if (error != ClockEvalError.SUCCESS)
            {
                throw error.Wrap(String.Format("Error occurred setting Port {0} to value 0x{1:X}", port,value));
            }
        }

        public static byte[] GetEvbdInfo(int handle)
        {
            // Fixed 22-byte buffer whose size is passed as the capacity. Any length the native
            // side writes back is ignored, so all 22 bytes are returned even if fewer were filled.
            byte[] config = new byte[22];
            int length = config.Length;

            ClockEvalError error = (ClockEvalError)_GetEvbdInfo(handle,
                                                                        ref config[0],
                                                                    ref length);

            if (error != ClockEvalError.SUCCESS)
            {
                throw error.Wrap("Get Eval Board info failed");
            }

            return config;
        }

        public static string GetBoardID(int handle)
        {
            string B0ID = "";

            // Only a device whose vendor ID is 0x456 and product ID is 0xEE25 is queried; any
            // other device gets an empty string. This costs two native ID calls before the
            // board-info read.
            if ((GetVendorID(handle) == 0x456) && (GetProductID(handle) == 0xEE25))
            {
                byte[] boardInfo = GetEvbdInfo(handle);
                if (boardInfo != null)
                {
                    // Bytes 3 to 10 are joined from highest index to lowest, each as two uppercase
                    // hex digits, giving 16 characters. For example, bytes 3..10 = 01,02,...,08
                    // give "0807060504030201".
                    B0ID = boardInfo[10].ToString("X2") + boardInfo[9].ToString("X2") + boardInfo[8].ToString("X2") + boardInfo[7].ToString("X2") + boardInfo[6].ToString("X2") + boardInfo[5].ToString("X2") + boardInfo[4].ToString("X2") + boardInfo[3].ToString("X2");
                }
            }

            return B0ID;
        }

        public static void SetHostID(int handle, int HostID)
        {
            ClockEvalError error = (ClockEvalError) _SetHostID(handle, HostID);
            if (error != ClockEvalError.SUCCESS)
            {
                throw error.Wrap("Set host ID failed");
            }
        }

        public static int GetHostID(int handle)
        {
            // A failure returns -1 instead of throwing, so a host ID that really is -1 cannot be
            // told apart from an error.
            int HostID = -1;
            ClockEvalError error = (ClockEvalError)_GetHostID(handle, ref HostID);

            if (error != ClockEvalError.SUCCESS)
            {
                HostID = -1;
            }

            return HostID;
        }

        public static byte GetSPIConfig(int handle)
        {
            byte config = 0;
            ClockEvalError error = (ClockEvalError)_GetSPIConfig(handle, ref config);

            if (error != ClockEvalError.SUCCESS)
            {
                throw error.Wrap("Get Spi config failed");
            }

            return config;
        }

        public static void SetSPIConfig(int handle, byte value)
        {
            // The failing value is included in the exception message in hex, matching the other
            // setters.
            ClockEvalError error = (ClockEvalError)_SetSPIConfig(handle, value);

            if (error != ClockEvalError.SUCCESS)
            {
                throw error.Wrap(String.Format("Set SPI config failed for value 0x{0:X}", value));
            }
        }

        public static void SetClkConfig(int handle, byte value)
        { 
            ClockEvalError error = (ClockEvalError)_SetClkConfig(handle, value);
            if (error != ClockEvalError.SUCCESS)
            {
                throw error.Wrap(String.Format("Set Clock config failed for value 0x{0:X}", value));
            }
        }

        public static byte GetClkConfig(int handle)
        {
            byte value = 0;
            ClockEvalError error = (ClockEvalError)_GetClkConfig(handle, ref value);

            if (error != ClockEvalError.SUCCESS)
            {
                throw error.Wrap("Get clock config failed");
            }

            return value;
        }

        public static void DownloadFirmware(int handle, string filePath)
        {
            // The path is passed unchanged. A missing or bad firmware file is reported only
            // through the returned status code, which is then wrapped.
            ClockEvalError error = (ClockEvalError)_DownloadFirmware(handle, filePath);
            if (error != ClockEvalError.SUCCESS)
            {
                throw error.Wrap("Download Firmware failed");
            }
        }

        public static void SetAutoCSB(int handle, bool value)
        {
            // The bool is converted to byte 1 or 0 for the native call.
            byte val = 0;
            if(value)
            {
                val = 1;
            }
            else
            {
                val = 0;
            }

            ClockEvalError error = (ClockEvalError)_SetAutoCSB(handle, val);
            if (error != ClockEvalError.SUCCESS)
            {
                throw error.Wrap("Set Auto CSB failed");
            }
        }

        public static void SetCSBMask(int handle, byte value)
        {
            // The mask byte is passed unchanged, and any non-SUCCESS status throws.
            ClockEvalError error = (ClockEvalError)_SetCSBMask(handle, value);
            if (error != ClockEvalError.SUCCESS)
            {
                throw error.Wrap("Set CSB mask failed");
            }
        }
        #endregion
    }
}
