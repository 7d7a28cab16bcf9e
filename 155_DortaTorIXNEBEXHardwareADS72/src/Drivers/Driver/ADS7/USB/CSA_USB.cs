/*
 * Wraps board USB access over the native sdpApi1.CsaImports layer. Static members enumerate
 * devices and read descriptors, and instances, cached per device path by CreateOrGet, run control
 * transfers, bulk reads and writes, and framed commands. SDPCommand builds a 512-byte packet with
 * a 16-byte little-endian header, sends it and any payload through Write, then collects a
 * 512-byte-aligned reply through Read; SDP_I2C builds on it. Native calls are bracketed by DevLock
 * and DevUnlock, and buffers handed to native code are pinned with GCHandle. A static
 * CleanUpHandler binds the native device-event callback and forwards events to each instance.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;


namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7.USB
{
    /// <summary>
    /// Every instance method that touches the bulk endpoints or the pendingWrites queue takes
    /// lockObject. Monitor locks are reentrant, so SDPCommand can call Write and Read while already
    /// holding it without blocking itself.
    /// </summary>
    public class CSA_USB : IDisposable
    {
        /// <summary>
        /// Command codes sent in bytes 0 to 3 of the SDPCommand header, least significant byte
        /// first. Each GROUP value shares its upper bits with the commands listed after it; for
        /// example RALDAREN_SDP_CMD_I2C_TRANSFER, 0xCA000301, goes out as 01 03 00 CA.
        /// </summary>
        public enum sdp_Command : uint
        {
            RALDAREN_SDP_CMD_GROUP_BASE                           = 0xCA000000,      // Group base command
            RALDAREN_SDP_CMD_FLASH_LED                            = 0xCA000001,      // flash board LED (argument = count)
            RALDAREN_SDP_CMD_GET_FW_VERSION                       = 0xCA000002,      // get onboard firmware version
            RALDAREN_SDP_CMD_SDRAM_PROGRAM_BOOT                   = 0xCA000003,
            RALDAREN_SDP_CMD_READ_ID_EEPROMS                      = 0xCA000004,
            RALDAREN_SDP_CMD_RESET_BOARD                          = 0xCA000005,
            RALDAREN_SDP_CMD_READ_MAC_ADDRESS                     = 0xCA000006,
            RALDAREN_SDP_CMD_STOP_STREAM                          = 0xCA000007, // SYSTEM
            RALDAREN_SDP_CMD_GO_QUIET                             = 0xCA000008, // SYSTEM
            RALDAREN_SDP_CMD_GO_NORMAL                            = 0xCA000009, // SYSTEM

            RALDAREN_SDP_CMD_GROUP_I2C                            = 0xCA000300,      // Group base command
            RALDAREN_SDP_CMD_I2C_TRANSFER                         = 0xCA000301,

            RALDAREN_SDP_CMD_GROUP_GPIO                           = 0xCA000500,      // GPIO test
            RALDAREN_SDP_CMD_GPIO_CONFIG_OUTPUT                   = 0xCA000501,      // sets GPIO to output (argument:uint32[NumParams])
            RALDAREN_SDP_CMD_GPIO_CONFIG_INPUT                    = 0xCA000502,      // sets GPIO to input (argument:uint32[NumParams])
            RALDAREN_SDP_CMD_GPIO_BIT_SET                         = 0xCA000503,      // sets GPIO output high (argument:uint32[NumParams])
            RALDAREN_SDP_CMD_GPIO_BIT_CLEAR                       = 0xCA000504,      // sets GPIO output low (argument:uint32[NumParams])
            RALDAREN_SDP_CMD_GPIO_BIT_TOGGLE                      = 0xCA000505,      // (command:uint32)
            RALDAREN_SDP_CMD_GPIO_DATA_WRITE                      = 0xCA000506,      // (command:uint32, downData(for mask):uint32, downData(for data):uint32)
            RALDAREN_SDP_CMD_GPIO_DATA_READ                       = 0xCA000507,      // (command:uint32, upData:uint32)

            RALDAREN_SDP_CMD_GROUP_SPI                            = 0xCA000200,
            RALDAREN_SDP_CMD_SPI_TRANSFER                         = 0xCA000210,
            RALDAREN_SDP_CMD_SPI_EXTENDED_TRANSFER                = 0xCA000211,

            RALDAREN_SDP_CMD_GROUP_ASYNC_PAR                      = 0xCA000700,      // Group base command
            RALDAREN_SDP_CMD_ASYNC_PAR_WRITE                      = 0xCA000701,      // 16-bit async parallel write
            RALDAREN_SDP_CMD_ASYNC_PAR_READ                       = 0xCA000702,      // 16-bit async parallel read
            RALDAREN_SDP_CMD_ASYNC_PAR_WRITE_CNVT                 = 0xCA000703,
            RALDAREN_SDP_CMD_ASYNC_PAR_READ_CNVT                  = 0xCA000704,

            RALDAREN_SDP_CMD_GROUP_RESERVED                       = 0xCB000000,      // reserved group
            RALDAREN_SDP_CMD_PROGRAM_SDP_FLASH                    = 0xCB000003,
            RALDAREN_SDP_CMD_PROGRAM_OTP                          = 0xCB000005,
            RALDAREN_SDP_CMD_WRITE_OTP                            = 0xCB000006,
            RALDAREN_SDP_CMD_READ_CHIP_ID                         = 0xCB000007,
            RALDAREN_SDP_CMD_READ_BOARD_INFO                      = 0xCB000008,
            RALDAREN_SDP_CMD_READ_PBS                             = 0xCB000009,

            RALDAREN_SDP_CMD_GROUP_USER                           = 0xF8000000,    // Group base command
            RALDAREN_SDP_CMD_USER_GET_GUID                        = 0xF8000001,    // Read USB device GUID
            RALDAREN_SDP_CMD_USER_EXAMPLE_GET_USER_VERSION        = 0xF8000002,    // Get version for user code on DSP
            RALDAREN_SDP_CMD_USER_LCD_TEST                        = 0xF8000003,
            RALDAREN_SDP_CMD_USER_EXAMPLE_DATA_DOWN               = 0xF8000004,    // Send user defined data block down
            RALDAREN_SDP_CMD_USER_EXAMPLE_DATA_UP                 = 0xF8000005,    // Send user defined data block up
            RALDAREN_SDP_CMD_USER_EXAMPLE_DATA_DOWN_UP            = 0xF8000006,    // Send user defined data block up and down
            RALDAREN_SDP_CMD_CHECK_FMC_PSU_STATUS                 = 0xF8000018,
            RALDAREN_SDP_CMD_READ_CURRENTS                        = 0xF8000015,
            RALDAREN_SDP_CMD_READ_VOLTAGES                        = 0xF8000016,
            RALDAREN_SDP_CMD_COUNT_FAN_SPEED                      = 0xF8000017,
            RALDAREN_SDP_CMD_USER_GET_HW_VERSION                  = 0xF8000020,

            RALDAREN_SDP_CMD_GROUP_FPGA                           = 0xCA000800,      // FPGA group
            RALDAREN_SDP_CMD_DOWNLOAD_FPGA_FILE                   = 0xCA000801,
            RALDAREN_SDP_CMD_PROGRAM_FPGA                         = 0xCA000802,
            RALDAREN_SDP_CMD_RESET_FPGA                           = 0xCA000803,
            RALDAREN_SDP_CMD_ASYNC_FPGA_READ                      = 0xCA000804,
            RALDAREN_SDP_CMD_ASYNC_FPGA_WRITE                     = 0xCA000805,
            RALDAREN_SDP_CMD_FPGA_CONF_DONE_STATUS                = 0xCA000806,
            RALDAREN_SDP_CMD_FPGA_LOADER_INTO_FLASH               = 0xCA000807,
            RALDAREN_SDP_CMD_PROGRAM_FPGA_LOADER_FROM_FLASH       = 0xCA000808,
            RALDAREN_SDP_CMD_SET_FMC_VADJ                         = 0xCA000809
        };

        /// <summary>
        /// Selects the I2C port in SDP_I2C. On a device path containing PID_B62D the value sets the
        /// first two transfer parameters; otherwise FMC_P1, FMC_P2, PMU and MISC become the
        /// port-select bytes 0x01, 0x02, 0x04 and 0x08.
        /// </summary>
        public enum eSDP_I2C_Connector : uint
        {
            FMC_P1 = 0,
            FMC_P2 = 1,
            PMU = 2,
            MISC = 3
        };

        /// <summary>
        /// Process-wide bridge between the native device-event callback and the CSA_USB instances.
        /// One instance lives in the static cleanUpHandler field, so its constructor runs during
        /// static initialization of CSA_USB and its finalizer only when that object is collected.
        /// </summary>
        private class CleanUpHandler
        {
            /// <summary>
            /// Multicast list of per-instance handlers. Each CSA_USB constructor adds its
            /// handleEvents here, and while the list is null, events are dropped.
            /// </summary>
            public sdpApi1.DeviceEvent DeviceEventHandler;
            /// <summary>
            /// Holds the delegate given to BindDeviceEvent for as long as this object lives; a
            /// delegate used as a native callback has to stay reachable while native code may
            /// invoke it.
            /// </summary>
            private sdpApi1.DeviceEvent deviceEventHandler;

            public CleanUpHandler()
            {
                deviceEventHandler = handleEvents;
                sdpApi1.CsaImports.AddDeviceGuid(sdpApi1.CsaImports.DEFAULTGUID);
                sdpApi1.CsaImports.BindDeviceEvent(deviceEventHandler);
            }
            /// <summary>
            /// Unbinds the callback first so no further event reaches this handler while it is torn
            /// down, then releases the native layer through CleanUp.
            /// </summary>
            ~CleanUpHandler()
            {
                sdpApi1.CsaImports.BindDeviceEvent(null);
                sdpApi1.CsaImports.CleanUp();
            }
            /// <summary>
            /// Native callback target: forwards each event unchanged to whatever DeviceEventHandler
            /// list is current.
            /// </summary>
            private void handleEvents(int DevNum, sdpApi1.CsaDevEvt EventType)
            {
                if (DeviceEventHandler != null)
                {
                    DeviceEventHandler(DevNum, EventType);
                }
            }
        }

        /// <summary>
        /// A class to hold information for an asynchronous read or write.
        /// </summary>
        public class USBAsyncResult
        {
            public struct USBstate { public int Endpoint; };

            USBAsyncResult.USBstate internal_state = new USBAsyncResult.USBstate();

            public USBAsyncResult(int endpoint)
            {
                internal_state.Endpoint = endpoint;
            }

            /// <summary>
            /// Returns the USBstate struct boxed as object. Boxing copies the struct, so changes
            /// made through the returned value do not reach internal_state.
            /// </summary>
            public object AsyncState
            {
                get { return internal_state; }
            }
        }


        /// <summary>
        /// Device-path fragments for the two board revisions. SDP_I2C tests devicePath for the
        /// PID_B62D part of ADS7V2Desc; any other path, including one matching ADS7V1Desc, takes
        /// the port-select route.
        /// </summary>
        public static readonly string ADS7V1Desc = "VID_0456&PID_B62C";
        public static readonly string ADS7V2Desc = "VID_0456&PID_B62D"; 
        /// <summary>
        /// Compared with string.Equals in ListAllProductDescriptors, which needs an exact match, so
        /// the trailing '\0' is part of the expected ProductID text.
        /// </summary>
        public static readonly string EvalBoardPID = "28713\0"; //0x7029
        private static sdpApi1.DeviceEvent DeviceEventHandler;

        /// <summary>
        /// Key of this instance in csaUsbList and the path passed to every DevLock call made by
        /// instance members.
        /// </summary>
        private string devicePath = "";
        private System.EventHandler disconnect_event;

        /// <summary>
        /// Wait passed to DevLock by ControlOut, Write, Read, SerialNumber, Unlock and the Timeout
        /// setter. Assigning Timeout changes only the native transfer timeout, not this field.
        /// </summary>
        private int timeout = 1000;
        /// <summary>
        /// Endpoint numbers for bulk transfers. Both default to 1 and can be changed through
        /// BulkOutPipe and BulkInPipe.
        /// </summary>
        private int bulk_out_endpoint = 1;
        private int bulk_in_endpoint = 1;

        private object lockObject = new object();
        // Buffers of queued writes, pinned until their transfer is done.
        private Queue<GCHandle> pendingWrites = new Queue<GCHandle>();

        /// <summary>
        /// Private, so instances come only from CreateOrGet. Subscribes to the shared
        /// cleanUpHandler; as a static field, cleanUpHandler is initialized before this first read
        /// of it.
        /// </summary>
        private CSA_USB(string devicePath, System.EventHandler disconnectEvent)
        {
            this.devicePath = devicePath;
            disconnect_event = disconnectEvent;
            cleanUpHandler.DeviceEventHandler += new sdpApi1.DeviceEvent(handleEvents);
        }

        /// <summary>
        /// Returns the cached instance for devicePath, or creates and stores one. The
        /// disconnectEvent argument is only taken when the entry is created; a later call with the
        /// same path returns the first instance unchanged. Remove drops the entry, so the next call
        /// builds a new instance.
        /// </summary>
        public static CSA_USB CreateOrGet(string devicePath, System.EventHandler  disconnectEvent)
        {
            CSA_USB usb = null;
            string key = devicePath;
            if (!csaUsbList.TryGetValue(key, out usb))
            {
                usb = new CSA_USB(key, disconnectEvent);
                csaUsbList.Add(key, usb);
            }
            return usb;
        }

        public void handleEvents(int DevNum, sdpApi1.CsaDevEvt EventType)
        {
            if (EventType == sdpApi1.CsaDevEvt.Detach)
            {
                return;
            }
        }

        /// <summary>
        /// Init the SDP driver.
        /// </summary>
        public static void Init()
        {
            // Registers one fixed device GUID with the native layer. Any exception from
            // AddDeviceGuid is replaced by a generic message, while a returned error code other
            // than Success is reported with its name.
            sdpApi1.SdpErr errVal;
            try
            {
                Guid auMyDevGuid = new Guid("{7EE362C2-A453-4976-A14A-0C6A801AD21C}");
                byte[] tempArray = auMyDevGuid.ToByteArray();
                errVal = sdpApi1.CsaImports.AddDeviceGuid(tempArray);
            }
            catch (Exception)
            {
                throw new Exception("Could not AddDeviceGuid");
            }
            if (errVal != sdpApi1.SdpErr.Success)
            {
                throw new System.Exception("CsaErr: " + errVal.ToString());
            }
        }
        /// <summary>
        /// lists all device paths supported
        /// </summary>
        /// <exception cref="System.Exception" />
        public static string[] ListAllDevices()
        {
            // Enumerates native device numbers and returns the DevicePath of each device not
            // reported as blacklisted. A device that vanishes between enumeration and query, seen
            // as DeviceNotFound at any step, is skipped; any other error aborts the whole listing
            // with an exception.
            sdpApi1.SdpErr errVal = sdpApi1.SdpErr.Success;

            // now see the devices thaat are supported
            int[] deviceNumber = new int[255];
            int actualNumberOfDevices = 0;
            // Asks for at most 255 device numbers, the length of deviceNumber; only the first
            // actualNumberOfDevices entries are read afterwards.
            errVal = sdpApi1.CsaImports.ListAllDevices(deviceNumber, deviceNumber.Length, out actualNumberOfDevices);
            if (errVal != sdpApi1.SdpErr.Success)
            {
                throw new System.Exception("CsaErr: " + errVal.ToString());
            }
            List<string> returnList = new List<string>();
            for (int i = 0; i < actualNumberOfDevices; i++)
            {
                string isBlackListed = "";
                // Each query locks the device only around GetDevInfo. If DevLock fails, errVal
                // holds the lock error, which the checks below treat like a query error.
                errVal = sdpApi1.CsaImports.DevLock(deviceNumber[i], 1000);
                if (errVal == sdpApi1.SdpErr.Success)
                {
                    errVal = sdpApi1.CsaImports.GetDevInfo(deviceNumber[i], sdpApi1.CsaDevInfo.IsBlacklisted, out isBlackListed);
                    sdpApi1.CsaImports.DevUnlock(deviceNumber[i]);
                }
                if (errVal != sdpApi1.SdpErr.DeviceNotFound)
                {
                    // Past this check the query succeeded. The else branch parses the
                    // IsBlacklisted text with Convert.ToBoolean, which accepts only True or False
                    // in any letter case and throws FormatException for other text.
                    if (errVal != sdpApi1.SdpErr.Success)
                    {
                        throw new System.Exception("CsaErr: " + errVal.ToString());
                    }
                    else if (!Convert.ToBoolean(isBlackListed))
                    {
                        // if not blacklisted then get the device path that it is actually supporting
                        errVal = sdpApi1.CsaImports.DevLock(deviceNumber[i], 1000);
                        if (errVal == sdpApi1.SdpErr.Success)
                        {
                            // isBlackListed is reused here to receive the device path, which is
                            // what gets added to the result.
                            errVal = sdpApi1.CsaImports.GetDevInfo(deviceNumber[i], sdpApi1.CsaDevInfo.DevicePath, out isBlackListed);
                            sdpApi1.CsaImports.DevUnlock(deviceNumber[i]);
                        }

                        if (errVal == sdpApi1.SdpErr.Success)
                        {
                            returnList.Add(isBlackListed);
                        }
                        else if (errVal != sdpApi1.SdpErr.DeviceNotFound)
                        {
                            throw new System.Exception("CsaErr: " + errVal.ToString());
                        }
                    }
                }
            }
            return returnList.ToArray();
        }

        /// <summary>
        /// Lists the product descriptions of devices whose ProductID equals EvalBoardPID. Devices
        /// that cannot be locked are skipped, and each locked device is unlocked after its queries.
        /// </summary>
        public static string[] ListAllProductDescriptors()
        {
            sdpApi1.SdpErr errVal = sdpApi1.SdpErr.Success;

            // now see the devices thaat are supported
            int[] deviceNumber = new int[255];
            int actualNumberOfDevices = 0;
            errVal = sdpApi1.CsaImports.ListAllDevices(deviceNumber, deviceNumber.Length, out actualNumberOfDevices);
            if (errVal != sdpApi1.SdpErr.Success)
            {
                throw new System.Exception("CsaErr: " + errVal.ToString());
            }
            List<string> returnList = new List<string>();
            for (int i = 0; i < actualNumberOfDevices; i++)
            {
                string isBlackListed = "";
                errVal = sdpApi1.CsaImports.DevLock(deviceNumber[i], 1000);
                if (errVal != sdpApi1.SdpErr.Success)
                    continue;
                errVal = sdpApi1.CsaImports.GetDevInfo(deviceNumber[i], sdpApi1.CsaDevInfo.ProductID, out isBlackListed);
                // On a match the ProductDesc text is read, and '\0' characters at either end are
                // trimmed before it is added.
                if (isBlackListed.Equals(CSA_USB.EvalBoardPID))
                {
                    errVal = sdpApi1.CsaImports.GetDevInfo(deviceNumber[i], sdpApi1.CsaDevInfo.ProductDesc, out isBlackListed);
                    returnList.Add(isBlackListed.Trim('\0'));
                }
                sdpApi1.CsaImports.DevUnlock(deviceNumber[i]);
            }
            return returnList.ToArray();
        }

        public static void CleanUp()
        {
        }

        /// <summary>
        /// Retrieves the serial number from an evaluation board.
        /// </summary>
        /// <param name="devPath">The Device Path from the ListAllDevices function.</param>
        /// <exception cref="System.Exception" />
        public static string GetSerialNumber(string devPath)
        {
            // Reads the serial string from the device at devPath, holding a device lock across
            // both ControlIn calls; ControlIn takes and releases its own lock on the same path
            // inside this one.
            string serialNumber = "";

            int devIndex;
            sdpApi1.SdpErr errVal = sdpApi1.CsaImports.DevLock(devPath, out devIndex, 1000);
            if (errVal != sdpApi1.SdpErr.Success)
            {
                throw new System.Exception("CsaErr: " + errVal.ToString());
            }

            try
            {
                // Two-step read: the first request asks for 2 bytes, and the first byte of that
                // reply is used as the full length for the second request. For example, a first
                // byte of 18 fetches 18 bytes.
                byte[] bytesReceived = ControlIn(devPath, 0x80, 6, 0x303, (ushort)0, 2);
                bytesReceived = ControlIn(devPath, 0x80, 6, 0x303, (ushort)0, bytesReceived[0]);
                // The reply bytes are decoded as UTF-16 little-endian, and Substring(1) drops the
                // first decoded character, which is built from the first two reply bytes. Eighteen
                // bytes thus give nine characters and an eight-character serial.
                serialNumber = System.Text.Encoding.Unicode.GetString(bytesReceived).Substring(1);
                if (errVal != sdpApi1.SdpErr.Success)
                {
                    throw new System.Exception("CsaErr: " + errVal.ToString());
                }
            }
            finally
            {
                sdpApi1.CsaImports.DevUnlock(devIndex);
            }

            return serialNumber;
        }

        /// <summary>
        /// Read data from a usb device.
        /// </summary>
        /// <param name="devPath">The Device Path from ListAllDevices.</param>
        /// <param name="requestType">The request type.</param>
        /// <param name="request">The request.</param>
        /// <param name="wValue">The value associated with the request.</param>
        /// <param name="wIndex">The index associated with the request.</param>
        /// <param name="length">The length of</param>
        public static byte[] ControlIn(string devPath, short requestType, short request, ushort wValue, ushort wIndex, short length)
        {
            sdpApi1.SdpErr errVal;
            int devIndex = -1;
            // Scratch buffer of 512 uints (2048 bytes), pinned so the native transfer can write
            // through its address; length has to fit within it.
            uint[] tBytes = new uint[512];
            GCHandle pinnedBuffer = new GCHandle();
            int byteTXCount = 0;
            pinnedBuffer = GCHandle.Alloc(tBytes, GCHandleType.Pinned);

            try
            {
                errVal = sdpApi1.CsaImports.DevLock(devPath, out devIndex, 1000);
                if (errVal != sdpApi1.SdpErr.Success)
                {
                    throw new System.Exception(errVal.ToString());
                }
                // Get USB descriptor to get serial number
                errVal = sdpApi1.CsaImports.ControlTransfer(devIndex,
                                                            (byte)requestType,
                                                            (byte)request,
                                                            wValue,
                                                            (ushort)wIndex,
                                                            pinnedBuffer.AddrOfPinnedObject(),
                                                            length,
                                                            out byteTXCount);
                if (errVal != sdpApi1.SdpErr.Success)
                {
                    throw new System.Exception(errVal.ToString());
                }
            }
            finally
            {
                // The finally releases the device and unpins the buffer whether or not the
                // transfer succeeded.
                sdpApi1.CsaImports.DevUnlock(devIndex);
                pinnedBuffer.Free();
            }

            byte[] buffer = new byte[byteTXCount];
            int j = 0;
            // Unpacks the received words least significant byte first: byte i comes from bits (i %
            // 4) * 8 upward of word j, and j advances after every fourth byte. With tBytes[0] =
            // 0x44332211, bytes 0 to 3 are 0x11, 0x22, 0x33, 0x44.
            for (int i = 0; i < byteTXCount; i++)
            {
                buffer[i] = (byte)(((tBytes[j] >> ((byte)(i % 4) * 8)) & 0x000000FF));
                if (i % 4 == 3) j++;
            }
            return buffer;
        }

        #region Instance Methods
        /// <summary>
        /// Read data from a usb device.
        /// </summary>
        /// <param name="requestType">The request type.</param>
        /// <param name="request">The request.</param>
        /// <param name="wValue">The value associated with the request.</param>
        /// <param name="wIndex">The index associated with the request.</param>
        /// <param name="length">The length of</param>
        public byte[] ControlIn(short requestType, short request, ushort wValue, ushort wIndex, short length)
        {
            // Same transfer and unpacking as the static ControlIn, but locks this instance's
            // devicePath, still with a fixed DevLock wait of 1000 rather than the timeout field.
            sdpApi1.SdpErr errVal;
            int devIndex = -1;
            uint[] tBytes = new uint[512];
            GCHandle pinnedBuffer = new GCHandle();
            int byteTXCount = 0;
            pinnedBuffer = GCHandle.Alloc(tBytes, GCHandleType.Pinned);

            try
            {
                errVal = sdpApi1.CsaImports.DevLock(devicePath, out devIndex, 1000);
                if (errVal != sdpApi1.SdpErr.Success)
                {
                    throw new System.Exception(errVal.ToString());
                }
                // Get USB descriptor to get serial number
                errVal = sdpApi1.CsaImports.ControlTransfer(devIndex,
                                                            (byte)requestType,
                                                            (byte)request,
                                                            wValue,
                                                            (ushort)wIndex,
                                                            pinnedBuffer.AddrOfPinnedObject(),
                                                            length,
                                                            out byteTXCount);
                if (errVal != sdpApi1.SdpErr.Success)
                {
                    throw new System.Exception(errVal.ToString());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                sdpApi1.CsaImports.DevUnlock(devIndex);
                pinnedBuffer.Free();
            }

            byte[] buffer = new byte[byteTXCount];
            int j = 0;
            for (int i = 0; i < byteTXCount; i++)
            {
                buffer[i] = (byte)(((tBytes[j] >> ((byte)(i % 4) * 8)) & 0x000000FF));
                if (i % 4 == 3) j++;
            }
            return buffer;
        }

        /// <summary>
        /// Sends a control request with no data stage. The length passed is 0, and the pinned
        /// 2048-byte buffer only supplies an address.
        /// </summary>
        public void ControlOut(short requestType, short request, ushort wValue, ushort wIndex)
        {
            sdpApi1.SdpErr errVal;
            int devIndex = -1;
            uint[] tBytes = new uint[512];
            GCHandle pinnedBuffer = new GCHandle();
            int byteTXCount = 0;
            pinnedBuffer = GCHandle.Alloc(tBytes, GCHandleType.Pinned);

            try
            {
                errVal = sdpApi1.CsaImports.DevLock(devicePath, out devIndex, timeout);
                if (errVal != sdpApi1.SdpErr.Success)
                {
                    throw new System.Exception(errVal.ToString());
                }
                errVal = sdpApi1.CsaImports.ControlTransfer(devIndex,
                                                            (byte)requestType,
                                                            (byte)request,
                                                            wValue,
                                                            (ushort)wIndex,
                                                            pinnedBuffer.AddrOfPinnedObject(),
                                                            0,
                                                            out byteTXCount);
                if (errVal != sdpApi1.SdpErr.Success)
                {
                    throw new System.Exception(errVal.ToString());
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                sdpApi1.CsaImports.DevUnlock(devIndex);
                pinnedBuffer.Free();
            }
        }

        /// <summary>
        /// Sends data in the control request's data stage. Unlike ControlIn, the caller's byte
        /// array is pinned and passed directly, with data.Length as the length, so no word packing
        /// takes place.
        /// </summary>
        public void ControlOut(short requestType, short request, ushort wValue, ushort wIndex, byte[] data)
        {
            sdpApi1.SdpErr errVal;
            int devIndex = -1;
            GCHandle pinnedBuffer = new GCHandle();
            int byteTXCount = 0;
            pinnedBuffer = GCHandle.Alloc(data, GCHandleType.Pinned);

            errVal = sdpApi1.CsaImports.DevLock(devicePath, out devIndex, timeout);
            try
            {

                errVal = sdpApi1.CsaImports.ControlTransfer(devIndex,
                                                            (byte)requestType,
                                                            (byte)request,
                                                            wValue,
                                                            (ushort)wIndex,
                                                            pinnedBuffer.AddrOfPinnedObject(),
                                                            data.Length,
                                                            out byteTXCount);
                if (errVal != sdpApi1.SdpErr.Success)
                {
                    throw new System.Exception(errVal.ToString());
                }
            }
            catch(Exception)
            { 

            }
            finally
            {
                sdpApi1.CsaImports.DevUnlock(devIndex);
                pinnedBuffer.Free();
            }
        }


        #region Instance Properties
        /// <summary>
        /// Write-only. Locks the device and sets the native transfer timeout on the current bulk
        /// out and bulk in endpoints, so BulkOutPipe and BulkInPipe need to be set first for the
        /// value to reach the right endpoints; with the defaults, both are endpoint 1 and the same
        /// endpoint is set twice.
        /// </summary>
        public int Timeout
        {
            set
            {
                int devIndex;
                sdpApi1.SdpErr errVal = sdpApi1.CsaImports.DevLock(devicePath, out devIndex, timeout);
                if (errVal != sdpApi1.SdpErr.Success)
                {
                    throw new System.Exception("CsaErr: " + errVal.ToString());
                }
                sdpApi1.CsaImports.SetXferTimeout(devIndex, bulk_out_endpoint, value);
                sdpApi1.CsaImports.SetXferTimeout(devIndex, bulk_in_endpoint, value);
                sdpApi1.CsaImports.DevUnlock(devIndex);
            }
        }
        public int BulkOutPipe
        {
            set
            {
                bulk_out_endpoint = value;
            }
        }
        public int BulkInPipe
        {
            set
            {
                bulk_in_endpoint = value;
            }
        }
        #endregion
        /// <summary>
        /// Synchronous bulk write of all of data. The bytes are packed into a uint array, pinned,
        /// sent with XferOut on bulk_out_endpoint, and unpinned before any error is raised; a
        /// failed transfer, or fewer bytes sent than data.Length, throws.
        /// </summary>
        public void Write(byte[] data)
        {
#region Error Handling
            lock (lockObject)
            {
                sdpApi1.SdpErr errVal;
                GCHandle pinnedBuffer = new GCHandle();
                IntPtr pBuffer;
                int devIndex;
                int byteTXCount = 0;

                // Code to convert bytes into uint without pointers
                uint[] tBytes = new uint[Math.Max(128, (int)Math.Ceiling((double)data.Length / 4))];
                // Packs four bytes per word, least significant first, into a buffer of at least
                // 128 words (512 bytes), even for short data. For data {0x11, 0x22, 0x33, 0x44,
                // 0x55}, tBytes[0] = 0x44332211 and tBytes[1] = 0x55; only data.Length bytes are
                // transferred.
                for (int i = 0; i < data.Length; i++)
                {
                    tBytes[i / 4] |= (uint)(data[i] << ((i & 0x03) * 8));
                }
                pinnedBuffer = GCHandle.Alloc(tBytes, GCHandleType.Pinned);
                pBuffer = pinnedBuffer.AddrOfPinnedObject();

                sdpApi1.CsaImports.DevLock(devicePath, out devIndex, timeout);
                errVal = sdpApi1.CsaImports.XferOut(
                                devIndex,
                                bulk_out_endpoint,
                                pBuffer,
                                data.Length,
                                out byteTXCount);
                sdpApi1.CsaImports.DevUnlock(devIndex);
                pinnedBuffer.Free();

                if (errVal != sdpApi1.SdpErr.Success)
                {
                    throw new Exception("Write error: " + errVal.ToString());
                }
                if (byteTXCount < data.Length)
                {
                    throw new Exception("Only transferred " + byteTXCount.ToString() + " out of " + data.Length.ToString() + " bytes");
                }
            }
#endregion
        }

        /// <summary>
        /// Starts an asynchronous bulk write of count bytes from buffer at offset, on device number
        /// devNum rather than on devicePath. The bytes are packed as in Write, the pinned buffer is
        /// queued in pendingWrites, and the returned AsyncXferInfo names the device and endpoint
        /// for EndWrite. offset + count must lie within buffer, or the copy throws
        /// IndexOutOfRangeException.
        /// </summary>
        public AsyncXferInfo BeginWrite(byte[] buffer, int offset, int count, int devNum)
        {
            sdpApi1.SdpErr errVal;
            GCHandle pinnedBuffer = new GCHandle();
            byte[] destBuffer = null;
            IntPtr pBuffer;
            int byteTXCount = 0;

#region Copy To Native Array
            // Code to convert bytes into uint without pointers
            uint[] tBytes = new uint[Math.Max(128, (int)Math.Ceiling((double)count / 4))];
            for (int i = 0; i < count; i++)
            {
                tBytes[i / 4] |= (uint)(buffer[i + offset] << ((i & 0x03) * 8));
            }
            // Pin native buffer
            pinnedBuffer = GCHandle.Alloc(tBytes, GCHandleType.Pinned);
            try
            {
#region lock Send 
            lock (lockObject)
            {
                    pBuffer = pinnedBuffer.AddrOfPinnedObject();

                    errVal = sdpApi1.CsaImports.StartXferOut(
                                    devNum,
                                    bulk_out_endpoint,
                                    pBuffer,
                                    count);
                    // When the native queue is full, waits for one queued transfer to finish,
                    // unpins the oldest pending buffer and retries once; a second failure other
                    // than NoXferPending throws. NoXferPending is accepted as a successful start
                    // on both attempts.
                    if (errVal == sdpApi1.SdpErr.XferQueueFull)
                    {
                        // custom example. assumes we cannot queue more than 1 transfer
                        // and that if we wait, data will become available
                        errVal = sdpApi1.CsaImports.WaitXferOut(devNum, bulk_out_endpoint, 1000, out byteTXCount);
                        if (errVal != sdpApi1.SdpErr.Success)
                        {
                            throw new Exception("StartXferOut Error with WaitXferOut: " + errVal.ToString() + " " +
                                                sdpApi1.CsaImports.GetErrorString(errVal));
                        }
                        // The oldest queued write is done, so its buffer is released.
                        if (pendingWrites.Count > 0)
                        {
                            pendingWrites.Dequeue().Free();
                        }
                        errVal = sdpApi1.CsaImports.StartXferOut(
                                        devNum,
                                        bulk_out_endpoint,
                                        pBuffer,
                                        count);
                        if ((errVal != sdpApi1.SdpErr.Success) && (errVal != sdpApi1.SdpErr.NoXferPending))
                        {
                            throw new Exception("StartXferOut Error after WaitXferOut: " + errVal.ToString() + " " +
                                                sdpApi1.CsaImports.GetErrorString(errVal));
                        }
                    }
                    else if ((errVal != sdpApi1.SdpErr.Success) && (errVal != sdpApi1.SdpErr.NoXferPending))
                    {
                        throw new Exception("StartXferOut Error: " + errVal.ToString() + " " +
                                            sdpApi1.CsaImports.GetErrorString(errVal));
                    }
                    // The queued transfer reads from the buffer, so it stays pinned until it is done.
                    pendingWrites.Enqueue(pinnedBuffer);
                }
#endregion
            }
            catch (Exception)
            {
                // An exception reaching here was raised before the buffer was queued, so the
                // buffer is unpinned before the exception is rethrown.
                pinnedBuffer.Free();
                throw;
            }
#endregion
            tBytes = null;
            GC.Collect();
            // tBytes stays reachable through the pinned handle held in pendingWrites, so the
            // transfer keeps its data even after the local is cleared.
            AsyncXferInfo returnVal = new AsyncXferInfo();
            returnVal.devNum = devNum;
            returnVal.endpoint = bulk_out_endpoint;
            return returnVal;
        }


        /// <summary>
        /// Waits in 1000 ms steps until the endpoint reports NoXferPending, then releases the
        /// buffers of the writes. Any other non-Success result throws.
        /// </summary>
        public void EndWrite(AsyncXferInfo devInfo)
        {
            int byteTXCount = 0;
            sdpApi1.SdpErr errVal = sdpApi1.CsaImports.WaitXferOut(devInfo.devNum, devInfo.endpoint, 1000, out byteTXCount);
            while (errVal != sdpApi1.SdpErr.NoXferPending) // loop until there is no more data available
            {
                if ((errVal != sdpApi1.SdpErr.Success) && (errVal != sdpApi1.SdpErr.NoXferPending))
                {
                    throw new Exception(errVal.ToString());
                }
                errVal = sdpApi1.CsaImports.WaitXferOut(devInfo.devNum, devInfo.endpoint, 1000, out byteTXCount);
            }
            // Takes lockObject, which BeginWrite also holds while it enqueues and dequeues, so the
            // queue is never changed from two threads at once.
            lock (lockObject)
            {
                while (pendingWrites.Count > 0)
                {
                    pendingWrites.Dequeue().Free();
                }
            }
        }

        /// <summary>
        /// Synchronous bulk read of count bytes. A new byte array is pinned and filled directly,
        /// without word unpacking; the returned array always has count bytes, and any bytes past
        /// byteTXCount keep their zero value.
        /// </summary>
        public byte[] Read(uint count)
        {
#region Error Handling
            lock (lockObject)
            {
                sdpApi1.SdpErr errVal;
                GCHandle pinnedBuffer = new GCHandle();
                IntPtr pBuffer;
                int devIndex;
                int byteTXCount = 0;

                byte[] buf = new byte[count];

                pinnedBuffer = GCHandle.Alloc(buf, GCHandleType.Pinned);
                pBuffer = pinnedBuffer.AddrOfPinnedObject();

                sdpApi1.CsaImports.DevLock(devicePath, out devIndex, timeout);
                errVal = sdpApi1.CsaImports.XferIn(
                    devIndex,
                    bulk_in_endpoint,
                    pBuffer,
                    (int)count,
                    out byteTXCount);

                sdpApi1.CsaImports.DevUnlock(devIndex);
                pinnedBuffer.Free();

                if (errVal != sdpApi1.SdpErr.Success)
                {
                    throw new Exception("Read error: " + errVal.ToString());
                }

                return buf;
            }
#endregion

        }

        /// <summary>
        /// Instance form of GetSerialNumber, using this devicePath and the instance ControlIn, with
        /// the same two-step length-then-body read and the same Substring(1) on the decoded text.
        /// </summary>
        public string SerialNumber
        {
            get
            {

                string serialNumber = "";

                int devIndex;
                sdpApi1.SdpErr errVal = sdpApi1.CsaImports.DevLock(devicePath, out devIndex, timeout);
                if (errVal != sdpApi1.SdpErr.Success)
                {
                    throw new System.Exception("CsaErr: " + errVal.ToString());
                }

                try
                {
                    byte[] bytesReceived = this.ControlIn(0x80, 6, 0x303, (ushort)0, 2);
                    bytesReceived = this.ControlIn(0x80, 6, 0x303, (ushort)0, bytesReceived[0]);
                    serialNumber = System.Text.Encoding.Unicode.GetString(bytesReceived).Substring(1);
                
                    if (errVal != sdpApi1.SdpErr.Success)
                    {
                        throw new System.Exception("CsaErr: " + errVal.ToString());
                    }
                }
                finally
                {
                    sdpApi1.CsaImports.DevUnlock(devIndex);
                }

                return serialNumber;
            }
        }

        public string DevicePath
        {
            get { return devicePath; }
        }

        public bool Lock()
        {
            return Lock(10000);
        }

        /// <summary>
        /// Returns true when DevLock succeeds. The device index is not kept, so Unlock looks it up
        /// again from the path.
        /// </summary>
        public bool Lock(int timeout)
        {
            int devIndex;
            sdpApi1.SdpErr errVal = sdpApi1.CsaImports.DevLock(devicePath, out devIndex, timeout);
            return (errVal == sdpApi1.SdpErr.Success);
        }

        /// <summary>
        /// DevLock is used here to look up the device index for devicePath. DevUnlock then runs
        /// twice, pairing one release with this call and one with the earlier Lock, which is how
        /// SDPCommand uses it.
        /// </summary>
        public void Unlock()
        {
            int devIndex;
            sdpApi1.CsaImports.DevLock(devicePath, out devIndex, timeout);
            sdpApi1.CsaImports.DevUnlock(devIndex);
            sdpApi1.CsaImports.DevUnlock(devIndex);
        }

        /// <summary>
        /// Removes this instance's entry from csaUsbList when present, so the next CreateOrGet for
        /// the same path builds a new instance.
        /// </summary>
        public void Remove()
        {
            CSA_USB temp = null;
            if(csaUsbList.TryGetValue(devicePath, out temp))
            {
                csaUsbList.Remove(devicePath);
        }
        }

        /// <summary>
        /// Convenience overloads that send no parameters and no payload, or parameters only.
        /// </summary>
        public byte[] SDPCommand(sdp_Command Command, uint DownByteCount, uint UpByteCount,
                         bool ExpectResponse)
        {
            return SDPCommand(Command, DownByteCount, UpByteCount, ExpectResponse, 0, null, null);
        }

        public byte[] SDPCommand(sdp_Command Command, uint DownByteCount, uint UpByteCount,
                                 bool ExpectResponse, uint NumParam, uint[] ParamArray)
        {
            return SDPCommand(Command, DownByteCount, UpByteCount, ExpectResponse, NumParam, ParamArray, null);
        }

        /// <summary>
        /// Sends one framed command and optionally reads its reply, all under lockObject and
        /// between Lock and Unlock on the device. Returns null when ExpectResponse is false;
        /// otherwise returns at least 512 bytes, rounded up to a multiple of 512.
        /// </summary>
        public byte[] SDPCommand(sdp_Command Command, uint DownByteCount, uint UpByteCount, 
                                 bool ExpectResponse, uint NumParam, uint[] ParamArray, byte[] DownBytes)
        {
#region Lock
            lock (lockObject)
            {
                byte[] FullBuffer = new Byte[512];
                uint LocalCommand = (uint)Command;

                // Header layout, each field four bytes least significant first: bytes 0 to 3
                // Command, 4 to 7 DownByteCount, 8 to 11 UpByteCount, 12 to 15 NumParam. For
                // DownByteCount 5, bytes 4 to 7 are 05 00 00 00.
                FullBuffer[0] = (byte)(LocalCommand);
                FullBuffer[1] = (byte)(LocalCommand >> 8);
                FullBuffer[2] = (byte)(LocalCommand >> 16);
                FullBuffer[3] = (byte)(LocalCommand >> 24);
                FullBuffer[4] = (byte)(DownByteCount);
                FullBuffer[5] = (byte)(DownByteCount >> 8);
                FullBuffer[6] = (byte)(DownByteCount >> 16);
                FullBuffer[7] = (byte)(DownByteCount >> 24);
                FullBuffer[8] = (byte)(UpByteCount);
                FullBuffer[9] = (byte)(UpByteCount >> 8);
                FullBuffer[10] = (byte)(UpByteCount >> 16);
                FullBuffer[11] = (byte)(UpByteCount >> 24);
                FullBuffer[12] = (byte)NumParam;
                FullBuffer[13] = (byte)(NumParam >> 8);
                FullBuffer[14] = (byte)(NumParam >> 16);
                FullBuffer[15] = (byte)(NumParam >> 24);

                int CurrentIndex = 16;

                // Parameters follow at byte 16, four bytes each, so the 512-byte packet holds at
                // most 124 of them, and NumParam must not exceed ParamArray.Length. When
                // ParamArray is null, NumParam is still sent in the header but no parameter bytes
                // are written.
                if (ParamArray != null)
                {
                    for (int i = 0; i < NumParam; i++)
                    {
                        FullBuffer[CurrentIndex++] = (byte)(ParamArray[i]);
                        FullBuffer[CurrentIndex++] = (byte)(ParamArray[i] >> 8);
                        FullBuffer[CurrentIndex++] = (byte)(ParamArray[i] >> 16);
                        FullBuffer[CurrentIndex++] = (byte)(ParamArray[i] >> 24);
                    }
                }

                byte[] ReadBuffer = null;
                try
                {
                    // Holds the device lock across the header write, the payload write and the
                    // reply read; the finally releases it with Unlock even when a transfer throws.
                    Lock();
                    Write(FullBuffer);

                    // A payload of up to 512 bytes is copied into a fresh zero-filled 512-byte
                    // packet, so a full packet is always sent, and DownBytes must then hold at
                    // least DownByteCount bytes. A larger payload is written as given, sending all
                    // of DownBytes rather than DownByteCount bytes.
                    if ((DownBytes != null) && (DownByteCount > 0))
                    {
                        if (DownByteCount <= 512)
                        {
                            FullBuffer = new Byte[512];
                            for (int i = 0; i < DownByteCount; i++)
                            {
                                FullBuffer[i] = DownBytes[i];
                            }
                            Write(FullBuffer);
                        }
                        else
                        {
                            Write(DownBytes);
                        }
                    }

                    ReadBuffer = null;
                    if (ExpectResponse)
                    {
                        // Replies are read in whole 512-byte units. For UpByteCount 1000, 1000 /
                        // 512 = 1.95 rounds up to 2, so 1024 bytes are read; for any count up to
                        // 512, exactly 512 bytes are read.
                        if (UpByteCount <= 512)
                        {
                            ReadBuffer = Read((uint)512);    //Set Boundaries
                        }
                        else
                        {
                            uint readByteCount = (uint)Math.Ceiling((float)UpByteCount / (double)512) * 512;
                            ReadBuffer = Read(readByteCount);    //Set Boundaries
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    Unlock();
                }
                return ReadBuffer;
            }
#endregion
        }

        /// <summary>
        /// Overloads for a read-only transfer, with or without RepeatedStart.
        /// </summary>
        public byte[] SDP_I2C(eSDP_I2C_Connector Connector, uint SlaveAddress, uint ReadCount)
        {
            return SDP_I2C(Connector, SlaveAddress, ReadCount, false, null);
        }

        public byte[] SDP_I2C(eSDP_I2C_Connector Connector, uint SlaveAddress, uint ReadCount, bool RepeatedStart)
        {
            return SDP_I2C(Connector, SlaveAddress, ReadCount, RepeatedStart, null);
        }

        /// <summary>
        /// Runs one I2C transfer through RALDAREN_SDP_CMD_I2C_TRANSFER, writing WriteData and
        /// reading ReadCount bytes, and returns those bytes, or null when the reply's status byte
        /// is 0x01 or 0x02. The parameter layout depends on the board revision found in devicePath.
        /// </summary>
        public byte[] SDP_I2C(eSDP_I2C_Connector Connector, uint SlaveAddress, uint ReadCount, bool RepeatedStart, byte[] WriteData)
        {
            uint[] tParams = new uint[6];
            // Path containing PID_B62D: the connector is encoded directly in the first two
            // parameters, 0x04 for FMC_P1 and 0x1000 for any other connector, plus 1 in the second
            // parameter for PMU only.
            if (devicePath.Contains("PID_B62D")) //ADS7V2
            {
                tParams[0] = (uint)((Connector == 0) ? 0x04 : 0x1000);
                tParams[1] = (uint)((Connector == eSDP_I2C_Connector.PMU) ? 1 : 0);
                tParams[2] = SlaveAddress;
                tParams[3] = 100;// .ClockFrequencyKHz;
                tParams[4] = 50;// .I2CTimeOutMs;
                tParams[5] = (uint)(RepeatedStart ? 1 : 0);// .PullupResistors;
            }
            else //ADS7V1 or undefined device
            {
                // Other paths first select the port with a one-byte write to slave address 0x70,
                // using a single bit per connector, then run the real transfer with the caller's
                // address.
                byte[] portsel = new byte[0x00];
                tParams[0] = 0;
                tParams[1] = 0;
                tParams[2] = 0x70;
                tParams[3] = 100;// .ClockFrequencyKHz;
                tParams[4] = 50;// .I2CTimeOutMs;
                tParams[5] = 0; // .PullupResistors;

                //FMC port select
                if (Connector == 0)
                {
                    portsel = SDPCommand(sdp_Command.RALDAREN_SDP_CMD_I2C_TRANSFER, 1, 0, true, 6, tParams, new byte[] { 0x01 });
                }
                else if (Connector == eSDP_I2C_Connector.FMC_P2)
                {
                    portsel = SDPCommand(sdp_Command.RALDAREN_SDP_CMD_I2C_TRANSFER, 1, 0, true, 6, tParams, new byte[] { 0x02 });
                }
                else if (Connector == eSDP_I2C_Connector.PMU)
                {
                    portsel = SDPCommand(sdp_Command.RALDAREN_SDP_CMD_I2C_TRANSFER, 1, 0, true, 6, tParams, new byte[] { 0x04 });
                }
                else if (Connector == eSDP_I2C_Connector.MISC)
                {
                    portsel = SDPCommand(sdp_Command.RALDAREN_SDP_CMD_I2C_TRANSFER, 1, 0, true, 6, tParams, new byte[] { 0x08 });
                }

                // The port-select reply has no read bytes, so its status sits at index 0, and
                // status 0x01 or 0x02 ends the call with null. A Connector outside the four named
                // values leaves portsel empty, and this index throws IndexOutOfRangeException.
                if (portsel[0] == 0x01)
                {
                    return null;
                }
                else if (portsel[0] == 0x02)
                {
                    return null;
                }
                else
                {
                    tParams[0] = 0;
                    tParams[1] = 0;
                    tParams[2] = SlaveAddress;
                    tParams[3] = 100;// .ClockFrequencyKHz;
                    tParams[4] = 50;// .I2CTimeOutMs;
                    tParams[5] = (uint)(RepeatedStart ? 1 : 0);// .PullupResistors;
                }
            } 


            // A null WriteData becomes an empty array, so DownByteCount is 0 and SDPCommand sends
            // no payload packet.
            if (WriteData == null) WriteData = new byte[0x00];


            byte[] data = SDPCommand(sdp_Command.RALDAREN_SDP_CMD_I2C_TRANSFER, (uint)WriteData.Length, (uint)ReadCount, true, 6, tParams, WriteData);

            // The status byte follows the read bytes: with ReadCount 3, data[0] to data[2] are the
            // result and data[3] is the status.
            if (data[ReadCount] == 0x01)
            {
                return null;
            }
            if (data[ReadCount] == 0x02)
            {
                return null;
            }

            // Copies just the first ReadCount bytes, dropping the status byte and the padding up
            // to the 512-byte boundary.
            byte[] response = new byte[ReadCount];
            for (int i = 0; i < response.Length; i++)
                response[i] = data[i];
            return response;
        }
#endregion

        #region IDisposable Members

        /// <summary>
        /// Unbinds the native device-event callback, which is process-wide, so events stop reaching
        /// the CleanUpHandler and every instance, not only this one.
        /// </summary>
        public void Dispose()
        {
            sdpApi1.CsaImports.BindDeviceEvent(null);
        }
        #endregion
        /// <summary>
        /// Instance cache keyed by device path, used by CreateOrGet and Remove.
        /// </summary>
        private static Dictionary<string, CSA_USB> csaUsbList = new Dictionary<string, CSA_USB>();
        /// <summary>
        /// Initialized with the other static fields, at the latest before the first CSA_USB
        /// instance is built. Its constructor registers the native default GUID and binds the
        /// device-event callback.
        /// </summary>
        private static CleanUpHandler cleanUpHandler = new CleanUpHandler();
    }
}
