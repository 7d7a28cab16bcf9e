using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8.USB.sdpApi1;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8.USB
{
    public class CSA_USB : IDisposable
    {
        public static readonly string ADS8V1Desc = @"VID_0456&PID_B663";
        public static readonly string ADS8V1Desc2 = @"VID_0456&PID_B651&MI_01";

        // A list of all created csausbs, one for each device
        private static Dictionary<string, CSA_USB> csaUsbList = new Dictionary<string, CSA_USB>();

        //========================================
        // Prior to 946 USB commands are limited to 512 bytes
        //  After 946, the SDP can support FX3 USB VBulk commands up to 4096 bytes
        //   wordsPerBuffer was set to 512 for older, but can be increased to 4096
        readonly int wordsPerBuffer = 4096;

        private string devicePath = "";
        private int timeout = 1000;
        private int bulk_out_endpoint = 3;
        private int bulk_in_endpoint = 3;
        static DeviceEvent DeviceEventHandler;
        private EventHandler disconnectEvent;
        private object lockObject = new object();

        private static CleanUpHandler cleanUpHandler = new CleanUpHandler();

        /// <summary>
        /// Holds the single static binding to the native device-event callback. The delegate is
        /// kept in a field so it is not collected while native code holds it, and it is released in
        /// the finalizer.
        /// </summary>
        private class CleanUpHandler
        {
            public DeviceEvent DeviceEventHandler;
            private DeviceEvent deviceEventHandler;

            public CleanUpHandler()
            {
                this.deviceEventHandler = new DeviceEvent(handleEvents);
                // The default device GUID is registered when the static handler is first built,
                // before any device is listed.
                CsaImports.AddDeviceGuid(CsaImports.DEFAULTGUID);
                CsaImports.BindDeviceEvent(this.deviceEventHandler);
            }

            ~CleanUpHandler()
            {
                CsaImports.BindDeviceEvent(null);
                CsaImports.CleanUp();
            }

            void handleEvents(int DevNum, CsaDevEvt EventType)
            {
                if (DeviceEventHandler != null)
                    DeviceEventHandler(DevNum, EventType);
            }
        }


        //===============================================================
        #region enums

        public enum sdp_Command : uint
        {
            // **NOTE: ENDPOINT 1 Command Format ** 
            // High 16-bits are the command: CSA_CMD_GROUP_* | USER_CMD_*"
            // Low 16-bits are the datasize of associated words to follow on Endpoint 1
            RALDAREN_SDP_CMD_GROUP_BASE = 0xCA000000,                // Base Group Commands
            RALDAREN_SDP_CMD_FLASH_LED = 0xCA000001,                 // Flash the HW LED
            RALDAREN_SDP_CMD_GET_FW_VERSION = 0xCA000002,            // Get the FW version value
            RALDAREN_SDP_CMD_SDRAM_PROGRAM_BOOT = 0xCA000003,        // Set environment based on stored value
            RALDAREN_SDP_CMD_READ_ID_EEPROMS = 0xCA000004,           // Read back the ID Eeprom Info Block [0] [Max EEProm]  [Max Byte Count] [Data..]
            RALDAREN_SDP_CMD_RESET_BOARD = 0xCA000005,               // Reset the board's SW state
            RALDAREN_SDP_CMD_READ_MAC_ADDRESS = 0xCA000006,          // Read back the Serial Board MAC Address
            RALDAREN_SDP_CMD_STOP_STREAM = 0xCA000007,               // Turn off Streaming
            RALDAREN_SDP_CMD_GO_QUIET = 0xCA000008,                  // Disable Endpoint 1,2,3
            RALDAREN_SDP_CMD_GO_NORMAL = 0xCA000009,                 // Enable Endpoints 1,2
            RALDAREN_SDP_CMD_FX3_ACTIVATE_ENDPOINTS = 0xCA00000A,    // FX3 Activate Endpoint Command for Custom Descriptors

            RALDAREN_SDP_CMD_GROUP_I2C = 0xCA000300,                 // Base I2C Group Commands
            RALDAREN_SDP_CMD_I2C_TRANSFER = 0xCA000301,              // I2C Data Transfer

            RALDAREN_SDP_CMD_GROUP_GPIO = 0xCA000500,                // Base GPIO Commands
            RALDAREN_SDP_CMD_GPIO_CONFIG_OUTPUT = 0xCA000501,        // Configure GPIO pin as output
            RALDAREN_SDP_CMD_GPIO_CONFIG_INPUT = 0xCA000502,         // Configure GPIO as input
            RALDAREN_SDP_CMD_GPIO_BIT_SET = 0xCA000503,              // Set an output to 1
            RALDAREN_SDP_CMD_GPIO_BIT_CLEAR = 0xCA000504,            // Set an output to 0
            RALDAREN_SDP_CMD_GPIO_BIT_TOGGLE = 0xCA000505,           // Toggle an Output pin
            RALDAREN_SDP_CMD_GPIO_DATA_WRITE = 0xCA000506,           // Write all outputs
            RALDAREN_SDP_CMD_GPIO_DATA_READ = 0xCA000507,            // Input all GPIO pins

            RALDAREN_SDP_CMD_GROUP_SPI = 0xCA000200,                 // Base SPI Group Commands
            RALDAREN_SDP_CMD_SPI_TRANSFER = 0xCA000210,              // Xfer SPI
            RALDAREN_SDP_CMD_SPI_EXTENDED_TRANSFER = 0xCA000211,     // Extended Xfer of SPI

            RALDAREN_SDP_CMD_GROUP_ASYNC_PAR = 0xCA000700,           // Asynchronous Parallel Port Base Group Commands
            RALDAREN_SDP_CMD_ASYNC_PAR_WRITE = 0xCA000701,           // Configure Parallal Port data size
            RALDAREN_SDP_CMD_ASYNC_PAR_READ = 0xCA000702,            // Read Parallel Port direct PAR_DATA pins
            RALDAREN_SDP_CMD_ASYNC_PAR_WRITE_CNVT = 0xCA000703,      // Write Parallel Port PAR_DATA pins then Port pulse CNVT
            RALDAREN_SDP_CMD_ASYNC_PAR_READ_CNVT = 0xCA000704,       // Pulse Convert, Wait 15nS, Read Parallel Port PAR_DATA pins

            RALDAREN_SDP_CMD_GROUP_RESERVED = 0xCB000000,            // Reserved for Factory Use - Test & Debug Only.

            RALDAREN_SDP_CMD_PROGRAM_SDP_FLASH = 0xCB000003,         // Program DMOP into SDP Flash
            RALDAREN_SDP_CMD_PROGRAM_OTP = 0xCB000005,               // Program BLOCKD into OTP
            RALDAREN_SDP_CMD_WRITE_OTP = 0xCB000006,                 // Write BLOCKD to OTP
            RALDAREN_SDP_CMD_READ_CHIP_ID = 0xCB000007,              // Read back the Chip ID
            RALDAREN_SDP_CMD_READ_BOARD_INFO = 0xCB000008,           // Read back SDP board and build information
            RALDAREN_SDP_CMD_READ_PBS = 0xCB000009,                  // Read back SDP board and build information

            RALDAREN_SDP_CMD_GROUP_USER = 0xF8000000,                // User Group Defined Commands
            RALDAREN_SDP_CMD_USER_GET_GUID = 0xF8000001,             // Get the GUID assigned to the Device
            RALDAREN_SDP_CMD_USER_EXAMPLE_GET_USER_VERSION = 0xF8000002,     // Example Get the SWB Version
            RALDAREN_SDP_CMD_USER_LCD_TEST = 0xF8000003,
            RALDAREN_SDP_CMD_USER_EXAMPLE_DATA_DOWN = 0xF8000004,    // Example OUTput Endpoint Data => FPGA
            RALDAREN_SDP_CMD_USER_EXAMPLE_DATA_UP = 0xF8000005,      // Example INput Endpoint Data<= FPGA
            RALDAREN_SDP_CMD_USER_EXAMPLE_DATA_DOWN_UP = 0xF8000006,  // Exmple Loopback Fifo Data

            RALDAREN_SDP_CMD_READ_CURRENTS = 0xF8000015,            // Read Currents from the CARRIER board
            RALDAREN_SDP_CMD_READ_VOLTAGES = 0xF8000016,            // Read Voltages from the CARRIER board
            RALDAREN_SDP_CMD_COUNT_FAN_SPEED = 0xF8000017,

            RALDAREN_SDP_CMD_USER_GET_HW_VERSION = 0xF8000020,       // Get the EEPROM control values

			RALDAREN_SDP_CMD_GROUP_FPGA = 0xcA000800,                // Group of FPGA Commands
            RALDAREN_SDP_CMD_DOWNLOAD_FPGA_FILE = 0xcA000801,        // Verify that an updated FPGA image is on the SD Card- Return the size in bytes
            RALDAREN_SDP_CMD_PROGRAM_FPGA = 0xCA000802,              // Software Configure the FPGA Flash
            RALDAREN_SDP_CMD_RESET_FPGA = 0xcA000803,                // Reset the FPGA
            RALDAREN_SDP_CMD_ASYNC_FPGA_READ = 0xcA000804,           // Signal an Asynchronous Read from the FPGA
            RALDAREN_SDP_CMD_ASYNC_FPGA_WRITE = 0xcA000805,          // Signal an Asynchronous Write to the FPGA
            RALDAREN_SDP_CMD_FPGA_CONF_DONE_STATUS = 0xcA000806,     // Return the Configure Done GPIO status
            RALDAREN_SDP_CMD_FPGA_LOADER_INTO_FLASH = 0xcA000807,    // Copy the file that was loaded into the SDRAM into the fpga flash
            RALDAREN_SDP_CMD_PROGRAM_FPGA_LOADER_FROM_FLASH = 0xcA000808, // Program the FPGA via an arbitrary FPGA Implementation as a loader from SPI Flash
            RALDAREN_SDP_CMD_SET_FMC_VADJ = 0xcA000809,              // Program the FMC Power Supply LTC3675 onboard the USB board
            RALDAREN_SDP_CMD_FPGA_READ_VOLTAGES = 0xcA00080C,        // Read the cross carrier + Pmod voltage nets
			RALDAREN_SDP_CMD_FPGA_SET_GPIF_MODE = 0xcA00080F,        // Set the FPGA's GPIF mode
			RALDAREN_SDP_CMD_FPGA_GET_GPIF_MODE = 0xcA000810,        // Get the FPGA's GPIF mode
            RALDAREN_SDP_CMD_FPGA_BEGIN_ASYNC_READ = 0xcA000811,     // Move the FPGA's GPIF State Machine into Buffered Read Mode
            RALDAREN_SDP_CMD_FPGA_SET_DATA_SIZE = 0xcA000812,        // Set the number of words moved on each FPGA transfer

        };

        #endregion



        #region variables

        private int lockCount = 0;
        private int devNum = -1;


        #endregion

        //Done 9/21/2012
        private CSA_USB(string devicePath, EventHandler disconnectEvent)
        {
            // Set the Instance's Device Path
            this.devicePath = devicePath;
            this.disconnectEvent = disconnectEvent;

            // Only the first instance hooks the shared static handler, so device events are routed
            // to that instance alone.
            if (cleanUpHandler.DeviceEventHandler == null)
                cleanUpHandler.DeviceEventHandler += handleEvents;
        }


        /*---------------------------------------------------
         CreateOrGet
         Creates a CSA USB or Returns an existing CSA_USB
         correlating to the provided devicePath
         -------------------------------------------------*/
        public static CSA_USB CreateOrGet(string devicePath, EventHandler disconnectEvent)
        {

            CSA_USB csaUsb = null;

            // One instance is kept per device path, so a second call returns the cached object and
            // ignores the new disconnect handler.
            if (!csaUsbList.TryGetValue(devicePath, out csaUsb))
            {
                csaUsb = new CSA_USB(devicePath, disconnectEvent);
                csaUsbList.Add(devicePath, csaUsb);
            }

            /// Initialize the GPIF2 State Machine
            csaUsb.ActivateRequiredEndPoints();
            csaUsb.SetFpgaGpifMode(GpifMode.HSDAC);
            if (csaUsb.GetFpgaGpifMode() != GpifMode.HSDAC)
            {
                throw new Exception("Can't configure ADS8 state machine for HSDAC mode");
            }

            // Visual Indicator of HW Presence
            csaUsb.FlashLed();

            return csaUsb;
        }





        /*---------------------------------------------------
        Remove
        Remove the provided CSA_USB from the internal 
        list of csaUSBs
        ---------------------------------------------------*/
        public void Remove()
        {
            CSA_USB csaUsb = null;

            // remove the provided csaUSB
            if (csaUsbList.TryGetValue(devicePath, out csaUsb))
            {
                // Only the cached entry is removed; the device lock count and the event binding
                // are not changed.
                csaUsbList.Remove(devicePath);
            }
        }



        #region public functions



        /*---------------------------------------------------
        FlashLed
        Flash the LED Green on the SDP board
        Device Dependent up to Spec
        ---------------------------------------------------*/
        public int FlashLed()
        {
            int ret;
            
            lock (lockObject)
            {
                // Default a successful Return
                ret = 0;

                try
                {

                    // Create The SD Card Request Header
                    uint[] header = createHeader();

                    // Selec the command format
                    header[0] = (uint)sdp_Command.RALDAREN_SDP_CMD_FLASH_LED;

                    // Tag the request size to zero
                    header[1] = 0;
                    header[2] = 0;
                    header[3] = 0;

                    // Write the reset
                    xferTo(header);

                    // Return Success
                    ret = 0;
                }
                catch (Exception ex)
                {
                    // FAILED
                    ret = -1;
                }

            }

            // return to the caller
            return ret;
        }



        /*---------------------------------------------------
        IsFpgaConfigLoaded
        Read the Configuration done state of the FPGA
        Device Dependent up to Spec
        ---------------------------------------------------*/
        public bool IsFpgaConfigLoaded()
        {
            bool ret;

            lock (lockObject)
            {
                try
                {
                    uint[] header = createHeader();

                    header[0] = (uint)sdp_Command.RALDAREN_SDP_CMD_FPGA_CONF_DONE_STATUS;
                    header[1] = 0;
                    header[2] = 1;
                    header[3] = 0;

                    // Request the configuration done status
                    xferTo(header);

                    // Transfer from DUT and get results
                    byte[] dataRx;
                    xferFrom(1, out dataRx);

                    // Only a status byte of exactly 1 means the configuration is done.
                    ret = (dataRx[0] == 1);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }

            return ret;
        }



        /*---------------------------------------------------
        ResetBoard
        Reset the Internal Board State
        ---------------------------------------------------*/
        public void ResetBoard()
        {
            lock (lockObject)
            {

                // Implament data transfer operations
                try
                {

                    // Create the packet
                    uint[] header = createHeader();
                    header[0] = (uint)sdp_Command.RALDAREN_SDP_CMD_RESET_BOARD;
                    
                    header[1] = 0;      // unused on reset command
                    header[2] = 0;      // unused on reset command
                    header[3] = 0;      // unused on reset command

                    // Transfer to the SDP
                    xferTo(header);
                }
                catch
                {
                    throw;
                }

            }
        }




        /*---------------------------------------------------
        GetHarwareRevision
        Return the Version of the connected SDP Board
        ---------------------------------------------------*/
        public string GetHarwareRevision()
        {
            string hwRevision;

            lock (lockObject)
            {
                // Implament data transfer operations
                try
                {
                    uint[] header = createHeader();
                    header[0] = (uint)sdp_Command.RALDAREN_SDP_CMD_USER_GET_HW_VERSION;
                    header[1] = 0;      // unused on version_get command
                    header[2] = 1;      // one words 
                    header[3] = 0;      // unused on version_get command

                    // Request to read the software and hardware version
                    xferTo(header);

                    // Transfer from DUT and get results
                    byte[] dataRx;
                    xferFrom(1, out dataRx);

                    // Convert the data to ASCII
                    hwRevision = System.Text.Encoding.ASCII.GetString(dataRx,0,1);

                    // Return the Received Data
                    return hwRevision;
                }
                catch
                {
                    throw;

                }
            }
        }





        public int TurnOnFmcSupplies()
        {
            // Default a successful operation
            int ret = 0000;

            lock (lockObject)
            {
                try
                {
                    // Create a request
                    uint[] fpgaControl = createHeader();

                    // Set the header data
                    fpgaControl[0] = (uint)sdp_Command.RALDAREN_SDP_CMD_SET_FMC_VADJ;
                    fpgaControl[1] = 0;     // unused on this operation
                    fpgaControl[2] = 1;     // Set the FMC VADJ Voltage

                    // Two data words follow
                    fpgaControl[3] = 2;

                    // Arbitrary Voltage
                    // State 4: Set - 1.8v On
                    //          11 - Cannot Write 1.3v - This FPGA is < 2.5v
                    fpgaControl[4] = BitConverter.ToUInt32(BitConverter.GetBytes(1.8f), 0);

                    // The next data word is a wait time in milliseconds.
                    fpgaControl[5] = 32;    // Do Wait 32mS

                    // Write the Reset
                    xferTo(fpgaControl);


                    // Return the data response packet
                    byte[] ADS72555RawData;
                    xferFrom(1, out ADS72555RawData);

                    // Check Completion Status
                    if (ADS72555RawData[0] != 0)
                        ret = ADS72555RawData[0];
                }
                catch (Exception ex)
                {
                    ret = -1;
                }
            }


            return ret;
        }




        // Reads the current GPIF mode stored on the user FPGA
        public GpifMode GetFpgaGpifMode()
        {
            GpifMode ret;

            lock (lockObject)
            {
                // Implament data transfer operations

                // Request to read the GPIF mode
                uint[] header = createHeader();

                // Set the header data
                header[0] = (uint)sdp_Command.RALDAREN_SDP_CMD_FPGA_GET_GPIF_MODE;

                // unused GET command
                header[1] = 0;
                header[2] = 1;      // 1 command word
                header[3] = 0;      // unused GET command

                xferTo(header);

                // Transfer from DUT and get results
                byte[] dataRx;
                xferFrom(1, out dataRx);

                //translate the raw data into an enum
                ret = (GpifMode)dataRx[0];
            }

            return ret;
        }

        // Tells the FPGA to write new data to the device in the specified
        // mode. The FPGAmust be erased and reprogrammed using ProgramFpga in 
        // order to change modes.
        public void SetFpgaGpifMode(GpifMode mode)
        {
            lock (lockObject)
            {
                // Implament data transfer operations
                bool locked = false;
                try
                {
                    locked = Lock(true);
                    if (!locked)
                    {
                        throw new Exception("Can't lock device. (FPGAControl)");
                    }
                    // Request to set the GPIF mode
                    uint[] header = createHeader();

                    // Set the header data
                    header[0] = (uint)sdp_Command.RALDAREN_SDP_CMD_FPGA_SET_GPIF_MODE;

                    // Select Write Up to Select Port
                    header[1] = (uint)0;
                    header[2] = 1;      // 1 command word
                    header[3] = 1;      // 1 data word

                    header[4] = (uint)mode; // Set the SM Select

                    xferTo(header);

                    // Transfer from DUT and get results
                    byte[] dataRx;
                    xferFrom(1, out dataRx);

                    // A nonzero reply byte is the device's error code, and it is put into the
                    // exception message.
                    if (dataRx[0] != 0)
                        throw new Exception("FPGA GPIF switch operation not successful! Error code: " + dataRx[0].ToString());
                }
                catch
                {
                    throw;
                }
                finally
                {
                    if (locked)
                    {
                        Unlock();
                    }
                }
            }
        }

        public void SpiWrite(ushort address, byte data)
        {
            uint[] spidata;
            uint[] readData;

            lock (lockObject)
            {
                spidata = new uint[1];
                // The command word packs the address into the high 16 bits, a write flag of 1 at
                // bit 8, and the data in the low byte; for example address 0x0012 with data 0xAB
                // gives 0x001201AB.
                spidata[0] = (((uint)address) << 16) | (1 << 8) | (uint)data;
                this.FpgaControl(spidata, 0, out readData);
            }
        }

        public byte SpiRead(ushort address)
        {
            uint[] spidata;
            uint[] readData;
            byte ret;

            lock (lockObject)
            {
                spidata = new uint[1];
                // A read leaves bit 8 clear and the data byte zero, so only the address is sent;
                // the reply's low byte is the register value.
                spidata[0] = (uint)(address) << 16;
                this.FpgaControl(spidata, 1, out readData);
                ret = (byte)readData[0];
            }

            return ret;
        }

        internal int FpgaControl(uint[] writeData, int readLength, out uint[] readData)
        {
            bool locked = false;
            int ret;
            
            lock (lockObject)
            {
                try
                {
                    locked = Lock(true);
                    if (!locked)
                    {
                        throw new Exception("Can't lock device. (FPGAControl)");
                    }

                    if (writeData.Length != 0)
                    {
                        // Register access uses endpoint 2, not the bulk endpoint 3 used for FPGA
                        // data streams.
                        xferTo<uint>(2, writeData, writeData.Length, 0);
                    }

                    if (readLength > 0)
                    {
                        // readData is assigned on both branches because it is an out parameter; it
                        // stays null when nothing is read.
                        int xferedCnt = 0;
                        int idx = 0;
                        readData = new uint[readLength];
                        // Each pass reads the words still missing after those already received,
                        // and a pass that returns no words ends the read with an error.
                        while (idx < readLength)
                        {
                            xferFrom<uint>(2, readData, readLength - idx, idx, out xferedCnt);
                            if (xferedCnt <= 0)
                                throw new Exception("Read error: no data returned");
                            idx = idx + xferedCnt;
                        }
                    }
                    else
                    {
                        readData = null;
                    }

                    ret = 0;
                }
                catch (Exception ex)
                {
                    throw;
                }
                finally
                {
                    if (locked == true)
                    {
                        Unlock();
                    }
                }
            }

            return ret;
            
        }



        //Used to read the raw data from the masters SPI eeproms. 
        /*---------------------------------------------------
        ReadFmcEepromRawData
        Read the FMC Eeproms byte by byte from 0000 through 255
        As a quick and dirty shortcut, return without header
        information and the exact length of FMC EEPROMS 
        connected to the SPI1 connection to the SDP-S

        The returned number of bytes will be bytesPerEeprom * numEeproms
        ---------------------------------------------------*/
        public byte[] ReadFmcEepromRawData(out int numberOfEeproms)
        {
            //------------------- WRITE ---------------------------====
            lock (lockObject)
            {
                try
                {
                    uint[] dataOut = createHeader();

                    dataOut[0] = (uint)sdp_Command.RALDAREN_SDP_CMD_READ_ID_EEPROMS;
                    dataOut[1] = 0;
                    dataOut[2] = 512;
                    dataOut[3] = 0;

                    //------------------- Wite Data to The Device --------------------


                    xferTo(dataOut);

                    uint[] serialNumberGUIDraw;
                    // This reads 128 words, one full header length, of which only words 1 and 2
                    // are used: the bytes per EEPROM and the EEPROM count.
                    xferFrom(dataOut.Length, out serialNumberGUIDraw);



                    numberOfEeproms = (int)serialNumberGUIDraw[2];       // Always 2 in this example. Board only has 2 chips.
                    int bytesPerEeprom = (int)serialNumberGUIDraw[1];       //Always 256 in this example


                    // Get a response packet with 2 Eeproms and 256 bytes per
                    byte[] ADS72555RawData;
                    xferFrom(numberOfEeproms * bytesPerEeprom, out ADS72555RawData);

                    // If we specified 512 words of 1 bytes each, there should be 512 bytes returned
                    // Copy them to the output buffer
                    byte[] output = new byte[numberOfEeproms * (bytesPerEeprom - 6)];
                    //=========================================================================

                    // Ignore the header, copy just the device data back
                    for (int i = 0; i < numberOfEeproms; i++)
                        Buffer.BlockCopy(ADS72555RawData, i * bytesPerEeprom + 6, output, i * (bytesPerEeprom - 6), (bytesPerEeprom - 6));

                    // Pass the answer back
                    return output;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }


        public uint PROGRAM_MAX_PACKETS { get { return 800; } }
        public uint MAX_PROGRAM_PACKET_SIZE { get { return 256; } }
        public uint MIN_TRANSFER { get { return 16; } }

        internal int FpgaWrite(uint[] writeData)
        {
            lock (lockObject)
            {
                try
                {
                    // The monitor is entered again inside the lock block. Monitor is re-entrant,
                    // so this only nests, and the Exit in the finally block balances it.
                    System.Threading.Monitor.Enter(lockObject);

                    // A length that is a whole number of 4096-word buffers is accepted, as is any
                    // leftover of at least MIN_TRANSFER words; for example 4100 words is rejected
                    // because the leftover 4 is below 16, while 4112 is accepted.
                    if ( (writeData.Length % wordsPerBuffer != 0) && ((writeData.Length % wordsPerBuffer) < MIN_TRANSFER) )
                        throw new Exception("Write count not compatible.");

                    // Set the SDP's Internal FPGA data breakup count
                    SetDataCount((uint)writeData.Length);

                    // Transfer to the FPGA
                    xferTo<uint>(bulk_out_endpoint, writeData, writeData.Length, 0);
                }
                catch (Exception ex)
                {
                    throw new Exception("FPGA Write Failed, Error: " + ex.Message);
                }
                finally
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
                return 0;
            }
        }



        internal int FpgaRead(int readLength, out uint[] readData)
        {
         
            int xferedCnt = 0;
            
            lock (lockObject)
            {
                // New ReadData Array
                readData = new uint[readLength];

               

                //Lock the SDP
                try
                {
                    System.Threading.Monitor.Enter(lockObject);

                    if ((readLength % wordsPerBuffer != 0) && ((readLength % wordsPerBuffer) < MIN_TRANSFER))
                        throw new Exception("Read count not compatible.");


                    // Set the number of words that the SDP should expect in return
                    /// Note: effectively sets the number of words to
                    /// move through the state machines from FPGA0 to the Host
                    SetDataCount((uint)readLength);

                    // Move the SM GPIF State Machine into the Read Mode
                    FpgaAsyncBeginRead();

                    // Read the data from the FPGA
                    xferFrom<uint>(bulk_in_endpoint, readData, readLength, 0, out xferedCnt);
                }
                catch (Exception ex)
                {
                    throw new Exception("FPGA Read Failed, Error: " + ex.Message);
                }
                finally
                {
                    // Unlock the SDP
                    System.Threading.Monitor.Exit(lockObject);
                }

            }

            return 0;
        }


        internal void xferTo(uint[] data)
        {
            lock (lockObject)
            {
                // Transfer into the buffer
                xferTo<uint>(data, data.Length, 0);

            }
        }

        // Outputs USB Data from a uint[] array type
        // * Checks to ensure that we have the exact length of memory accessible
        // * ensures the data has M bytes per T element
        internal void xferTo<T>(T[] data, int iLength, int indexOffset) where T : struct
        {
            lock (lockObject)
            {

                int dataTypeSize = Marshal.SizeOf(typeof(T));

                SdpErr err = SdpErr.Success;

                
                // Number of Array Elements
                int byteLength = iLength * dataTypeSize;

                // Memory
                GCHandle gcMem = new GCHandle();                // Pointer to memory
                IntPtr MemAddr = IntPtr.Zero;                   // Address of pointer in memory
                int bytesWritten = 0;
                try
                {
                    // Ensure we don't overflow
                    indexOffset *= dataTypeSize;

                    // Pin the managed memory so the CLR doesn't move it or eat it
                    gcMem = GCHandle.Alloc(data, GCHandleType.Pinned);

                    // Determine the Offset of the Memory Targetted from the Head
                    //  MemAddr = 1st Memory Addr + indexOffset in BYTES
                    MemAddr = new IntPtr(gcMem.AddrOfPinnedObject().ToInt64() + indexOffset);

                    // Ensure we didn't go off the end of the array and runto some other Variable
                    try
                    {
                        // This probes the byte at offset plus length before sending. Because
                        // GCHandle.Free is in the finally block, the array must always be pinned
                        // before this point.
                        Marshal.ReadByte(MemAddr, byteLength);

                    }
                    catch (Exception ex)
                    {
                        throw new ArgumentOutOfRangeException("indexOffset", "Could not access end of Array! Index out of range");
                    }


                    bool locked = false;
                    // Lock the dllImport Resource
                    try
                    {
                        // Command transfers go to endpoint 1, so no endpoint activation here
                        locked = Lock(false);
                        if (!locked)
                        {
                            throw new Exception("Can't lock device. (xferto)");
                        }

                        err = CsaImports.XferOut(devNum, 1, MemAddr, byteLength, out bytesWritten);
                        if (err != SdpErr.Success)
                            throw new Exception("Write error: " + err.ToString());

                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        //Unlock
                        if (locked)
                        {
                            Unlock();
                        }
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // Free the pinned memory
                    gcMem.Free();
                }
            }
        }

        // Outputs USB Data from a uint[] array type
        // * Checks to ensure that we have the exact length of memory accessible
        // * ensures the data has M bytes per T element
        internal void xferTo<T>(int iEndpt, T[] data, int iLength, int indexOffset) where T : struct
        {
            lock (lockObject)
            {

                int dataTypeSize = Marshal.SizeOf(typeof(T));

                SdpErr err = SdpErr.Success;


                // Number of Array Elements
                int byteLength = iLength * dataTypeSize;

                // Memory
                GCHandle gcMem = new GCHandle();                // Pointer to memory
                IntPtr MemAddr = IntPtr.Zero;                   // Address of pointer in memory
                int bytesWritten = 0;

                bool locked = false;
                try
                {
                    // Ensure we don't overflow
                    indexOffset *= dataTypeSize;

                    // Pin the managed memory so the CLR doesn't move it or eat it
                    gcMem = GCHandle.Alloc(data, GCHandleType.Pinned);

                    // Determine the Offset of the Memory Targetted from the Head
                    //  MemAddr = 1st Memory Addr + indexOffset in BYTES
                    MemAddr = new IntPtr(gcMem.AddrOfPinnedObject().ToInt64() + indexOffset);

                    // Ensure we didn't go off the end of the array and runto some other Variable
                    try
                    {
                        Marshal.ReadByte(MemAddr, byteLength);

                    }
                    catch (Exception ex)
                    {
                        throw new ArgumentOutOfRangeException("indexOffset", "Could not access end of Array! Index out of range");
                    }


                    // Lock the dllImport Resource
                    try
                    {
                        // Ensure that we pass the TRUE arg for activating endpoints when using
                        // this lock. Otherwise, a custom endpoint activate may not be achieved.
                        locked = Lock((iEndpt != 1));
                        if (!locked)
                        {
                            throw new Exception("Can't lock device. (xferto)");
                        }

                        err = CsaImports.XferOut(devNum, iEndpt, MemAddr, byteLength, out bytesWritten);
                        if (err != SdpErr.Success)
                            throw new Exception("Write error: " + err.ToString());

                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        //Unlock
                        if (locked)
                        {
                            Unlock();
                        }
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // Free the pinned memory
                    gcMem.Free();
                }
            }

        }




        internal void xferFrom(int numElements, out byte[] data)
        {


            lock (lockObject)
            {
                int xferedCnt = 0;

                // Initialize a new byte Buffer
                data = new byte[numElements];

                xferFrom<byte>(1, data, numElements, 0, out xferedCnt);

            }
        }



        internal void xferFrom(int numElements, out short[] data)
        {
            int xferedCnt = 0;

            lock (lockObject)
            {// Initialize a new short Buffer
                data = new short[numElements];

                xferFrom<short>(1, data, numElements, 0, out xferedCnt);

            }
        }


        internal void xferFrom(int numElements, out uint[] data)
        {
            int xferedCnt = 0;

            lock (lockObject)
            {// Initizlie a new int Buffer
                data = new uint[numElements];

                xferFrom<uint>(1, data, numElements, 0, out xferedCnt);

            }
        }


        internal void xferFrom<T>(int iEndpt, T[] dataOut, int iNumElements, int indexOffset, out int xferedCnt) where T : struct
        {
            lock (lockObject)
            {
                int dataTypeSize = Marshal.SizeOf(typeof(T));

                // Number of Array Elements
                int byteLength = iNumElements * dataTypeSize;

                // Memory
                GCHandle gcMem = new GCHandle();                // Pointer to memory
                IntPtr MemAddr = IntPtr.Zero;                   // Address of pointer in memory
                xferedCnt = 0;


                // Ensure Length
                if (byteLength == 0)
                    return;



                try
                {
                    indexOffset *= dataTypeSize;

                    // Pin the managed memory so the CLR doesn't move it or eat it
                    gcMem = GCHandle.Alloc(dataOut, GCHandleType.Pinned);

                    // Determine the Offset of the Memory Targetted from the Head
                    MemAddr = new IntPtr(gcMem.AddrOfPinnedObject().ToInt64() + indexOffset);

                    // Ensure we didn't go off the end of the array and runto some other Variable
                    try
                    {
                        // This probes the byte just past the requested range; an access fault
                        // there is turned into an out-of-range error before any USB transfer
                        // starts.
                        Marshal.ReadByte(MemAddr, byteLength);

                    }
                    catch (Exception ex)
                    {
                        throw new ArgumentOutOfRangeException("indexOffset", "Could not access end of Array! Index out of range");
                    }



                    // Try to lock the usb driver, so that other processes can't cause the write to happen out of order
                    // * This is different from the DUT Lock
                    bool locked = false;
                    try
                    {
                        locked = Lock((iEndpt != 1));
                        if (!locked)
                        {
                            throw new Exception("Can't lock device. (xferfrom)");
                        }

                        // Send a loopback request to the USB Host
                        SdpErr err = CsaImports.XferIn(devNum, iEndpt, MemAddr, byteLength, out xferedCnt);

                        if (err != SdpErr.Success)
                        {
                            throw new Exception("Read error: " + err.ToString());
                        }


                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        //Unlock
                        if (locked)
                        {
                            Unlock();
                        }
                    }
                }
                catch
                {
                    throw;

                }
                finally
                {
                    // The transferred count is turned from bytes into elements; for example 4096
                    // bytes of uint is 1024 elements, and any leftover partial element is dropped.
                    xferedCnt = xferedCnt / dataTypeSize;
                    gcMem.Free();
                }
            }

        }

        /*---------------------------------------------------
        createHeader
        Create a Header for SDP Communications
        Virtual so it can be overriden
        ---------------------------------------------------*/
        internal virtual uint[] createHeader()
        {
            // create an 128 word array of UInt32
            uint[] data = new uint[512 / sizeof(uint)];

            // Return the Data packet
            return data;
        }

        /*---------------------------------------------------
        SetDataCount
        Configure the value DataCount on the SDP Board's Virtual
        Internal environment. This value is the exact number
        of FPGA words that will be moved through on any 
        transfer of the FPGA.  If you transfer fewer words than
        are configured on the SDP, it will throw it out.
        ---------------------------------------------------*/
        private void SetDataCount(uint dataCount)
        {
            lock (lockObject)
            {
                // Implament data transfer operations
                uint[] dataOut = createHeader();
                byte[] dataIn;

                // Use a single word transaction with the SDP
                dataOut[0] = (uint)sdp_Command.RALDAREN_SDP_CMD_FPGA_SET_DATA_SIZE;

                dataOut[1] = 0;
                dataOut[2] = 1;
                dataOut[3] = 1;

                // Set the # of words on the SDP
                dataOut[4] = dataCount;

                // Send the request
                xferTo(dataOut);

                // Transfer from DUT and get results
                xferFrom(1, out dataIn);

                // Verify the status
                if (!dataIn[0].Equals(0x00))
                    throw new Exception(String.Format("Error occurred while setting the data count. Error Code: {0}", dataIn[0]));
            }
        }

        /*---------------------------------------------------
        FpgaAsyncBeginRead
        Tell the FPGA to begin a read. After this command, all
        reads from the FPGA will move data through the SM
        on the FPGA board.
        ---------------------------------------------------*/
        internal void FpgaAsyncBeginRead()
        {
            lock (lockObject)
            {

                // Implament data transfer operations
                uint[] dataOut = createHeader();

                dataOut[0] = (uint)sdp_Command.RALDAREN_SDP_CMD_FPGA_BEGIN_ASYNC_READ;
                dataOut[1] = 0;
                dataOut[2] = 0;
                dataOut[3] = 0;

                // Send the request
                xferTo(dataOut);
            }
        }

        #endregion



        #region private & protected functions

        // Initializes the CsaImports SDP API
        public static void Init()
        {
            SdpErr err;

            // with default custom vendor specific driver
            try
            {
                // Registers the vendor driver's interface GUID with the native layer so devices
                // bound to that driver can be listed.
                Guid guid = new Guid("{7EE362C2-A453-4976-A14A-0C6A801AD21C}");

                byte[] USB_DRIVER_GUID = guid.ToByteArray();
                err = (CsaImports.AddDeviceGuid(USB_DRIVER_GUID));
            }
            catch (Exception ex)
            {
                throw new Exception("Could not AddDeviceGuid");
            }

            if (err != SdpErr.Success)
            {
                throw new Exception("CsaErr: " + err.ToString());
            }



        }


        // Returns a string array of all ADS8 device paths
        public static string[] ListAllDevices()
        {
            SdpErr err = SdpErr.Success;
            int[] devices = new int[255];
            int deviceFoundCount = 0;

            err = CsaImports.ListAllDevices(devices, devices.Length, out deviceFoundCount);

            if (err != SdpErr.Success)
                throw new Exception("CsaErr: " + err.ToString());

            List<string> devPaths = new List<string>();


            string devPath = "";
            for (int i = 0; i < deviceFoundCount; i++)
            {
                devPath = "";
                // Each device is locked only briefly, to read its info, and is always unlocked
                // before the next one.
                err = CsaImports.DevLock(devices[i], 1000);
                if (err == SdpErr.Success)
                {
                    err = CsaImports.GetDevInfo(devices[i], CsaDevInfo.IsBlacklisted, out devPath);
                    CsaImports.DevUnlock(devices[i]);
                }

                // A device that is no longer found is skipped quietly; any other error ends the
                // listing with an exception.
                if (err != SdpErr.DeviceNotFound)
                {
                    if (err != SdpErr.Success)
                        throw new Exception("CsaErr: " + err.ToString());

                    // The blacklist flag comes back as a string of the form "True" or "False";
                    // only devices that are not blacklisted are added.
                    if (Convert.ToBoolean(devPath) == false)
                    {
                        err = CsaImports.DevLock(devices[i], 1000);
                        if (err == SdpErr.Success)
                        {
                            err = CsaImports.GetDevInfo(devices[i], CsaDevInfo.DevicePath, out devPath);
                            CsaImports.DevUnlock(devices[i]);
                        }
                        if (err == SdpErr.Success)
                            devPaths.Add(devPath);
                        else if (err != SdpErr.DeviceNotFound)
                            throw new Exception("CsaErr: " + err.ToString());
                    }
                }

            }

            return devPaths.ToArray();
        }

        public static void CleanUp()
        {
        }


        public void handleEvents(int DevNum, CsaDevEvt EventType)
        {
            // IF the event bit was set, for Device Removal, then trigger the event
            if (EventType == CsaDevEvt.Detach)
            {
                // Disconnect the USB Driver- no response to clean these up
                return;
            }
        }



        /*---------------------------------------------------
        Dispose
        Dispose the objects bindings to the DLLImport
        ---------------------------------------------------*/
        public void Dispose()
        {
            // This clears the process-wide native event binding, which also affects every other
            // instance.
            CsaImports.BindDeviceEvent(null);
        }



        #endregion

        #region properties




        public byte[] ControlIn(short requestType, short request, ushort wValue, ushort wIndex, short length)
        {
            lock (lockObject)
            {
                SdpErr err;

                // Default buffer to 512 bytes
                uint[] data = new uint[512];

                // Get the Data for the control transfer
                GCHandle pinnedData = new GCHandle();
                pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);

                int byteRecieved = 0;
                bool locked = false;

                try
                {
                    // Lock the resource, must be locked to perform a XFER
                    // and can't nuke the transfer of other processes
                    locked = Lock(true);
                    if (!locked)
                        throw new Exception("Can't lock device. (ControlIn)");

                        // Configure a packet out of 16 nibbles
                        err = CsaImports.ControlTransfer(devNum, (byte)requestType, (byte)request, wValue, wIndex, pinnedData.AddrOfPinnedObject(), length, out byteRecieved);
                        if (err != SdpErr.Success)
                            throw new Exception(err.ToString());

                }
                catch (Exception ex)
                {
                    throw;
                }
                finally
                {
                    if (locked)
                        Unlock();
                    pinnedData.Free();
                }
                {

                    // EP0 Small Descriptor Bulk Transfers Case

                    // There are --byteRecieved nibbles, they are all the same value from the SDP Read Command
                    // So we convert cmd 507b0003 - F8000004   into "byteRecieved" number
                    // of bytes
                    // 
                    // So a read of 3 nibbles returns 0x111 
                    // but a read of 9 nibbles returns 0x444 40 20 05 01 05 00 40 00 00


                    // Declare the byte array of retruend bytes with the right length
                    byte[] ret = new byte[byteRecieved];


                    // Always Point to the 1st 32-bit Value
                    int wordIndex = 0;

                    // Go through 1 byte at a time
                    for (int byteIndex = 0; byteIndex < byteRecieved; byteIndex++)
                    {
                        // Return the 32-bit word, >> 4 nibbles for each byte shifted to | with existing
                        ret[byteIndex] = (byte)((data[wordIndex] >> (((byteIndex % 4)) * 8)) & 0xFF);

                        // When we've gone through 4 bytes advance to the next word index
                        if ((byteIndex % 4) == 3)
                            wordIndex++;

                    }


                    // Pass them back to the caller
                    return ret;

                }
                
            }
        }


        public int Timeout
        {

            set
            {
                lock (lockObject)
                {
                    int devNum;

                    // This uses a local devNum and a separate device lock, not the counted Lock,
                    // so the stored devNum is left untouched.
                    SdpErr err = CsaImports.DevLock(devicePath, out devNum, timeout);
                    if (err != SdpErr.Success)
                        throw new Exception("CsaErr: " + err.ToString());
                    CsaImports.SetXferTimeout(devNum, bulk_out_endpoint, value);
                    CsaImports.SetXferTimeout(devNum, bulk_in_endpoint, value);
                    CsaImports.DevUnlock(devNum);
                }

            }


        }




        //Done 9/21/2012
        public string SerialNumber
        {
            get
            {
                lock (lockObject)
                {
                    string SerialNumberString;

                    //Create NumberIndex array and populates it with the control values needed.
                    //Then passes that array to ControlIn which performs the read.
                    byte[] MACBytes = ControlIn(0x80, 0x06, 0x0303, 0x00, 0x02);
                    MACBytes = ControlIn(0x80, 0x06, 0x0303, 0x00, MACBytes[0]);

                    // The descriptor is decoded as UTF-16. The first character holds the length
                    // and type bytes, so it is cut off.
                    SerialNumberString = Encoding.Unicode.GetString(MACBytes).Substring(1);

                    return SerialNumberString;
                }
            }
        }

        


        /*---------------------------------------------------
           BuildDateTime
           Returns the Build Date/Time as a DateTime object
       ---------------------------------------------------*/
        public DateTime BuildDateTime
        {
            get
            {
                lock (lockObject)
                {
                    try
                    {
                        uint[] header = createHeader();

                        // Tell the device to return the DevLoaderVerRetStruct (Build Date)
                        header[0] = (uint)sdp_Command.RALDAREN_SDP_CMD_GET_FW_VERSION;
                        header[1] = 0;      // unused on version_get command
                        header[2] = 32;     // # Bytes in Date structure
                        header[3] = 0;      // unused on version_get command

                        // Write the packet to the SDP
                        xferTo(header);


                        // Transfer from DUT and get results
                        byte[] dataRx;
                        xferFrom(32, out dataRx);

                        // The date is 11 ASCII bytes at offset 8 and the time is 8 bytes at offset
                        // 20 of the 32-byte reply; both are joined and parsed with the invariant
                        // culture.
                        byte[] Day = new byte[11];
                        for (int i = 0; i < 11; i++) Day[i] = dataRx[8 + i];

                        byte[] Time = new byte[8];
                        for (int i = 0; i < 8; i++) Time[i] = dataRx[20 + i];

                        string displayDate = Encoding.ASCII.GetString(Day);
                        string displayTime = Encoding.ASCII.GetString(Time);

                        string displayDateTime = displayDate + " " + displayTime;

                        // Return the valid DateTime value
                        return DateTime.Parse(displayDateTime, System.Globalization.CultureInfo.InvariantCulture);

                    }
                    catch (Exception ex)
                    {
                        // Any read or parse failure is wrapped so the caller sees one error type,
                        // with the cause kept as the inner exception.
                        throw new Exception("The firmware revision could not be read from the ADS8", ex);
                    }
               

                }
            }
        }



        public string DevicePath
        {
            get { return devicePath; }
        }


        //Done 9/21/2012
        public bool Lock(bool activateEndpoints)
        {
            return Lock(10000, activateEndpoints);
        }



        /// <summary>
        /// Locking is counted. Only the first Lock opens the device handle and sets devNum, and
        /// nested calls just raise the count, so every successful Lock needs exactly one Unlock.
        /// </summary>
        public bool Lock(int timeout, bool activateEndpoints)
        {
            // If this is the first lock, actually lock the resource (otherwise, we don't need
            // to lock it again, just add to the lock count to release the lock times)
            if (lockCount == 0)
            {
                SdpErr err = SdpErr.Success;

                // Lock the devices string/dll count with a sub-resource
                err = CsaImports.DevLock(devicePath, out devNum, timeout);

                // Check for any errors in the return
                if (err == SdpErr.Success)
                {
                    lockCount++;
                }
                else
                    return false;

                // Activate the required endpoints
                if (activateEndpoints)
                {
                    // Endpoints are activated only on the first lock of a nesting chain; a nested
                    // Lock(true) under an outer Lock(false) does not activate them.
                    if (lockCount == 1)
                    {
                        // ActivateRequiredEndPoints calls Lock again, and that nested call only
                        // raises the count because lockCount is already 1.
                        try
                        {
                            ActivateRequiredEndPoints();
                        }
                        catch
                        {
                            Unlock();
                            throw;
                        }
                    }
                }
            }
            else
            {
                lockCount++;
            }

            if (lockCount > 0)
                return true;
            else
                return false;
        }




        //Done 9/21/2012
        public void Unlock()
        {
            // Dropping the count to zero releases the device handle, and devNum goes back to -1
            // until the next first Lock.
            lockCount--;

            if (lockCount == 0)
            {
                SdpErr err = CsaImports.DevUnlock(devNum);

                devNum = -1;
            }

            // The count is reset before the throw, so later Lock calls start again from zero. The
            // message always shows 0 because the count is reset first.
            if (lockCount < 0)
            {
                lockCount = 0;
                throw new Exception("lock count has gone negative " + lockCount);
            }


        }


        // Done 9/21/2012
        internal short[] GetCarrierVoltages()
        {
            int readLength;
            uint[] fpgaControl;
            short[] voltages;

            lock (lockObject)
            {
                readLength = 0;
                voltages = null;
                try
                {
                    // Both this object and lockObject are monitored here, and each is released in
                    // its own finally block, in reverse order.
                    System.Threading.Monitor.Enter(this);
                    System.Threading.Monitor.Enter(lockObject);
                    try
                    {
                        fpgaControl = createHeader();
                        fpgaControl[0] = (uint)sdp_Command.RALDAREN_SDP_CMD_FPGA_READ_VOLTAGES;
                        fpgaControl[1] = 0;     // unused on this operation
                        // The header asks for 24 while the read below takes 12 shorts, which is 24
                        // bytes.
                        fpgaControl[2] = 24;     // Send and Return a buffer of 24 int words
                        fpgaControl[3] = 0;     // unused on this operation
                        xferTo(fpgaControl);

                        xferFrom(12, out voltages);
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(lockObject);
                    }
                    
                }
                catch (Exception ex)
                {
                    readLength = -1;
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }


                // Any failure in the transfer is hidden from the caller and returned as null
                // instead of an exception.
                return (readLength == 0) ? voltages : null;
            }
        }



        internal void ActivateRequiredEndPoints()
        {
            lock (lockObject)
            {
                bool locked = false;
                try
                {
                    // Lock(false) is needed here, because Lock(true) would call this method again
                    // on the first lock.
                    locked = Lock(false);
                    if (!locked)
                    {
                        throw new Exception("Can't lock device. (FPGAControl)");
                    }
                    uint[] fpgaControl = createHeader();
                    fpgaControl[0] = (uint)sdp_Command.RALDAREN_SDP_CMD_FX3_ACTIVATE_ENDPOINTS;
                    fpgaControl[1] = 0;     // unused on this operation
                    // The first data word and the timeout word of 5000 ms are passed to the
                    // firmware as they stand.
                    fpgaControl[2] = 1;     // Configure End Point 0, 1, 2
                    fpgaControl[3] = 2;     // Send and Return a buffer of 2 int words
                    fpgaControl[4] = 5000;  // Configure Timeout of 5000 mS
                    fpgaControl[5] = 0;     // Configure 0 more words coming in

                    xferTo(fpgaControl);

                    byte[] dataRx;
                    xferFrom(1, out dataRx);

                    // Any nonzero status means the endpoints could not be claimed, which the
                    // message puts down to another application.
                    if (dataRx[0] != 0)
                        throw new Exception("Can't activate required US endpoints. May be in use by another application.");
                }
                catch
                {
                    throw;
                }
                finally
                {
                    if (locked)
                    {
                        Unlock();
                    }
                }
            }
        }


        /*---------------------------------------------------
        ProgramFpga
        Download the specified person's pre-converted 
        file to the FPGA instead of going through SD Card
        ---------------------------------------------------*/
        public void ProgramFpga(Stream readStream)
        {
            ProgramFpga(readStream, null);
        }



        /*---------------------------------------------------
        Program FPGA
        Downlad the specified person's Host PC File.BIN to
        the FPGA over USB. 
        ---------------------------------------------------*/
        public void ProgramFpga(Stream readStream, BackgroundWorker worker)
        {
            int offset = 0;
            uint[] dataOut;
            byte[] dataIn;
            byte[] status;
            int readLength;
            BinaryReader binReader = null;
            int percentToReport = 0;
            bool locked = false;


            // Ensure GPIF is in HSDAC Mode
            SetFpgaGpifMode(GpifMode.HSDAC);

            try
            {
                // Lock the Interface
                Monitor.Enter(lockObject);
                locked = Lock(true);
                if (!locked)
                    throw new Exception("Can't lock device. (ProgramFpga)");

                // New the Packet
                dataOut = createHeader();

                // new data transfer buffer
                dataIn = new byte[MAX_PROGRAM_PACKET_SIZE];


                // Files are passed to us as streams to get a bobyte stream
                binReader = new BinaryReader(readStream);
                readLength = binReader.Read(dataIn, 0, dataIn.Length);

                // Serial Bitstream PROM requires MSB-first bits... so swap the bits in each byte 
                // of the FPGA file
                for (int i = 0; i < readLength; i++)
                    dataIn[i] = ReverseBitsWith4Operations(dataIn[i]);

                //------------------- Wite Data to The Device --------------------

                // Tell it to write the FPGA, the length of file, and the response size
                dataOut[0] = (uint)sdp_Command.RALDAREN_SDP_CMD_PROGRAM_FPGA;
                dataOut[1] = 0;
                dataOut[2] = 1;
                dataOut[3] = 1;
                // A 1 in the first data word marks the start of a new file, and a 0 in the same
                // word marks its end.
                dataOut[4] = 1;           // this is the start of a new file, so reset the FPGA

                xferTo(dataOut);

                // Read back the status
                xferFrom(1, out status);
                if (status[0] != 0)
                    throw new Exception("FPGA Configuration not successful!");
                else
                {
                    // Until we hit the end of the file
                    while ((((int)readLength > 0)) && (readLength == (int)MAX_PROGRAM_PACKET_SIZE))
                    {
                        try
                        {

                            if ((worker != null))
                            {
                                // Progress is computed from bytes already sent over the total
                                // stream length, so the stream must support Length; for example
                                // 51200 of 204800 bytes reports 25.
                                int currentPercentValue = ((int)(((double)offset / (double)readStream.Length) * 100));
                                // Progress is reported only when the whole percentage rises, so
                                // each value goes to the worker at most once.
                                if (currentPercentValue > percentToReport)
                                {
                                    percentToReport = currentPercentValue;
                                    worker.ReportProgress(currentPercentValue);
                                }
                            }

                            // Write the actual file in 256 byte chunks

                            // Write out the buffer
                            xferTo<byte>(bulk_out_endpoint, dataIn, readLength, 0);


                            // Advance the file offset
                            offset += readLength;

                            // re-read in another buffer
                            readLength = binReader.Read(dataIn, 0, (int)MAX_PROGRAM_PACKET_SIZE);

                            // swap the bits
                            for (int i = 0; i < readLength; i++)
                                dataIn[i] = ReverseBitsWith4Operations(dataIn[i]);


                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Error: " + ex.Message);

                        }
                    }


                    // Finish the FPGA Configuration end-of-file
                    // with one last write of the remaining partial buffer

                    // Write out the buffer
                    xferTo<byte>(bulk_out_endpoint, dataIn, readLength, 0);

                    // Finish the FPGA Configuration end-of-file
                    dataOut[0] = (uint)sdp_Command.RALDAREN_SDP_CMD_PROGRAM_FPGA;
                    dataOut[1] = 0;
                    dataOut[2] = 1;
                    dataOut[3] = 1;
                    dataOut[4] = 0; // Zero marks the End of the File Stream
                    xferTo(dataOut);

                    // Read back the real status
                    xferFrom(1, out status);
                    // Only a status of 1 counts as a failure here, unlike the start command above,
                    // which treats any nonzero value as an error.
                    if (status[0] == 1)
                        throw new Exception("FPGA Configuration not successful!");
                }

                // Restore the FPGA to HSDAC Mode
                SetFpgaGpifMode(GpifMode.HSDAC);

                // Flash the LEDfor the new programming
                for (int i = 0; i < 3; i++)
                    FlashLed();
            }
            finally
            {
                // check if binReader was ever initialized and close it
                // if it was not initialized due to an error it should
                // not be called.
                if (binReader != null)
                    binReader.Close();
                // This runs even when the bit reader was never opened, and balances the Lock
                // call above only when that Lock succeeded.
                if (locked)
                    Unlock();
                Monitor.Exit(lockObject);
            } 

        }


        protected static byte ReverseBitsWith4Operations(byte b)
        {
            // Reverses the bit order of one byte with a multiply, mask and multiply on 64-bit
            // values, with no loop; for example 0x01 becomes 0x80 and 0x0F becomes 0xF0.
            return (byte)(((b * 0x80200802UL) & 0x0884422110UL) * 0x0101010101UL >> 32);
        }


        #endregion


        #region static fields

        #endregion
    }
}
