/*
 * Wraps a native USB device library for SDP-style boards. Static members register a device GUID,
 * list non-blacklisted devices by path and run control reads. Each instance is bound to one device
 * path and does control, bulk and asynchronous transfers, and most of them lock the device by
 * path, pin a managed buffer with GCHandle, call the native routine, then unlock and free the
 * handle. SDPCommand frames a command as a 512-byte header of little-endian words followed by
 * optional data and a response read, and SDP_I2C builds on it. A static CleanUpHandler binds the
 * native device-event callback and fans events out to subscribed instances.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DortaTor.IXNEBEX.USB
{
    public class CSA_USB : IDisposable
    {
        #region Structures and Tables

        /// <summary>
        /// Each command code is a group base plus an offset. SDPCommand sends the value as the
        /// first four header bytes, low byte first: I2C_TRANSFER is 0xca000300 + 0x01 = 0xca000301
        /// and goes out as 01 03 00 ca.
        /// </summary>
        public enum sdp_Command : uint
        {
            //Commands
            //Reserved value       31..30,   Reference ID      29..20,  Target ID 19..16,  Reserved for future use. 15..0
            RALDAREN_SDP_CMD_GROUP_BASE =                  0xca000000,

            RALDAREN_SDP_CMD_FLASH_LED =          (RALDAREN_SDP_CMD_GROUP_BASE + 0x01),
            RALDAREN_SDP_CMD_GET_FW_VERSION =     (RALDAREN_SDP_CMD_GROUP_BASE + 0x02),
            RALDAREN_SDP_CMD_SDRAM_PROGRAM_BOOT = (RALDAREN_SDP_CMD_GROUP_BASE + 0x03),
            RALDAREN_SDP_CMD_READ_ID_EEPROMS =    (RALDAREN_SDP_CMD_GROUP_BASE + 0x04),
            RALDAREN_SDP_CMD_RESET_BOARD =        (RALDAREN_SDP_CMD_GROUP_BASE + 0x05),
            RALDAREN_SDP_CMD_READ_MAC_ADDRESS =   (RALDAREN_SDP_CMD_GROUP_BASE + 0x06),
            RALDAREN_SDP_CMD_STOP_STREAM =        (RALDAREN_SDP_CMD_GROUP_BASE + 0x07),
            RALDAREN_SDP_CMD_GO_QUIET =           (RALDAREN_SDP_CMD_GROUP_BASE + 0x08),
            RALDAREN_SDP_CMD_GO_NORMAL =          (RALDAREN_SDP_CMD_GROUP_BASE + 0x09),

            //I2C master commands
            RALDAREN_SDP_CMD_GROUP_I2C =                    0xca000300,

            RALDAREN_SDP_CMD_I2C_TRANSFER =        (RALDAREN_SDP_CMD_GROUP_I2C+0x01),

            //GPIO commands
            RALDAREN_SDP_CMD_GROUP_GPIO =                    0xca000500,

            RALDAREN_SDP_CMD_GPIO_CONFIG_OUTPUT =        (RALDAREN_SDP_CMD_GROUP_GPIO+0x01),
            RALDAREN_SDP_CMD_GPIO_CONFIG_INPUT =         (RALDAREN_SDP_CMD_GROUP_GPIO+0x02),
            RALDAREN_SDP_CMD_GPIO_BIT_SET =              (RALDAREN_SDP_CMD_GROUP_GPIO+0x03),
            RALDAREN_SDP_CMD_GPIO_BIT_CLEAR =            (RALDAREN_SDP_CMD_GROUP_GPIO+0x04),
            RALDAREN_SDP_CMD_GPIO_BIT_TOGGLE =           (RALDAREN_SDP_CMD_GROUP_GPIO+0x05),
            RALDAREN_SDP_CMD_GPIO_DATA_WRITE =           (RALDAREN_SDP_CMD_GROUP_GPIO + 0x06),
            RALDAREN_SDP_CMD_GPIO_DATA_READ =            (RALDAREN_SDP_CMD_GROUP_GPIO + 0x07),

            //SPI master commands
            RALDAREN_SDP_CMD_GROUP_SPI =                     0xca000200,

            RALDAREN_SDP_CMD_SPI_TRANSFER =          RALDAREN_SDP_CMD_GROUP_SPI+0x10,
            RALDAREN_SDP_CMD_SPI_EXTENDED_TRANSFER = RALDAREN_SDP_CMD_GROUP_SPI+0x11,

            //Asynchronous Parallel commands
            RALDAREN_SDP_CMD_GROUP_ASYNC_PAR =               0xca000700,

            RALDAREN_SDP_CMD_ASYNC_PAR_WRITE =               RALDAREN_SDP_CMD_GROUP_ASYNC_PAR+0x01,
            RALDAREN_SDP_CMD_ASYNC_PAR_READ =                RALDAREN_SDP_CMD_GROUP_ASYNC_PAR+0x02,
            RALDAREN_SDP_CMD_ASYNC_PAR_WRITE_CNVT =          RALDAREN_SDP_CMD_GROUP_ASYNC_PAR+0x03,
            RALDAREN_SDP_CMD_ASYNC_PAR_READ_CNVT =           RALDAREN_SDP_CMD_GROUP_ASYNC_PAR+0x04,

            //Reserved for factory use only.
            RALDAREN_SDP_CMD_GROUP_RESERVED =               0xCB000000,

            RALDAREN_SDP_CMD_PROGRAM_SDP_FLASH =            (RALDAREN_SDP_CMD_GROUP_RESERVED+3),
            RALDAREN_SDP_CMD_PROGRAM_OTP =                  (RALDAREN_SDP_CMD_GROUP_RESERVED+5),
            RALDAREN_SDP_CMD_WRITE_OTP =                    (RALDAREN_SDP_CMD_GROUP_RESERVED+6),
            RALDAREN_SDP_CMD_READ_CHIP_ID =                 (RALDAREN_SDP_CMD_GROUP_RESERVED+7),
            RALDAREN_SDP_CMD_READ_BOARD_INFO =              (RALDAREN_SDP_CMD_GROUP_RESERVED+8),
            RALDAREN_SDP_CMD_READ_PBS =                     (RALDAREN_SDP_CMD_GROUP_RESERVED+9),

            //Commands implemented in user firmware
            RALDAREN_SDP_CMD_GROUP_USER =                        0xF8000000,

            RALDAREN_SDP_CMD_USER_GET_GUID =                     RALDAREN_SDP_CMD_GROUP_USER+1,
            RALDAREN_SDP_CMD_USER_EXAMPLE_GET_USER_VERSION =     RALDAREN_SDP_CMD_GROUP_USER+2,
            RALDAREN_SDP_CMD_USER_LCD_TEST =                     RALDAREN_SDP_CMD_GROUP_USER+3,
            RALDAREN_SDP_CMD_USER_EXAMPLE_DATA_DOWN =            RALDAREN_SDP_CMD_GROUP_USER+4,  //cmd with data down
            RALDAREN_SDP_CMD_USER_EXAMPLE_DATA_UP =              RALDAREN_SDP_CMD_GROUP_USER+5,  //cmd with data up
            RALDAREN_SDP_CMD_USER_EXAMPLE_DATA_DOWN_UP =         RALDAREN_SDP_CMD_GROUP_USER+6,  //cmd with data up and down

            RALDAREN_SDP_CMD_READ_CURRENTS =                     RALDAREN_SDP_CMD_GROUP_USER + 0x15,
            RALDAREN_SDP_CMD_READ_VOLTAGES =                     RALDAREN_SDP_CMD_GROUP_USER + 0x16,
            RALDAREN_SDP_CMD_COUNT_FAN_SPEED =                   RALDAREN_SDP_CMD_GROUP_USER + 0x17,
            RALDAREN_SDP_CMD_USER_GET_HW_VERSION =               RALDAREN_SDP_CMD_GROUP_USER + 0x20,

            // FPGA primitive commands
            RALDAREN_SDP_CMD_GROUP_FPGA =                    0xca000800,
            RALDAREN_SDP_CMD_DOWNLOAD_FPGA_FILE =            RALDAREN_SDP_CMD_GROUP_FPGA+1, // download configuration/binary file
            RALDAREN_SDP_CMD_PROGRAM_FPGA =                  RALDAREN_SDP_CMD_GROUP_FPGA+2, // program the FPGA (after the configuration file downloaded)
            RALDAREN_SDP_CMD_RESET_FPGA =                    RALDAREN_SDP_CMD_GROUP_FPGA+3, // reset (enable peripheral)/clear (disable peripheral) the FPGA resetn output pin
            RALDAREN_SDP_CMD_ASYNC_FPGA_READ =                RALDAREN_SDP_CMD_GROUP_FPGA+4, // asynchronous cmd, read from FPGA
            RALDAREN_SDP_CMD_ASYNC_FPGA_WRITE =               RALDAREN_SDP_CMD_GROUP_FPGA+5, // asynchronous cmd, write to FPGA
            RALDAREN_SDP_CMD_FPGA_CONF_DONE_STATUS =         RALDAREN_SDP_CMD_GROUP_FPGA+6, // read back the FPGA configuration pin status
            RALDAREN_SDP_CMD_FPGA_LOADER_INTO_FLASH =        RALDAREN_SDP_CMD_GROUP_FPGA+7, // download and write the FPGA firmware loader into the on-board quad-spi flash
            RALDAREN_SDP_CMD_PROGRAM_FPGA_LOADER_FROM_FLASH =RALDAREN_SDP_CMD_GROUP_FPGA+8, // get FPGA firmware loader from quad-spi flash and configure the FPGA
            RALDAREN_SDP_CMD_SET_FMC_VADJ =                  RALDAREN_SDP_CMD_GROUP_FPGA+9,
        }

        /// <summary>
        /// Used by SDP_I2C. On paths containing PID_B62D it sets fields of the parameter block; on
        /// other paths it picks the single byte sent in a first transfer: 0x01, 0x02, 0x04 or 0x08
        /// for FMC_P1, FMC_P2, PMU and MISC.
        /// </summary>
        public enum eSDP_I2C_Connector : uint
        {
            FMC_P1 = 0,
            FMC_P2 = 1,
            PMU    = 2,
            MISC   = 3
        };

        #endregion

        #region public static methods


        /// <summary>
        /// Registers a GUID with the native library so that later listing can find devices; a
        /// non-success status throws with the status name.
        /// </summary>
        public static void Init()
        {
            sdpApi1.SdpErr sdpErr;
            try
            {
                System.Guid USBGuid = new Guid("{6CB2C9B8-82F8-4B5D-9A89-73F92BF3A751}");
                byte[] GUIDArray = USBGuid.ToByteArray();

                USBGuid = new Guid("{7EE362C2-A453-4976-A14A-0C6A801AD21C}");
                byte[] GUIDArrayUtility = USBGuid.ToByteArray();

                sdpErr = sdpApi1.CsaImports.AddDeviceGuid(GUIDArrayUtility);
            }
            catch (Exception)
            {
                // Any exception in the block above, including one from the native call, is
                // replaced by this message, so the original exception is not passed on.
                throw new Exception("Could not AddDeviceGuid");
            }
            if (sdpErr != sdpApi1.SdpErr.Success) { throw new Exception("CsaErr: " + sdpErr.ToString()); }
        }//Init

        /// <summary>
        /// Returns the paths of attached devices that report as not blacklisted. Each device number
        /// is locked with a 1000 timeout around every info query and unlocked afterwards. A device
        /// that disappears during the scan (DeviceNotFound) is skipped, and any other failing
        /// status throws.
        /// </summary>
        public static string[] ListAllDevices()
        {
            sdpApi1.SdpErr sdpErr = sdpApi1.SdpErr.Success;

            //Create an array of indexes. Everytime a device changes state (attach/detach), its number changes
            //Use the ListAllDevices function to get a current listing of which Device numbers are valid
            int[] devNumArray = new int[255];
            int devCnt = 0;//cnt equals JUST how many devices are attached!                                    
            // Fills devNumArray and sets devCnt to the number of valid entries, and only those
            // entries are visited below; a failing status throws before any device is examined.
            sdpErr = sdpApi1.CsaImports.ListAllDevices(devNumArray, devNumArray.Length, out devCnt);
            if (sdpErr != sdpApi1.SdpErr.Success)
            {
                throw new Exception("CsaErr: " + sdpErr.ToString());
            }
            List<String> filteredDeviceIDs = new List<string>();
            for (int devIndex = 0; devIndex < devCnt; devIndex++)
            {
                String IsBlacklisted = "";
                // The device is queried and unlocked only when the lock was taken; a failed lock
                // is checked like a failed query.
                sdpErr = sdpApi1.CsaImports.DevLock(devNumArray[devIndex], 1000);
                if (sdpErr == sdpApi1.SdpErr.Success)
                {
                    sdpErr = sdpApi1.CsaImports.GetDevInfo(devNumArray[devIndex], sdpApi1.CsaDevInfo.IsBlacklisted, out IsBlacklisted);
                    sdpApi1.CsaImports.DevUnlock(devNumArray[devIndex]);
                }
                // DeviceNotFound from either the lock or the query skips this device instead of
                // failing the whole listing.
                if (sdpErr == sdpApi1.SdpErr.DeviceNotFound)
                {
                    //Try again
                    continue;
                }
                if (sdpErr != sdpApi1.SdpErr.Success)
                {
                    throw new Exception("CsaErr: " + sdpErr.ToString());
                }
                // Convert.ToBoolean accepts text such as "True" or "False"; text it cannot parse
                // throws FormatException.
                if (Convert.ToBoolean(IsBlacklisted) == false)//Good Device! add Device number to our list we return
                {
                    String serialNumber = "";
                    sdpErr = sdpApi1.CsaImports.DevLock(devNumArray[devIndex], 1000);
                    if (sdpErr == sdpApi1.SdpErr.Success)
                    {
                        // The DevicePath info is read here despite the variable name; its text is
                        // what is returned and what IXNEBEX compares with its cached DevicePath
                        // values.
                        sdpErr = sdpApi1.CsaImports.GetDevInfo(devNumArray[devIndex], sdpApi1.CsaDevInfo.DevicePath, out serialNumber);
                        sdpApi1.CsaImports.DevUnlock(devNumArray[devIndex]);
                    }
                    // DeviceNotFound here only leaves the device out of the result; other failures
                    // throw.
                    if (sdpErr == sdpApi1.SdpErr.Success)
                    {
                        filteredDeviceIDs.Add(serialNumber);
                    }
                    else if (sdpErr != sdpApi1.SdpErr.DeviceNotFound)
                    {
                        throw new Exception("CsaErr: " + sdpErr.ToString());
                    }
                }
            }
            return filteredDeviceIDs.ToArray();
        }

        /// <summary>
        /// Reads the USB string descriptor at index 3 in two control reads. The first asks for only
        /// 2 bytes, whose first byte is the descriptor's total length, and the second asks for
        /// exactly that many bytes.
        /// </summary>
        public static string GetSerialNumber(string devPath)
        {
            int devIndex;
            // Holds a device lock for the whole read. ControlIn locks and unlocks the same path
            // again inside this hold, and the finally releases this outer lock.
            sdpApi1.SdpErr sdpErr = sdpApi1.CsaImports.DevLock(devPath, out devIndex, 1000);
            if (sdpErr != sdpApi1.SdpErr.Success) throw new Exception("CsaErr: " + sdpErr.ToString());

            string data_ret;
            try
            {
            // wValue puts descriptor type 3 (string) in the high byte and index 3 in the low byte,
            // giving 0x0303.
            byte[] data = ControlIn(devPath,
                (short)0x80,//Standard device-to-host request
                (short)6,//GET_DESCRIPTOR
                (ushort)((3 << 8) + 3),
                0,
                2);//Length
            // data[0] is bLength, for example 26 for a 12-character string: 2 header bytes plus 24
            // bytes of UTF-16.
            data = ControlIn(devPath,
                (short)0x80,
                (short)6,
                (ushort)((3 << 8) + 3),
                0,
                (short)data[0]);//Length
            // UTF-16 decoding turns the bLength and bDescriptorType pair into one character, which
            // Substring(1) drops; with bLength 26 the result has 12 characters.
            data_ret = Encoding.Unicode.GetString(data).Substring(1);
            if (sdpErr != sdpApi1.SdpErr.Success) throw new Exception("CsaErr: " + sdpErr.ToString());
            }
            finally
            {
                sdpApi1.CsaImports.DevUnlock(devIndex);
            }
            return data_ret;
        }

        /// <summary>
        /// Pins a 512-word buffer, locks the device by path, runs one control transfer into the
        /// buffer, then unlocks and unpins in finally before unpacking. A failed lock or transfer
        /// throws with the status name as the message.
        /// </summary>
        public static byte[] ControlIn(string devPath, short requestType, short request, ushort wValue,
                ushort wIndex, short length)
        {
            sdpApi1.SdpErr sdpErr;
            int devNum = -1;
            // 512 words give room for a data stage of up to 2048 bytes.
            uint[] IOarray = new uint[512];
            System.Runtime.InteropServices.GCHandle gch = new System.Runtime.InteropServices.GCHandle();
            int bytesTransferred = 0;

            gch = System.Runtime.InteropServices.GCHandle.Alloc(IOarray, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                sdpErr = sdpApi1.CsaImports.DevLock(devPath, out devNum, 1000);
                if (sdpErr != sdpApi1.SdpErr.Success)
                {
                    throw new Exception(sdpErr.ToString());
                }

                // The caller's length is the requested size; bytesTransferred, not length, decides
                // how many bytes are unpacked below.
                sdpErr = sdpApi1.CsaImports.ControlTransfer(devNum, (byte)requestType, (byte)request, wValue, wIndex, gch.AddrOfPinnedObject(), length, out bytesTransferred);
                if (sdpErr != sdpApi1.SdpErr.Success) throw new Exception(sdpErr.ToString());
            }
            finally
            {
                sdpApi1.CsaImports.DevUnlock(devNum);
                gch.Free();
            }

            // Unpacks the words little-endian: byte x is bits (x%4)*8 of word x/4, and bitShift
            // advances after every fourth byte. A word 0x44332211 yields 11 22 33 44, and only
            // bytesTransferred bytes are returned.
            byte[] tempArray = new byte[bytesTransferred];
            int bitShift = 0;
            for (int x = 0; x < bytesTransferred; x++)
            {
                tempArray[x] = (byte)((IOarray[bitShift] >> ((x % 4) * 8)) & 0xFF);
                if ((x % 4) == 3) bitShift += 1;
            }
            return tempArray;
        }
#endregion

        /// <summary>
        /// Holds the single native device-event binding. Its constructor adds the library's default
        /// GUID and binds handleEvents, and its finalizer unbinds the callback and calls the
        /// library's CleanUp. The private delegate field keeps the bound delegate referenced while
        /// the handler lives; CSA_USB instances subscribe to the public multicast field.
        /// </summary>
        class CleanUpHandler
        {
            public sdpApi1.DeviceEvent DeviceEventHandler;
            private sdpApi1.DeviceEvent deviceEventHandler;

            public CleanUpHandler() 
            {
                this.deviceEventHandler = new sdpApi1.DeviceEvent(this.handleEvents);
                sdpApi1.CsaImports.AddDeviceGuid(sdpApi1.CsaImports.DEFAULTGUID);
                sdpApi1.CsaImports.BindDeviceEvent(this.deviceEventHandler);
            }

            ~CleanUpHandler()
            {
                sdpApi1.CsaImports.BindDeviceEvent(null);
                sdpApi1.CsaImports.CleanUp();
            }

            private void handleEvents(int DevNum, sdpApi1.CsaDevEvt EventType)
            {
                // Forwards each native event to all subscribed instances; with no subscriber the
                // event is dropped.
                if (this.DeviceEventHandler != null) this.DeviceEventHandler(DevNum, EventType);
            }
        }

        static sdpApi1.DeviceEvent DeviceEventHandler = null;
        static CleanUpHandler cleanUpHandler;
        EventHandler disconnect_event = null;

        /// <summary>
        /// Runs once, before any static member is used or any instance is created, so the event
        /// binding exists before Init or the constructor run.
        /// </summary>
        static CSA_USB() { cleanUpHandler = new CleanUpHandler(); }

        public static void CleanUp() { }

        string DevPath = "";
        /// <summary>
        /// Lock timeout used by ControlOut, Timeout, Write, Read, SerialNumber and Unlock;
        /// ControlIn and Lock() pass a literal 1000 instead.
        /// </summary>
        int timeout = 1000;
        /// <summary>
        /// Endpoint numbers used by Write, BeginWrite, Read and the Timeout setter; both start at 1
        /// and change only through BulkOutPipe and BulkInPipe.
        /// </summary>
        int bulk_out_endpoint = 1;
        int bulk_in_endpoint = 1;
        /// <summary>
        /// Pinned buffers from BeginWrite, keyed by device number; they stay pinned until EndWrite
        /// finds no pending transfer and ReleaseWriteHandles frees them. All access goes through a
        /// lock on the list.
        /// </summary>
        List<KeyValuePair<int, System.Runtime.InteropServices.GCHandle>> pendingWriteHandles = new List<KeyValuePair<int, System.Runtime.InteropServices.GCHandle>>();



        /// <summary>
        /// Binds the instance to one device path without opening or locking anything, because each
        /// operation locks the path itself. A null DisconnectEvent means detach events are ignored.
        /// </summary>
        public CSA_USB(string DevicePath, EventHandler DisconnectEvent)
        {
            DevPath = DevicePath;
            disconnect_event = DisconnectEvent;
            // Each instance stays subscribed to the static handler until Dispose, which keeps
            // it reachable.
            cleanUpHandler.DeviceEventHandler += new sdpApi1.DeviceEvent(this.handleEvents);
        }

        /// <summary>
        /// On every Detach event, whatever DevNum it names, calls the disconnect callback with this
        /// instance as sender, so each subscribed instance hears of any detach; other events do
        /// nothing.
        /// </summary>
        public void handleEvents(Int32 DevNum, sdpApi1.CsaDevEvt EventType)
        {
            if (EventType == sdpApi1.CsaDevEvt.Detach)
            {
                if (disconnect_event != null) disconnect_event(this, null);
            }
            else
            {// Attach!
            }
        }


        /// <summary>
        /// Removes this instance's subscription to device events. The native callback stays bound.
        /// </summary>
        public void Dispose()
        {
            // Removing a new delegate works because delegates for the same method and target
            // compare equal, so this undoes the constructor's subscription.
            cleanUpHandler.DeviceEventHandler -= new sdpApi1.DeviceEvent(this.handleEvents);
        }

        /// <summary>
        /// Carries only the endpoint number, returned as AsyncState; every other IAsyncResult
        /// member throws NotSupportedException.
        /// </summary>
        public class USBAsyncResult : IAsyncResult
        {
            public struct USBstate
            {
                public int Endpoint;
            }

            USBstate internal_state = new USBstate();

            public USBAsyncResult(int endpoint)
            {
                internal_state.Endpoint = endpoint;
            }

            #region IAsyncResult Members

            public object AsyncState
            {
                get { return this.internal_state; }
            }

            public System.Threading.WaitHandle AsyncWaitHandle
            {
                get { throw new NotSupportedException(); }
            }

            public bool CompletedSynchronously
            {
                get { throw new NotSupportedException(); }
            }

            public bool IsCompleted
            {
                get { throw new NotSupportedException(); }
            }

            #endregion
        }



        /// <summary>
        /// Instance version of ControlIn that uses DevPath. A lock or transfer failure throws,
        /// after the device is unlocked and the buffer freed.
        /// </summary>
        public byte[] ControlIn(short requestType, short request, ushort wValue,
                ushort wIndex, short length)  
        {
            sdpApi1.SdpErr sdpErr;
            int devNum = -1;
            uint[] IOarray = new uint[512];
            System.Runtime.InteropServices.GCHandle gch = new System.Runtime.InteropServices.GCHandle();
            int bytesTransferred = 0;

            try
            {
                // The buffer is pinned inside the try, so the finally frees it on any failure
                // after this point.
                gch = System.Runtime.InteropServices.GCHandle.Alloc(IOarray, System.Runtime.InteropServices.GCHandleType.Pinned);

                sdpErr = sdpApi1.CsaImports.DevLock(DevPath, out devNum, 1000);
                if (sdpErr != sdpApi1.SdpErr.Success)
                {
                    throw new Exception(sdpErr.ToString());
                }

                sdpErr = sdpApi1.CsaImports.ControlTransfer(devNum, (byte)requestType, (byte)request, wValue, wIndex, gch.AddrOfPinnedObject(), length, out bytesTransferred);
                if (sdpErr != sdpApi1.SdpErr.Success) throw new Exception(sdpErr.ToString());
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                sdpApi1.CsaImports.DevUnlock(devNum);
                gch.Free();
            }

            // Same little-endian word unpacking as the static ControlIn.
            byte[] tempArray = new byte[bytesTransferred];
            int bitShift = 0;
            for (int x = 0; x < bytesTransferred; x++)
            {
                tempArray[x] = (byte)((IOarray[bitShift] >> ((x % 4) * 8)) & 0xFF);
                if ((x % 4) == 3) bitShift += 1;
            }
            return tempArray;
        }
        /// <summary>
        /// Zero-length OUT control transfer. Errors throw.
        /// </summary>
        public void ControlOut(short requestType, short request, ushort wValue, ushort wIndex)
        {
            sdpApi1.SdpErr sdpErr;
            int devNum = -1;
            uint[] IOarray = new uint[512];
            System.Runtime.InteropServices.GCHandle gch = new System.Runtime.InteropServices.GCHandle();
            int bytesTransferred = 0;

            try
            {
                gch = System.Runtime.InteropServices.GCHandle.Alloc(IOarray, System.Runtime.InteropServices.GCHandleType.Pinned);


                sdpErr = sdpApi1.CsaImports.DevLock(DevPath, out devNum, timeout);
                if (sdpErr != sdpApi1.SdpErr.Success)
                {
                    throw new Exception(sdpErr.ToString());
                }


                // Length 0 asks the library to move no bytes from the pinned buffer, so only the
                // setup stage carries information.
                sdpErr = sdpApi1.CsaImports.ControlTransfer(devNum, (byte)requestType, (byte)request, wValue, wIndex, gch.AddrOfPinnedObject(), 0, out bytesTransferred);
                if (sdpErr != sdpApi1.SdpErr.Success) throw new Exception(sdpErr.ToString());
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                sdpApi1.CsaImports.DevUnlock(devNum);
                gch.Free();
            }
        }
        /// <summary>
        /// Sends data as the control data stage, pinned in place. Lock and transfer errors
        /// throw.
        /// </summary>
        public void ControlOut(short requestType, short request, ushort wValue,
            ushort wIndex, byte[] data)
        {
            sdpApi1.SdpErr sdpErr;
            int devNum = -1;
            System.Runtime.InteropServices.GCHandle gch = new System.Runtime.InteropServices.GCHandle();
            int bytesTransferred = 0;

            // The caller's array is pinned directly, so its bytes are sent as given, with no word
            // packing and with data.Length as the transfer length.
            gch = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);


            // The lock status is checked inside the try, so the finally unlocks and frees the
            // handle even when the lock failed.
            sdpErr = sdpApi1.CsaImports.DevLock(DevPath, out devNum, timeout);
            try
            {
                if (sdpErr != sdpApi1.SdpErr.Success) throw new Exception(sdpErr.ToString());
                sdpErr = sdpApi1.CsaImports.ControlTransfer(devNum, (byte)requestType, (byte)request, wValue, wIndex, gch.AddrOfPinnedObject(), data.Length, out bytesTransferred);
                if (sdpErr != sdpApi1.SdpErr.Success) throw new Exception(sdpErr.ToString());
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                sdpApi1.CsaImports.DevUnlock(devNum);
                gch.Free();
            }
        }
        /// <summary>
        /// Write-only. Locks the device, applies the value to the bulk out and in endpoints
        /// selected at that moment, then unlocks. The timeout field used for locking is not
        /// changed, so set BulkOutPipe and BulkInPipe before this.
        /// </summary>
        public int Timeout
        {
            set
            {
                int devNum;
                sdpApi1.SdpErr sdpErr = sdpApi1.CsaImports.DevLock(DevPath, out devNum, timeout);
                if (sdpErr != sdpApi1.SdpErr.Success) throw new Exception("CsaErr: " + sdpErr.ToString());
                sdpApi1.CsaImports.SetXferTimeout(devNum, bulk_out_endpoint, value);
                sdpApi1.CsaImports.SetXferTimeout(devNum, bulk_in_endpoint, value);
                sdpApi1.CsaImports.DevUnlock(devNum);
            }
        }
        public int BulkOutPipe
        {
            set { bulk_out_endpoint = value; }
        }
        public int BulkInPipe
        {
            set { bulk_in_endpoint = value; }
        }

        /// <summary>
        /// Sends data on the bulk out endpoint under a device lock, after packing it into
        /// little-endian 32-bit words. It throws on a failing status or when fewer than data.Length
        /// bytes were transferred.
        /// </summary>
        public void Write(byte[] data)
        {
            sdpApi1.SdpErr sdpErr;


            System.Runtime.InteropServices.GCHandle gch = new System.Runtime.InteropServices.GCHandle();
            IntPtr buffPointer;
            int devNum;
            int iTransferred = 0;

            // The array holds at least 128 words (512 bytes): 600 bytes need ceil(600/4) = 150
            // words, while 10 bytes still get 128 words with the tail left zero.
            uint[] IOarray = new uint[Math.Max(128, (int)Math.Ceiling((double)data.Length / 4))];
            for (int x = 0; x < data.Length; x++)
            {
                // Byte x lands in word x/4 at bit (x%4)*8, so bytes 01 02 03 04 become word
                // 0x04030201.
                IOarray[(x/4)] |= ((uint)data[x]) << ((x%4)*8);
            }

            gch = System.Runtime.InteropServices.GCHandle.Alloc(IOarray, System.Runtime.InteropServices.GCHandleType.Pinned);
            buffPointer = gch.AddrOfPinnedObject();

            sdpApi1.CsaImports.DevLock(DevPath, out devNum, timeout);
            sdpErr = sdpApi1.CsaImports.XferOut(devNum, bulk_out_endpoint, buffPointer, data.Length, out iTransferred);
            sdpApi1.CsaImports.DevUnlock(devNum);
            gch.Free();
            if (sdpErr != sdpApi1.SdpErr.Success)
            {
                throw new Exception("Write error: " + sdpErr.ToString());
            }
            //Check for partial transfers 
            if (iTransferred < data.Length)
            {
                throw new Exception("Only transferred " + iTransferred + " out of " + data.Length + " bytes");
            }
        }

        /// <summary>
        /// Starts a bulk out transfer of count bytes from buffer[offset] on a device number the
        /// caller supplies, with no lock by path. On any throw the pinned buffer is freed here; on
        /// success it is handed to pendingWriteHandles.
        /// </summary>
        public AsyncXferInfo BeginWrite(byte[] buffer, int offset, int count, int devNum)
        {
            sdpApi1.SdpErr sdpErr;


            System.Runtime.InteropServices.GCHandle gch = new System.Runtime.InteropServices.GCHandle();
            IntPtr buffPointer;
            int iTransferred = 0;

            // Packs count bytes from offset into words. The pinned copy stays pinned until
            // EndWrite drains the endpoint.
            uint[] IOarray = new uint[Math.Max(128, (int)Math.Ceiling((double)count / 4))];
            for (int x = 0; x < count; x++)
            {
                IOarray[(x / 4)] |= ((uint)buffer[x + offset]) << ((x % 4) * 8);
            }

            gch = System.Runtime.InteropServices.GCHandle.Alloc(IOarray,    System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                buffPointer = gch.AddrOfPinnedObject();
                sdpErr = sdpApi1.CsaImports.StartXferOut(devNum, bulk_out_endpoint, buffPointer, count);
                // NoXferPending counts as a successful start here, as it does in EndWrite.
                switch (sdpErr)
                {
                    case sdpApi1.SdpErr.Success:
                    case sdpApi1.SdpErr.NoXferPending:
                        break;
                    case sdpApi1.SdpErr.XferQueueFull:
                        // A full queue is drained by waiting up to 1000 for one earlier transfer
                        // on this endpoint, and then the start is retried once; a failed wait or a
                        // second failing start throws.
                        sdpErr = sdpApi1.CsaImports.WaitXferOut(devNum, bulk_out_endpoint, 1000, out iTransferred);
                        if (sdpErr != sdpApi1.SdpErr.Success)
                           throw new Exception("StartXferOut Error with WaitXferOut: " + sdpErr.ToString() + " " + sdpApi1.CsaImports.GetErrorString(sdpErr));                        
                        sdpErr = sdpApi1.CsaImports.StartXferOut(devNum, bulk_out_endpoint, buffPointer, count);
                        switch (sdpErr)
                        {
                            case sdpApi1.SdpErr.Success:
                            case sdpApi1.SdpErr.NoXferPending:
                                break;
                            default:
                                throw new Exception("StartXferOut Error after WaitXferOut: " + sdpErr.ToString() + " " + sdpApi1.CsaImports.GetErrorString(sdpErr));
                        }
                        break;
                    default:
                        throw new Exception("StartXferOut Error: " + sdpErr.ToString() + " " + sdpApi1.CsaImports.GetErrorString(sdpErr));
                }
            }
            catch (Exception)
            {
                gch.Free();
                throw;
            }
            // Keyed by devNum, so ReleaseWriteHandles frees every buffer queued for that device at
            // once.
            lock (pendingWriteHandles) pendingWriteHandles.Add(new KeyValuePair<int, System.Runtime.InteropServices.GCHandle>(devNum, gch));

            IOarray = null;//Make sure weaknref disappears
            GC.Collect();

            // The result records the device and the endpoint in use at start time, so a later
            // BulkOutPipe change does not redirect EndWrite.
            AsyncXferInfo info = new AsyncXferInfo();
            info.devNum = devNum;
            info.endpoint = this.bulk_out_endpoint;

            return info;
        }

        /// <summary>
        /// Waits in 1000 slices until the library reports no pending transfer on the recorded
        /// endpoint. Success means only that one transfer finished, so the loop continues. Once
        /// nothing is pending, this device's pinned buffers are released; any other status throws
        /// before the release.
        /// </summary>
        public void EndWrite(AsyncXferInfo devInfo)
        {
            int iTransferred = 0;

            while (true)
            {
                sdpApi1.SdpErr sdpErr = sdpApi1.CsaImports.WaitXferOut(devInfo.devNum, devInfo.endpoint, 1000, out iTransferred);
                switch (sdpErr)
                {
                    case sdpApi1.SdpErr.Success:
                    case sdpApi1.SdpErr.NoXferPending:
                        if (sdpErr == sdpApi1.SdpErr.NoXferPending)
                        {
                            ReleaseWriteHandles(devInfo.devNum);
                            return;
                        }
                        break;
                    default:
                        throw new Exception(sdpErr.ToString());
                }
            }

        }

        /// <summary>
        /// Walks the list backwards so that RemoveAt does not shift entries still to be visited.
        /// </summary>
        private void ReleaseWriteHandles(int devNum)
        {
            lock (pendingWriteHandles)
            {
                for (int i = pendingWriteHandles.Count - 1; i >= 0; i--)
                {
                    if (pendingWriteHandles[i].Key != devNum) continue;
                    pendingWriteHandles[i].Value.Free();
                    pendingWriteHandles.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Pins a count-byte array and reads straight into it under a device lock, with no word
        /// unpacking. The returned array has count bytes whatever the transferred count, and only a
        /// non-success status throws.
        /// </summary>
        public byte[] Read(uint count)
        {
            sdpApi1.SdpErr sdpErr;


            System.Runtime.InteropServices.GCHandle gch = new System.Runtime.InteropServices.GCHandle();
            IntPtr buffPointer;
            int devNum;
            int iTransferred = 0;
            byte[] returnData = new byte[count];

            gch = System.Runtime.InteropServices.GCHandle.Alloc(returnData, System.Runtime.InteropServices.GCHandleType.Pinned);
            buffPointer = gch.AddrOfPinnedObject();
             
            sdpApi1.CsaImports.DevLock(DevPath, out devNum, timeout);
            sdpErr = sdpApi1.CsaImports.XferIn(devNum, bulk_in_endpoint, buffPointer, (int)count, out iTransferred);
            sdpApi1.CsaImports.DevUnlock(devNum);
            gch.Free();
            if (sdpErr != sdpApi1.SdpErr.Success)
            {
                throw new Exception("Read error: " + sdpErr.ToString());
            }
            return returnData;
        }

        /// <summary>
        /// Same two-step string-descriptor read as GetSerialNumber, using this instance's path and
        /// its timeout field for the outer lock.
        /// </summary>
        public String SerialNumber
        {
            get
            {
            int devIndex;
            sdpApi1.SdpErr sdpErr = sdpApi1.CsaImports.DevLock(DevPath, out devIndex, timeout);
            if (sdpErr != sdpApi1.SdpErr.Success) throw new Exception("CsaErr: " + sdpErr.ToString());


            string data_ret;
            try
            {
            byte[] data = ControlIn((short)0x80,//Standard device-to-host request
                (short)6,//GET_DESCRIPTOR
                (ushort)((3 << 8) + 3),
                0,
                2);//Length
            data = ControlIn((short)0x80,
                (short)6,
                (ushort)((3 << 8) + 3),
                0,
                (short)data[0]);//Length
            data_ret = Encoding.Unicode.GetString(data).Substring(1);
            if (sdpErr != sdpApi1.SdpErr.Success) throw new Exception("CsaErr: " + sdpErr.ToString());
            }
            finally
            {
                sdpApi1.CsaImports.DevUnlock(devIndex);
            }
            return data_ret;
            }
        }
        public string DevicePath { get { return DevPath; } }

        public int Lock()
        {
            return this.Lock(1000);
        }
        /// <summary>
        /// Returns the device number DevLock reports for this path; the lock is held until Unlock.
        /// </summary>
        public int Lock(int timeout)
        {
            int devNum;
            sdpApi1.CsaImports.DevLock(DevPath, out devNum, timeout);
            return devNum;
        }
        /// <summary>
        /// Takes the lock once more only to learn the device number, then releases twice: once for
        /// that lock and once for the lock taken by an earlier Lock call, as SDPCommand pairs them.
        /// </summary>
        public void Unlock()
        {
            int devNum;
            sdpApi1.CsaImports.DevLock(DevPath, out devNum, timeout);
            sdpApi1.CsaImports.DevUnlock(devNum);
            sdpApi1.CsaImports.DevUnlock(devNum);
        }

        public byte[] SDPCommand(sdp_Command Command, uint DownByteCount, uint UpByteCount, Boolean ExpectResponse)
        { return SDPCommand(Command, DownByteCount, UpByteCount, ExpectResponse, 0, null, null); }
        public byte[] SDPCommand(sdp_Command Command, uint DownByteCount, uint UpByteCount, Boolean ExpectResponse, uint NumParam, uint[] ParamArray)
        { return SDPCommand(Command, DownByteCount, UpByteCount, ExpectResponse, NumParam, ParamArray, null);}
        /// <summary>
        /// The header is made of little-endian 32-bit words: bytes 0-3 hold the command, 4-7 the
        /// down byte count, 8-11 the up byte count and 12-15 the parameter count, with NumParam
        /// parameters from byte 16. The 512-byte block is one Write, followed by the data stage and
        /// the response read, all inside one Lock and Unlock pair. Without ExpectResponse the
        /// result is null.
        /// </summary>
        public byte[] SDPCommand(sdp_Command Command, uint DownByteCount, uint UpByteCount, Boolean ExpectResponse, uint NumParam, uint[] ParamArray, byte[] DownBytes)
        {

            byte[] buffer = new byte[512];
            uint cmdConst = (uint)Command;
            buffer[0] = (byte)(cmdConst&0xFF);
            buffer[1] = (byte)((cmdConst >> 8) & 0xFF);
            buffer[2] = (byte)((cmdConst >> 16) & 0xFF);
            buffer[3] = (byte)((cmdConst >> 24) & 0xFF);
            
            buffer[4] = (byte)((DownByteCount >> 0) & 0xFF);
            buffer[5] = (byte)((DownByteCount >> 8) & 0xFF);
            buffer[6] = (byte)((DownByteCount >> 16) & 0xFF);
            buffer[7] = (byte)((DownByteCount >> 24) & 0xFF);

            buffer[8] = (byte)((UpByteCount >> 0) & 0xFF);
            buffer[9] = (byte)((UpByteCount >> 8) & 0xFF);
            buffer[10] = (byte)((UpByteCount >> 16) & 0xFF);
            buffer[11] = (byte)((UpByteCount >> 24) & 0xFF);

            buffer[12] = (byte)((NumParam >> 0) & 0xFF);
            buffer[13] = (byte)((NumParam >> 8) & 0xFF);
            buffer[14] = (byte)((NumParam >> 16) & 0xFF);
            buffer[15] = (byte)((NumParam >> 24) & 0xFF);

            int index = 16;
            if (ParamArray!=null) {
                // Each parameter takes 4 bytes, so 6 parameters fill bytes 16-39, and at most 124
                // fit in the 512-byte block. A null ParamArray sends NumParam in the header but no
                // parameter bytes.
                for(int i=0;i < NumParam;i++) {
                    buffer[index++] = (byte)(ParamArray[i]);
                    buffer[index++] = (byte)(ParamArray[i]>>8);
                    buffer[index++] = (byte)(ParamArray[i]>>16);
                    buffer[index++] = (byte)(ParamArray[i]>>24);
                }
            }
            byte[] response = null;
            Lock();//Lock usb connection so we don't get data interruptions
            try
            {
            Write(buffer);
            if (DownBytes != null && DownByteCount>0) {
                // Up to 512 data bytes are copied into a new zero-filled 512-byte block, so
                // DownByteCount 3 sends 512 bytes with 3 meaningful. Larger payloads are written
                // as given, with exactly DownBytes.Length bytes.
                if (DownByteCount<=512) {
                    buffer = new byte[512];
                    for(int i=0; i < DownByteCount; i++) {
                        buffer[i] = DownBytes[i];
                    }
                    Write(buffer);
                }
                else {
                    Write(DownBytes);
                }
            }

            if (ExpectResponse) {
                // Responses are read in whole 512-byte blocks: UpByteCount 100 reads 512, and 1000
                // reads ceil(1000/512)*512 = 1024.
                if (UpByteCount <= 512)
                    response = Read(512);
                else
                    response = Read((uint)(Math.Ceiling((float)(UpByteCount) / 512) * 512));
            }

            }
            finally
            {
                Unlock();//Unlock usb
            }

            return response;
        }

        public byte[] SDP_I2C(eSDP_I2C_Connector Connector, uint SlaveAddress, uint ReadCount)
        { return SDP_I2C(Connector, SlaveAddress, ReadCount, false, null); }
        public byte[] SDP_I2C(eSDP_I2C_Connector Connector, uint SlaveAddress, uint ReadCount, bool RepeatedStart)
        { return SDP_I2C(Connector, SlaveAddress, ReadCount, RepeatedStart, null); }
        /// <summary>
        /// Runs an I2C transfer and returns ReadCount bytes, or null when the status byte after the
        /// data is 1 or 2. For paths containing PID_B62D the connector is encoded in the six-word
        /// parameter block. Other paths first send the connector's one-byte value to address 0x70,
        /// return null if that reports 1 or 2, and then rebuild the block for the real transfer.
        /// </summary>
        public byte[] SDP_I2C(eSDP_I2C_Connector Connector, uint SlaveAddress, uint ReadCount, bool RepeatedStart, byte[] WriteData) {
                        uint[] i2cBuffer = new uint[6];

            if (DevPath.Contains("PID_B62D"))
            {            
                // FMC_P1 puts 4 in word 0 and any other connector puts 4096; word 1 is 1 only for
                // PMU.
                i2cBuffer[0] = (uint)(Connector == eSDP_I2C_Connector.FMC_P1 ? 4 : 4096);
                i2cBuffer[1] = (uint)(Connector == eSDP_I2C_Connector.PMU ? 1 : 0);
                i2cBuffer[2] = SlaveAddress;
                i2cBuffer[3] = 100;
                i2cBuffer[4] = 50;
                i2cBuffer[5] = (uint)(RepeatedStart ? 1 : 0);
            }else
            {
                byte[] return_Code = new byte[0];
                i2cBuffer[0] = 0;
                i2cBuffer[1] = 0;
                i2cBuffer[2] = 0x70;
                i2cBuffer[3] = 100;
                i2cBuffer[4] = 50;
                i2cBuffer[5] = 0;

                if (Connector == eSDP_I2C_Connector.FMC_P1)
                {
                    return_Code = SDPCommand(sdp_Command.RALDAREN_SDP_CMD_I2C_TRANSFER, 1, 0, true, 6, i2cBuffer, new byte[] { 0x01 });
                }
                else if (Connector == eSDP_I2C_Connector.FMC_P2)
                {
                    return_Code = SDPCommand(sdp_Command.RALDAREN_SDP_CMD_I2C_TRANSFER, 1, 0, true, 6, i2cBuffer, new byte[] { 0x02 });
                }
                else if (Connector == eSDP_I2C_Connector.PMU)
                {
                    return_Code = SDPCommand(sdp_Command.RALDAREN_SDP_CMD_I2C_TRANSFER, 1, 0, true, 6, i2cBuffer, new byte[] { 0x04 });
                }
                else if (Connector == eSDP_I2C_Connector.MISC)
                {
                    return_Code = SDPCommand(sdp_Command.RALDAREN_SDP_CMD_I2C_TRANSFER, 1, 0, true, 6, i2cBuffer, new byte[] { 0x08 });
                }

                // Only byte 0 is checked because this transfer reads no data (UpByteCount 0), so
                // its status byte sits at index 0.
                if (return_Code[0] == 1)//Error
                    return null;
                else if (return_Code[0] == 2)//Contention
                    return null;
                // Rebuilt with the caller's address and repeated-start flag; words 0 and 1 stay
                // zero on this path.
                i2cBuffer[0] = 0;
                i2cBuffer[1] = 0;
                i2cBuffer[2] = SlaveAddress;
                i2cBuffer[3] = 100;
                i2cBuffer[4] = 50;
                i2cBuffer[5] = (uint)(RepeatedStart ? 1 : 0);
            }


            // A missing payload becomes empty, so DownByteCount is 0 and SDPCommand sends no data
            // stage.
            if (WriteData == null) WriteData = new byte[0];
            byte[] buffer = SDPCommand(sdp_Command.RALDAREN_SDP_CMD_I2C_TRANSFER, (uint)WriteData.Length, ReadCount, true, 6, i2cBuffer, WriteData);

            // The response holds ReadCount data bytes followed by one status byte: with ReadCount
            // 4, bytes 0-3 are data and byte 4 is the status, and both 1 and 2 give null.
            if (buffer[ReadCount] == 1)//Error
                return null;
            else if (buffer[ReadCount] == 2)//Contention
                return null;
            byte[] return_data = new byte[ReadCount];
            // Copies only the data bytes, dropping the status byte and the rest of the 512-byte
            // block.
            for (int i = 0; i < return_data.Length; i++) return_data[i] = buffer[i];

            return return_data;

        }

    }
}
