/*
 * Drives a USB instrument through NI-VISA raw USB control and bulk transfers: it loads
 * configuration images, streams two-channel sample vectors into the device's memory, and starts,
 * stops and tunes playback. Register access uses vendor request 3 on 32-bit registers at FPGA_BASE
 * and above, and most higher-level members are built on Dev_SetFpgaValue and Dev_GetFpgaValue.
 * Configuration and vector downloads reshape caller data (bit-reversed images; 16-bit samples in
 * groups of eight per channel) and send it over bulk pipe 2 between start and end control
 * requests. The async variants share one worker-thread field and an isAsync flag that turns on
 * progress events. Several setters merge cached fields (play mode, sync input, start address,
 * frame sync mode) into full register writes, so those fields must stay in step with the hardware.
 */
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;
using DortaTor.IXNEBEX.Licensing;
using DortaTor.IXNEBEX.UI;
using DortaTor.Vector.Common;
using Microsoft.Win32;
using NationalInstruments.VisaNS;
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.Hardware.IXNEBEX2
{
    /// <summary>
    /// One instance stands for one VISA resource and owns the UsbRaw session for it. The SPI port,
    /// idle pattern, firmware and unit-control helpers all get this instance, and the internal usb
    /// field and Dev_ register methods are what they can reach it through.
    /// </summary>
    public class IXNEBEX2Device : IHardwareDevice, IDisposable
    {
        #region Public Functions

        #region Register Descriptions

        //0x8000 - Base Address
        private const int FPGA_BASE = 0x8000;

        // Register Offsets
        private const int REGA_REV = FPGA_BASE;
        /// <summary>
        /// Each REGA_ constant is an absolute 16-bit register address passed to Dev_GetFpgaValue or
        /// Dev_SetFpgaValue. ReadRegister and WriteRegister take offsets relative to FPGA_BASE
        /// instead, so ReadRegister(0x04) reads the same register as REGA_DATE.
        /// </summary>
        private const int REGA_DATE = FPGA_BASE + 0x04;
        /// <summary>
        /// Read by CurrentConfiguration, which maps the loaded-image code in this register to one
        /// of the configuration name strings.
        /// </summary>
        private const int REGA_LOAD = FPGA_BASE + 0x08;
        private const int REGA_MASTER_INT_STATUS = FPGA_BASE + 0x10;
        private const int REGA_MASTER_INT_ENABLE = FPGA_BASE + 0x14;
        private const int REGA_CL_INT_STATUS = FPGA_BASE + 0x50;
        private const int REGA_CL_INT_ENABLE = FPGA_BASE + 0x54;
        private const int REGA_CL_INT_TEST = FPGA_BASE + 0x58;
        private const int REGA_SPI_CFG = FPGA_BASE + 0x80;
        private const int REGA_SPI_ACC_CONTROL = FPGA_BASE + 0x84;
        private const int REGA_SPI_STATUS = FPGA_BASE + 0x88;
        private const int REGA_SPI_DATA = FPGA_BASE + 0x8c;
        private const int REGA_LED_CONTROL = FPGA_BASE + 0xb0;
        private const int REGA_DP_MULTI_MODE = FPGA_BASE + 0x120;
        private const int REGA_PATTERN0 = FPGA_BASE + 0x130;
        private const int REGA_PATTERN1 = FPGA_BASE + 0x134;
        private const int REGA_PATTERN2 = FPGA_BASE + 0x138;
        private const int REGA_PATTERN3 = FPGA_BASE + 0x13c;
        /// <summary>
        /// DownloadAnyVectorType reads this register as ReadRegister(0x144) and needs the value 3
        /// before it streams any samples.
        /// </summary>
        private const int REGA_DCM_STATUS = FPGA_BASE + 0x144;
        private const int REGA_DP_INT_STATUS = FPGA_BASE + 0x150;
        private const int REGA_DP_INT_ENABLE = FPGA_BASE + 0x154;
        private const int REGA_DP_INT_TEST = FPGA_BASE + 0x158;
        private const int REGA_DP_ERR_INFO = FPGA_BASE + 0x15c;
        /// <summary>
        /// DownloadAnyVectorType reads this register as ReadRegister(0x170) and needs the value 3
        /// before it streams any samples.
        /// </summary>
        private const int REGA_MEMINIT_STATUS = FPGA_BASE + 0x170;
        /// <summary>
        /// Memory access mode. In this file it is 0x1 before a vector write, 0x2 before
        /// UploadDataVector reads, 0x3 when StartPlayback begins and 0x0 in StopPlayback.
        /// </summary>
        private const int REGA_MEM_ACC_CONTROL = FPGA_BASE + 0x180;
        private const int REGA_MEM_WR_ADDR = FPGA_BASE + 0x184;
        private const int REGA_MEM_RD_ADDR = FPGA_BASE + 0x188;
        private const int REGA_MEM_RD_STATUS = FPGA_BASE + 0x18c;
        /// <summary>
        /// Bit 0 is the play mode and bit 1 the sync-input enable. PlayMode and EnableSyncInput
        /// always write both bits together from their cached fields.
        /// </summary>
        private const int REGA_TX_MODE = FPGA_BASE + 0x1a0;
        /// <summary>
        /// Bit 0 runs playback and bit 2 is pulsed by StopPlayback and ResetTxInterface. Bits 3 and
        /// up hold the frame sync code from frame_sync_bits, which every playback write ORs back
        /// in.
        /// </summary>
        private const int REGA_TX_CONTROL = FPGA_BASE + 0x1a4;
        private const int REGA_TX_STATUS = FPGA_BASE + 0x1a8;
        private const int REGA_TX_START_ADDR = FPGA_BASE + 0x1ac;
        private const int REGA_TX_LENGTH = FPGA_BASE + 0x1b0;
        private const int REGA_TX_COUNT = FPGA_BASE + 0x1b4;
        /// <summary>
        /// Writing 1 here comes before each read of REGA_TX_FREQ_COUNT in DataClockDetected and
        /// DataClockFrequency.
        /// </summary>
        private const int REGA_TX_LATCH_CONTROL = FPGA_BASE + 0x1c0;
        private const int REGA_TX_FREQ_COUNT = FPGA_BASE + 0x1d0;
        private const int REGA_SW_RSVD_0 = FPGA_BASE + 0x1e0;
        private const int REGA_SW_RSVD_1 = FPGA_BASE + 0x1e4;
        private const int REGA_SW_RSVD_2 = FPGA_BASE + 0x1e8;
        private const int REGA_SW_RSVD_3 = FPGA_BASE + 0x1ec;

        // Memory Window offset
        private const int REGA_MEM_DATA = FPGA_BASE + 0x300;
        private const int REGA_MEM_END = FPGA_BASE + 0x300;

        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// The order matters: usb must exist before the DeviceIndex accesses below, because each
        /// one is a live control transfer to this device. The helper objects get this instance
        /// before the index is resolved, and the license check runs before any other device is
        /// opened.
        /// </summary>
        public IXNEBEX2Device(string resourceName)
        {
            resource_string = resourceName;
            usb = new UsbRaw(resource_string);
            spi_port = new IXNEBEX2SPIport(this);
            idle_object = new IXNEBEX2IdlePattern(this);
            firmware_object = new IXNEBEX2Firmware(this);
            LicenseCheck licCheck = new LicenseCheck();
            licCheck.CheckLicense();

            ArrayList deviceNums = new ArrayList();
            // Finds every raw USB VISA resource with the same vendor and product IDs as this
            // device, including this one.
            string[] dev_resources = ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x0723::?*::RAW");
            for (int i = 0; i < dev_resources.Length; i++)
            {
                // Skips this device so that its own stored index is not counted as taken by
                // another unit.
                if (dev_resources[i] != resource_string)
                {
                    UsbRaw tmpObj = new UsbRaw(dev_resources[i]);
                    // Uses the same vendor request 4 read as the DeviceIndex getter, but on a
                    // short-lived session for the other unit, which is disposed straight after one
                    // byte is read.
                    byte[] reading = tmpObj.ControlIn((short)0xC0, (short)4, (short)0, (short)2, (short)1);
                    // reading[0] is a byte, so the list holds boxed bytes. The (Byte) casts in the
                    // Contains calls below are needed because a boxed int never equals a boxed
                    // byte.
                    deviceNums.Add(reading[0]);
                    tmpObj.Dispose();
                }
            }
            // If another attached unit already holds this device's stored index, the index is
            // cleared to 0 and then reassigned below.
            if ((DeviceIndex > 0) && (deviceNums.Contains((Byte)DeviceIndex)))
            {
                DeviceIndex = 0;
            }
            // Picks the lowest index from 1 to 14 that no other unit holds and writes it to the
            // device. For example, if other units hold 1 and 2, this device gets 3. If all
            // fourteen are taken, the index stays 0.
            if (DeviceIndex == 0)
            {
                for (int i = 1; i < 15; i++)
                {
                    if (!deviceNums.Contains((Byte)i))
                    {
                        DeviceIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The finalizer does nothing, so the USB session is released only through Dispose.
        /// </summary>
        ~IXNEBEX2Device()
        {
        }

        /// <summary>
        /// Disposes only the UsbRaw session and leaves the field set. Dev_SetFpgaValue and
        /// Dev_GetFpgaValue also call this when VISA reports a lost connection.
        /// </summary>
        public void Dispose()
        {
            if (usb != null)
                usb.Dispose();
        }

        #endregion

        #region Device Identifiers

        public string VISA_Resource
        {
            get { return resource_string; }
        }

        /// <summary>
        /// Two instances are equal when they name the same VISA resource, whatever their cached
        /// state.
        /// </summary>
        public override bool Equals(object obj)
        {
            if ((obj is IXNEBEX2Device) && ((IXNEBEX2Device)obj).VISA_Resource == VISA_Resource)
                return true;
            return false;
        }

        /// <summary>
        /// Equality compares VISA resource names, and the hash comes from the same name, so two
        /// equal devices give the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return (resource_string ?? "").GetHashCode();
        }

        public override string ToString()
        {
            // Returns the default object string, which is the type name, not the resource or the
            // friendly name.
            return base.ToString();
        }

        public string FriendlyName
        {
            get { return "IXNEBEX2"; }
        }

        /// <summary>
        /// The index is stored on the device and not in this object. The getter reads one byte
        /// through vendor request 4, so it lies between 0 and 255. The setter sends the value as
        /// the request's wValue, with index 2.
        /// </summary>
        public int DeviceIndex
        {
            get
            {
                byte[] result = usb.ControlIn(0xC0, 4, 0, 2, 1);
                return result[0];
            }

            set
            {
                usb.ControlOut(0x40, 4, (short)value, 2);
            }
        }

        #endregion

        #region Vector Data Properties
        /// <summary>
        /// Read only by DownloadAnyVectorType. With AlignMSB each sample is shifted up so that its
        /// top bit lands in bit 15. The default is AlignLSB.
        /// </summary>
        public DataAlignmentE DataAlignment
        {
            get { return dataAlignment; }
            set { dataAlignment = value; }
        }

        /// <summary>
        /// Sample width in bits, 16 by default. DownloadAnyVectorType packs only widths from 9 to
        /// 16 and throws NotImplementedException for the others.
        /// </summary>
        public int DataWidth
        {
            get { return dataWidth; }
            set { dataWidth = value; }
        }
        #endregion

        #region IdlePattern
        public IHardwareIdlePattern IdlePattern
        {
            get
            {
                return idle_object;
            }
        }
        #endregion


        /// <summary>
        /// Builds a new plugin object on every call; no instance is cached.
        /// </summary>
        public IndividualUnitControl UnitControl()
        {
            return new IndividualUnitPlugin(this);
        }


        #region Configuration Files

        /// <summary>
        /// Lists the same eight names that the switch statements in the DownloadConfiguration
        /// methods map to image files, in a fixed order.
        /// </summary>
        public string[] AvailableConfigurations
        {
            get
            {
                ArrayList retVal = new ArrayList();
                retVal.Add(LVDS_STRING);
                retVal.Add(LVDS_S_STRING);
                retVal.Add(LVCMOS33SMA_STRING);
                retVal.Add(LVCMOS25SMA_STRING);
                retVal.Add(LVCMOS18SMA_STRING);
                retVal.Add(LVCMOS33DCO_STRING);
                retVal.Add(LVCMOS25DCO_STRING);
                retVal.Add(LVCMOS18DCO_STRING);
                return (string[])retVal.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Reads the loaded-image code from REGA_LOAD and maps it to a name. Code 0 counts as LVDS
        /// only if the version register reads nonzero. Unmapped codes such as 4 or 9 give an empty
        /// string.
        /// </summary>
        public string CurrentConfiguration
        {
            get
            {
                ulong res = Dev_GetFpgaValue(REGA_LOAD);
                switch (res)
                {
                    case 0:
                        if (ConfigurationVersion > new Version(0, 0, 0, 0))
                            return LVDS_STRING;
                        break;
                    case 1:
                        return LVCMOS33SMA_STRING;
                    case 2:
                        return LVCMOS25SMA_STRING;
                    case 3:
                        return LVCMOS18SMA_STRING;
                    case 5:
                        return LVCMOS33DCO_STRING;
                    case 6:
                        return LVCMOS25DCO_STRING;
                    case 7:
                        return LVCMOS18DCO_STRING;
                    case 8:
                        return LVDS_S_STRING;
                    case 0x11:
                        return "AD9789 Config";
                }
                return "";
            }
        }

        /// <summary>
        /// Maps a configuration name to an image file under the install path from the registry,
        /// plus an io_voltage code. It reads the whole file and loads it with
        /// DownloadConfigurationBytes. The io_voltage field is set as a side effect and is what
        /// that call sends to the device.
        /// </summary>
        public bool DownloadConfiguration(string config)
        {
            string path = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DortaTor\\IXNEBEX\\", "Path", "");
            string configFile = "";
            // The 3.3 V names set code 0, the 2.5 V and LVDS names set code 1, and the 1.8 V names
            // set code 2.
            switch (config)
            {
                case LVDS_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVDS.bin";
                    io_voltage = (1);
                    break;
                case LVDS_S_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVDS-S.bin";
                    io_voltage = (1);
                    break;
                case LVCMOS33SMA_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS33.bin";
                    io_voltage = (0);
                    break;
                case LVCMOS25SMA_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS25.bin";
                    io_voltage = (1);
                    break;
                case LVCMOS18SMA_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS18.bin";
                    io_voltage = (2);
                    break;
                case LVCMOS33DCO_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS33_dco.bin";
                    io_voltage = (0);
                    break;
                case LVCMOS25DCO_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS25_dco.bin";
                    io_voltage = (1);
                    break;
                case LVCMOS18DCO_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS18_dco.bin";
                    io_voltage = (2);
                    break;
                default:
                    // A string that is not one of the listed names is used directly as a file
                    // path, with io_voltage code 1.
                    configFile = config;
                    io_voltage = (1);
                    break;
            }

            // A missing or unreadable file throws here, before any USB traffic, so the device is
            // left untouched.
            FileStream config_file_object = new FileStream(configFile, FileMode.Open, FileAccess.Read);
            BinaryReader breader = new BinaryReader(config_file_object);
            byte[] configbytes = breader.ReadBytes((int)config_file_object.Length);
            config_file_object.Close();
            bool retVal = DownloadConfigurationBytes(configbytes);
            configbytes = null;
            return retVal;
        }

        /// <summary>
        /// Same mapping and load as DownloadConfiguration, except that it returns true at once when
        /// the requested name already matches CurrentConfiguration, which skips the file read and
        /// the reload.
        /// </summary>
        public bool DownloadConfigurationNoReload(string config)
        {
            // The comparison is against the name that CurrentConfiguration decodes from REGA_LOAD,
            // so a file path passed as config goes on to the full load.
            if (config == CurrentConfiguration) return true;
            string path = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DortaTor\\IXNEBEX\\", "Path", "");
            string configFile = "";
            switch (config)
            {
                case LVDS_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVDS.bin";
                    io_voltage = (1);
                    break;
                case LVDS_S_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVDS-S.bin";
                    io_voltage = (1);
                    break;
                case LVCMOS33SMA_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS33.bin";
                    io_voltage = (0);
                    break;
                case LVCMOS25SMA_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS25.bin";
                    io_voltage = (1);
                    break;
                case LVCMOS18SMA_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS18.bin";
                    io_voltage = (2);
                    break;
                case LVCMOS33DCO_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS33_dco.bin";
                    io_voltage = (0);
                    break;
                case LVCMOS25DCO_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS25_dco.bin";
                    io_voltage = (1);
                    break;
                case LVCMOS18DCO_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS18_dco.bin";
                    io_voltage = (2);
                    break;
                default:
                    configFile = config;
                    io_voltage = (1);
                    break;
            }

            FileStream config_file_object = new FileStream(configFile, FileMode.Open, FileAccess.Read);
            BinaryReader breader = new BinaryReader(config_file_object);
            byte[] configbytes = breader.ReadBytes((int)config_file_object.Length);
            config_file_object.Close();
            return DownloadConfigurationBytes(configbytes);
        }

        /// <summary>
        /// Returns false if any step throws, and true otherwise. The image is sent over bulk pipe 2
        /// between a vendor request 1 that carries io_voltage and a closing request 1 with value 0,
        /// with 100 ms pauses before and after the closing request.
        /// </summary>
        public bool DownloadConfigurationBytes(byte[] config)
        {
            try
            {
                usb.BulkOutPipe = 2;
                //The configuration is sent MSB first, so reverse
                //the bit order of each byte before sending
                for (int i = 0; i < config.Length; i++)
                {
                    byte newByte = 0;
                    for (int bitcount = 0; bitcount < 8; bitcount++)
                    {
                        if ((config[i] & (1 << bitcount)) > 0)
                            newByte = (byte)(newByte | (0x80 >> bitcount));
                    }
                    // The caller's array is changed in place. For example, 0x0B (00001011) becomes
                    // 0xD0 (11010000), and 0x01 becomes 0x80.
                    config[i] = newByte;
                }
                // io_voltage comes from the last DownloadConfiguration call. If this method is
                // called directly without one, it holds the last value set, or 0 if none was.
                usb.ControlOut(0x40, 1, io_voltage, 1);
                Async_TotalBytes = config.Length;
                // Writes in 512-byte chunks and waits for each one with EndWrite before sending
                // the next, so only one transfer is in flight at a time.
                for (int i = 0; i < config.Length; i += 512)
                {
                    IAsyncResult ar = usb.BeginWrite(config, i, Math.Min(config.Length - i, 512));
                    usb.EndWrite(ar);
                    // Progress is reported only when called from the async path. For example, with
                    // a 1000-byte image, the first chunk reports (int)(512 / 1000 * 100) = 51 and
                    // the second reports 100.
                    if (isAsync)
                    {
                        Async_DownloadedBytes = i + Math.Min(config.Length - i, 512);
                        if (DownloadConfigurationStatusUpdate != null)
                            DownloadConfigurationStatusUpdate((int)(((double)Async_DownloadedBytes / (double)Async_TotalBytes) * 100));
                    }
                }
                System.Threading.Thread.Sleep(100);
                usb.ControlOut(0x40, 1, 0, 0);
                System.Threading.Thread.Sleep(100);
                config = null;
            }
            catch (Exception ex)
            {
                // Sends the closing request 1 on failure too, so the device leaves configuration
                // mode before false is returned.
                usb.ControlOut(0x40, 1, 0, 0);
                return false;
            }
            return true;
        }
        #endregion
        #region Config Download (Async)

        public event DownloadDataVectorCompletedEventHandler DownloadDataVectorAsyncCompleted;
        public event DownloadDataVectorStatusUpdateEventHandler DownloadDataVectorStatusUpdate;
        public event DownloadDataVectorErrorEventHandler DownloadDataVectorError;
        public event DownloadConfigurationCompletedEventHandler DownloadConfigurationAsyncCompleted;
        public event DownloadConfigurationErrorEventHandler DownloadConfigurationAsyncError;
        public event DownloadConfigurationStatusUpdateEventHandler DownloadConfigurationStatusUpdate;
        public event SynchronizationModeEventHandler SynchronizationModeChanged;
        public event PlayStatusEventHandler PlayStatusChanged;
        /// <summary>
        /// A single thread field shared by every async configuration and vector download. All the
        /// Async methods check it and start a new thread only when it is null or no longer alive.
        /// </summary>
        Thread AsyncDownloadThread;
        /// <summary>
        /// Set only while a worker thread runs a download. It makes DownloadConfigurationBytes and
        /// DownloadAnyVectorType update progress fields and raise status events.
        /// </summary>
        bool isAsync = false;
        /// <summary>
        /// Shared by the configuration and vector paths. It counts bytes for a configuration and
        /// samples for a vector.
        /// </summary>
        int Async_DownloadedBytes;
        int Async_TotalBytes;

        /// <summary>
        /// Runs on the worker thread. The completed event fires whether the load returned true or
        /// false, and it reports the version and build date read back from the device after the
        /// load.
        /// </summary>
        private void StartAsyncConfig(object config)
        {
            isAsync = true;
            this.DownloadConfigurationBytes((byte[])config);
            if (DownloadConfigurationAsyncCompleted != null)
                DownloadConfigurationAsyncCompleted(ConfigurationVersion, ConfigurationBuildDate);
            isAsync = false;
        }

        /// <summary>
        /// Works like DownloadConfiguration, but only the byte transfer runs on the worker thread.
        /// Name mapping, io_voltage selection and the file read happen on the calling thread, so
        /// file errors reach the caller directly.
        /// </summary>
        public void DownloadConfigurationAsync(string config)
        {
            string path = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DortaTor\\IXNEBEX\\", "Path", "");
            string configFile = "";
            switch (config)
            {
                case LVDS_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVDS.bin";
                    io_voltage = (1);
                    break;
                case LVDS_S_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVDS-S.bin";
                    io_voltage = (1);
                    break;
                case LVCMOS33SMA_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS33.bin";
                    io_voltage = (0);
                    break;
                case LVCMOS25SMA_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS25.bin";
                    io_voltage = (1);
                    break;
                case LVCMOS18SMA_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS18.bin";
                    io_voltage = (2);
                    break;
                case LVCMOS33DCO_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS33_dco.bin";
                    io_voltage = (0);
                    break;
                case LVCMOS25DCO_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS25_dco.bin";
                    io_voltage = (1);
                    break;
                case LVCMOS18DCO_STRING:
                    configFile = path + "\\FPGA Configurations\\mars2.LVCMOS18_dco.bin";
                    io_voltage = (2);
                    break;
                default:
                    configFile = config;
                    io_voltage = (1);
                    break;
            }

            FileStream config_file_object = new FileStream(configFile, FileMode.Open, FileAccess.Read);
            BinaryReader breader = new BinaryReader(config_file_object);
            byte[] configbytes = breader.ReadBytes((int)config_file_object.Length);
            config_file_object.Close();

            // Only one background operation is allowed at a time across configuration and vector
            // downloads, because they share one thread field. A thread that has finished does not
            // count; one that is sleeping or blocked does.
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(this.StartAsyncConfig));
                AsyncDownloadThread.Start(configbytes);
            }
            else
            {
                throw new InvalidOperationException("An asynchronous operation is already in progress");
            }

        }

        /// <summary>
        /// Starts the byte transfer on the worker thread with the current io_voltage value. Like
        /// the synchronous version, it bit-reverses the caller's array in place.
        /// </summary>
        public void DownloadConfigurationBytesAsync(byte[] config)
        {
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(this.StartAsyncConfig));
                AsyncDownloadThread.Start(config);
            }
            else
            {
                throw new InvalidOperationException("An asynchronous operation is already in progress");
            }
        }

        /// <summary>
        /// Aborts the shared thread, whichever configuration or vector operation it is running.
        /// </summary>
        public void DownloadConfigurationAsyncCancel()
        {
            AsyncDownloadThread.Abort();
        }

        #endregion
        #region Config Download (Sync)


        #endregion
        #region Vector Download (Sync)

        /// <summary>
        /// Takes the longer dimension as the sample count, so a 2×1000 array and a 1000×2 array
        /// both give 1000 samples. DownloadAnyVectorType then chooses row or column indexing from
        /// the array's shape.
        /// </summary>
        public bool DownloadDataVectorInt2D(int[,] data)
        {
            bool retVal = this.DownloadAnyVectorType(data, Math.Max((int)data.GetLength(0), (int)data.GetLength(1)), false);
            data = null;
            // Forces a collection and waits for finalizers after every download, so the large
            // temporary arrays are reclaimed before the method returns.
            GC.Collect(); GC.WaitForPendingFinalizers();
            return retVal;
        }

        public bool DownloadDataVectorInt2D(int[,] data, bool ShowProgress)
        {
            bool retVal = this.DownloadAnyVectorType(data, Math.Max((int)data.GetLength(0), (int)data.GetLength(1)), ShowProgress);
            data = null;
            GC.Collect(); GC.WaitForPendingFinalizers();
            return retVal;
        }

        public bool DownloadDataVectorDouble2D(double[,] data)
        {
            bool retVal = this.DownloadAnyVectorType(data, Math.Max((int)data.GetLength(0), (int)data.GetLength(1)), false);
            data = null;
            GC.Collect(); GC.WaitForPendingFinalizers();
            return retVal;
        }

        public bool DownloadDataVectorDouble2D(double[,] data, bool ShowProgress)
        {
            bool retVal = this.DownloadAnyVectorType(data, Math.Max((int)data.GetLength(0), (int)data.GetLength(1)), ShowProgress);
            data = null;
            GC.Collect(); GC.WaitForPendingFinalizers();
            return retVal;
        }

        /// <summary>
        /// Treats the array as interleaved two-channel data, with values alternating channel 0 and
        /// channel 1, and hides the progress window.
        /// </summary>
        public bool DownloadDataVectorInt1DNoProgress(int[] data)
        {
            return DownloadDataVectorInt1D(data, false);
        }

        /// <summary>
        /// Assumes two interleaved channels, so [a0, b0, a1, b1] becomes channel 0 = [a0, a1] and
        /// channel 1 = [b0, b1].
        /// </summary>
        public bool DownloadDataVectorInt1D(int[] data, bool ShowProgress)
        {
            bool retVal = this.DownloadInterleavedVectorInt1D(data, 2, ShowProgress);
            data = null;
            GC.Collect(); GC.WaitForPendingFinalizers();
            return retVal;
        }

        public bool DownloadDataVectorDouble1D(double[] data, bool ShowProgress)
        {
            bool retVal = this.DownloadInterleavedVectorDouble1D(data, 2, ShowProgress);
            data = null;
            GC.Collect(); GC.WaitForPendingFinalizers();
            return retVal;
        }

        /// <summary>
        /// De-interleaves into a channels-by-samples array. data.Length / channels truncates, so
        /// with 7 values and 2 channels there are 3 samples per channel and the last value is
        /// dropped. DownloadAnyVectorType streams only rows 0 and 1.
        /// </summary>
        public bool DownloadInterleavedVectorInt1D(int[] data, int channels, bool ShowProgress)
        {
            int[,] dataTmp = new int[channels, data.Length / channels];

            int index = 0;
            for (int i = 0; i < dataTmp.GetLength(1); i++)
            {
                for (int j = 0; j < channels; j++)
                {
                    dataTmp[j, i] = data[index++];
                }
            }
            bool retVal = this.DownloadAnyVectorType(dataTmp, dataTmp.GetLength(1), ShowProgress);
            data = null;
            GC.Collect(); GC.WaitForPendingFinalizers();
            return retVal;
        }

        /// <summary>
        /// Reads the interleaved values from the first row, or from the first column when there are
        /// more rows than columns, and ignores any other row or column. It then de-interleaves them
        /// the same way as the 1D version.
        /// </summary>
        public bool DownloadInterleavedVectorInt2D(int[,] data, int channels, bool ShowProgress)
        {
            int[,] dataTmp = new int[channels, Math.Max(data.GetLength(0), data.GetLength(1)) / channels];
            eIndexOrdering indexing = eIndexOrdering.ColumnFirst;
            if (data.GetLength(0) > data.GetLength(1))
                indexing = eIndexOrdering.RowFirst;
            int index = 0;
            for (int i = 0; i < dataTmp.GetLength(1); i++)
            {
                for (int j = 0; j < channels; j++)
                {
                    if (indexing == eIndexOrdering.ColumnFirst)
                        dataTmp[j, i] = data[0, index++];
                    else
                        dataTmp[j, i] = data[index++, 0];
                }
            }
            bool retVal = this.DownloadAnyVectorType(dataTmp, dataTmp.GetLength(1), ShowProgress);
            data = null;
            GC.Collect(); GC.WaitForPendingFinalizers();
            return retVal;
        }

        /// <summary>
        /// Same de-interleaving as DownloadInterleavedVectorInt1D. The download starts at memory
        /// address 0 through the four-argument overload.
        /// </summary>
        public bool DownloadInterleavedVectorDouble1D(double[] data, int channels, bool ShowProgress)
        {
            double[,] dataTmp = new double[channels, data.Length / channels];

            int index = 0;
            for (int i = 0; i < dataTmp.GetLength(1); i++)
            {
                for (int j = 0; j < channels; j++)
                {
                    dataTmp[j, i] = data[index++];
                }
            }
            bool retVal = this.DownloadAnyVectorType(dataTmp, dataTmp.GetLength(1), ShowProgress, 0);
            data = null;
            GC.Collect(); GC.WaitForPendingFinalizers();
            return retVal;
        }

        /// <summary>
        /// The row count is compared with the column count to decide whether the interleaved values
        /// are read down column 0 or along row 0. The sample count per channel is that length
        /// divided by channels, rounded down.
        /// </summary>
        public bool DownloadInterleavedVectorDouble2D(double[,] data, int channels, bool ShowProgress)
        {
            double[,] dataTmp;
            eIndexOrdering indexing = eIndexOrdering.ColumnFirst;
            if (data.GetLength(0) > data.GetLength(1))
            {
                indexing = eIndexOrdering.RowFirst;
                dataTmp = new double[channels, data.GetLength(0) / channels];
            }
            else
            {
                dataTmp = new double[channels, data.GetLength(1) / channels];
            }

            int index = 0;
            for (int i = 0; i < dataTmp.GetLength(1); i++)
            {
                for (int j = 0; j < channels; j++)
                {
                    if (indexing == eIndexOrdering.ColumnFirst)
                        dataTmp[j, i] = data[0, index++];
                    else
                        dataTmp[j, i] = data[index++, 0];
                }
            }
            try
            {
                bool retVal = this.DownloadAnyVectorType(dataTmp, dataTmp.GetLength(1), ShowProgress, 0);
                data = null;
                GC.Collect(); GC.WaitForPendingFinalizers();
                return retVal;
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        #endregion
        #region Vector Download (Async)

        /// <summary>
        /// The four typed async starters pack the array and the progress flag into an object array
        /// for StartAsyncDownload. Each throws InvalidOperationException when the shared thread is
        /// still alive.
        /// </summary>
        public void DownloadDataVectorAsyncInt2D(int[,] data, bool ShowProgress)
        {
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(this.StartAsyncDownload));
                AsyncDownloadThread.Start(new object[] { data, ShowProgress });
            }
            else
            {
                throw new InvalidOperationException("An asynchronous operation is already in progress");
            }
        }

        public void DownloadDataVectorAsyncDouble2D(double[,] data, bool ShowProgress)
        {
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(this.StartAsyncDownload));
                AsyncDownloadThread.Start(new object[] { data, ShowProgress });
            }
            else
            {
                throw new InvalidOperationException("An asynchronous operation is already in progress");
            }
        }

        public void DownloadDataVectorAsyncInt1D(int[] data, bool ShowProgress)
        {
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(this.StartAsyncDownload));
                AsyncDownloadThread.Start(new object[] { data, ShowProgress });
            }
            else
            {
                throw new InvalidOperationException("An asynchronous operation is already in progress");
            }
        }
        public void DownloadDataVectorAsyncDouble1D(double[] data, bool ShowProgress)
        {
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(this.StartAsyncDownload));
                AsyncDownloadThread.Start(new object[] { data, ShowProgress });
            }
            else
            {
                throw new InvalidOperationException("An asynchronous operation is already in progress");
            }
        }

        public void DownloadDataVectorAsync(DataVector vectorI, DataVector vectorQ)
        {
            if (vectorI.Count() > 5 * 1024 * 1024 || vectorQ.Count() > 5 * 1024 * 1024)
            {
                if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
                {
                    AsyncDownloadThread = new Thread(new ParameterizedThreadStart(this.StartAsyncChunkDownload));
                    AsyncDownloadThread.Start(new object[] { vectorI, vectorQ });
                }
                else
                {
                    throw new InvalidOperationException("An asynchronous operation is already in progress");
                }
            }
            else
            {
                // combine data
                double[] dataI = vectorI.Data;
                double[] dataQ = vectorQ.Data;
                int length = Math.Max(dataI.Length, dataQ.Length);
                double[,] combinedData = new double[2, length];
                for (int i = 0; i < length; i++)
                {
                    if (dataI.Length > i)
                        combinedData[0, i] = dataI[i];
                    else
                        combinedData[0, i] = 0;

                    if (dataQ.Length > i)
                        combinedData[1, i] = dataQ[i];
                    else
                        combinedData[1, i] = 0;
                }
                if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
                {
                    AsyncDownloadThread = new Thread(new ParameterizedThreadStart(this.StartAsyncDownload));
                    AsyncDownloadThread.Start(new object[] { combinedData, false });
                }
                else
                {
                    throw new InvalidOperationException("An asynchronous operation is already in progress");
                }


            }
        }

        /// <summary>
        /// Runs on the worker thread and dispatches on the runtime type of the payload. An
        /// unrecognized type sends nothing but still raises the completed event. A missing progress
        /// flag counts as false.
        /// </summary>
        private void StartAsyncDownload(object parameters)
        {
            try
            {
                object data = ((object[])parameters)[0];
                bool ShowProgressPopup = false;
                if (((object[])parameters).Length > 1)
                    ShowProgressPopup = (bool)((object[])parameters)[1];
                isAsync = true;
                if (data is int[,])
                    this.DownloadDataVectorInt2D((int[,])data, ShowProgressPopup);
                else if (data is double[,])
                    this.DownloadDataVectorDouble2D((double[,])data, ShowProgressPopup);
                else if (data is int[])
                    this.DownloadDataVectorInt1D((int[])data, ShowProgressPopup);
                else if (data is double[])
                    this.DownloadDataVectorDouble1D((double[])data, ShowProgressPopup);

                if (DownloadDataVectorAsyncCompleted != null)
                    DownloadDataVectorAsyncCompleted();
                isAsync = false;
            }
            catch (Exception exc)
            {
                if (DownloadDataVectorError != null)
                    DownloadDataVectorError(exc);
                else
                    throw exc;
            }
        }

        /// <summary>
        /// Streams I/Q data in blocks of 10 × 1024 × 1024 = 10,485,760 samples, each written at its
        /// own memory address. Errors in one block are reported and the loop goes on with the next
        /// block.
        /// </summary>
        private void StartAsyncChunkDownload(object parameters)
        {
            DataVector vectorI = ((DataVector)((object[])parameters)[0]);
            DataVector vectorQ = ((DataVector)((object[])parameters)[1]);
            // The total comes from the longer vector, and each DataChunk call is padded with zeros
            // below, in the same way as the unchunked path.
            int count = Math.Max(vectorI.Count(), vectorQ.Count());
            for (int i = 0; i < count; i += 1024 * 1024 * 10)
            {
                double[] dataI = vectorI.DataChunk(i, (1024 * 1024 * 10));
                double[] dataQ = vectorQ.DataChunk(i, (1024 * 1024 * 10));
                int length = Math.Max(dataI.Length, dataQ.Length);
                double[,] combinedData = new double[2, length];
                for (int j = 0; j < length; j++)
                {
                    if (dataI.Length > j)
                        combinedData[0, j] = dataI[j];
                    else
                        combinedData[0, j] = 0;

                    if (dataQ.Length > j)
                        combinedData[1, j] = dataQ[j];
                    else
                        combinedData[1, j] = 0;
                }

                try
                {
                    isAsync = true;
                    // The start address is 4 times the sample offset, matching the four bytes each
                    // I/Q pair takes in the stream. The second block therefore starts at
                    // 41,943,040. Passing count as totalLength sets PlayLength for the whole
                    // vector, and (i, count) makes the progress cover all blocks.
                    this.DownloadAnyVectorType(combinedData, Math.Max((int)combinedData.GetLength(0), (int)combinedData.GetLength(1)), false, (ulong)(4 * i), (ulong)count, i, count);
                    isAsync = false;
                }
                catch (Exception exc)
                {
                    if (DownloadDataVectorError != null)
                        DownloadDataVectorError(exc);
                    else
                        throw exc;
                }
            }
            if (DownloadDataVectorAsyncCompleted != null)
                DownloadDataVectorAsyncCompleted();
        }

        /// <summary>
        /// The interleaved async starters pass the array, the channel count and the progress flag
        /// to StartInterleavedAsyncDownload.
        /// </summary>
        public void DownloadInterleavedVectorAsyncInt1D(int[] data, int channels, bool ShowProgress)
        {
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(this.StartInterleavedAsyncDownload));
                AsyncDownloadThread.Start(new object[] { data, channels, ShowProgress });
            }
            else
            {
                throw new InvalidOperationException("An asynchronous operation is already in progress");
            }
        }

        public void DownloadInterleavedVectorAsyncInt2D(int[,] data, int channels, bool ShowProgress)
        {
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(this.StartInterleavedAsyncDownload));
                AsyncDownloadThread.Start(new object[] { data, channels, ShowProgress });
            }
            else
            {
                throw new InvalidOperationException("An asynchronous operation is already in progress");
            }
        }

        public void DownloadInterleavedVectorAsyncDouble1D(double[] data, int channels, bool ShowProgress)
        {
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(this.StartInterleavedAsyncDownload));
                AsyncDownloadThread.Start(new object[] { data, channels, ShowProgress });
            }
            else
            {
                throw new InvalidOperationException("An asynchronous operation is already in progress");
            }
        }

        /// <summary>
        /// The payload carries only the array and the channel count, so the worker's length check
        /// leaves the progress window off for this overload.
        /// </summary>
        public void DownloadInterleavedVectorAsyncDouble2D(double[,] data, int channels, bool ShowProgress)
        {
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(this.StartInterleavedAsyncDownload));
                AsyncDownloadThread.Start(new object[] { data, channels });
            }
            else
            {
                throw new InvalidOperationException("An asynchronous operation is already in progress");
            }
        }

        /// <summary>
        /// Above 10,485,760 interleaved values, the vector goes to the chunked worker, which always
        /// splits it into two channels. Smaller vectors are de-interleaved here into channels rows,
        /// and any remainder values are dropped.
        /// </summary>
        public void DownloadInterleavedVectorAsync(DataVector vector, int channels)
        {
            if (vector.Count() > 5 * 1024 * 1024 * 2)
            {
                if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
                {
                    AsyncDownloadThread = new Thread(new ParameterizedThreadStart(this.StartInterleavedAsyncChunkDownload));
                    AsyncDownloadThread.Start(new object[] { vector });
                }
                else
                {
                    throw new InvalidOperationException("An asynchronous operation is already in progress");
                }
            }
            else
            {
                // combine data

                double[] data = vector.Data;
                double[,] dataTmp = new double[channels, data.Length / channels];

                int index = 0;
                for (int i = 0; i < dataTmp.GetLength(1); i++)
                {
                    for (int j = 0; j < channels; j++)
                    {
                        dataTmp[j, i] = data[index++];
                    }
                }

                if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
                {
                    AsyncDownloadThread = new Thread(new ParameterizedThreadStart(this.StartAsyncDownload));
                    AsyncDownloadThread.Start(new object[] { dataTmp, false });
                }
                else
                {
                    throw new InvalidOperationException("An asynchronous operation is already in progress");
                }


            }
        }

        /// <summary>
        /// Works like StartAsyncDownload but for interleaved payloads. Item 1 must be the channel
        /// count as a boxed int, and item 2, when present, is the progress flag.
        /// </summary>
        private void StartInterleavedAsyncDownload(object parameters)
        {
            try
            {
                object data = ((object[])parameters)[0];
                int channels = (int)((object[])parameters)[1];
                bool ShowProgressPopup = false;
                if (((object[])parameters).Length > 2)
                    ShowProgressPopup = (bool)((object[])parameters)[2];
                isAsync = true;
                if (data is int[,])
                    this.DownloadInterleavedVectorInt2D((int[,])data, channels, ShowProgressPopup);
                else if (data is double[,])
                    this.DownloadInterleavedVectorDouble2D((double[,])data, channels, ShowProgressPopup);
                else if (data is int[])
                    this.DownloadInterleavedVectorInt1D((int[])data, channels, ShowProgressPopup);
                else if (data is double[])
                    this.DownloadInterleavedVectorDouble1D((double[])data, channels, ShowProgressPopup);

                if (DownloadDataVectorAsyncCompleted != null)
                    DownloadDataVectorAsyncCompleted();
                isAsync = false;
            }
            catch (Exception exc)
            {
                if (DownloadDataVectorError != null)
                    DownloadDataVectorError(exc);
                else
                    throw exc;
            }
        }

        /// <summary>
        /// Each pass takes 20,971,520 interleaved values, which is 10,485,760 I/Q pairs, and splits
        /// them into two rows.
        /// </summary>
        private void StartInterleavedAsyncChunkDownload(object parameters)
        {
            DataVector vector = (DataVector)((object[])parameters)[0];
            int count = vector.Count();
            for (int i = 0; i < count; i += 1024 * 1024 * 5 * 4)
            {
                double[] data = vector.DataChunk(i, (1024 * 1024 * 5 * 4));
                // An odd trailing value in a chunk is dropped by this integer division, so the
                // index checks below never reach the else branches.
                int length = data.Length / 2;

                double[,] dataTmp = new double[2, length];
                int index = 0;
                for (int j = 0; j < length; j++)
                {

                    if (data.Length > index)
                        dataTmp[0, j] = data[index++];
                    else
                        dataTmp[0, j] = 0;

                    if (data.Length > index)
                        dataTmp[1, j] = data[index++];
                    else
                        dataTmp[1, j] = 0;


                }

                try
                {
                    isAsync = true;
                    // Here i counts interleaved values, so 2 * i equals 4 times the pair offset,
                    // which is the same addressing as StartAsyncChunkDownload. The totals and
                    // progress are given in pairs, so they are halved.
                    this.DownloadAnyVectorType(dataTmp, Math.Max((int)dataTmp.GetLength(0), (int)dataTmp.GetLength(1)), false, (ulong)(2 * i), (ulong)count / 2, i / 2, count / 2);
                    isAsync = false;
                }
                catch (Exception exc)
                {
                    if (DownloadDataVectorError != null)
                        DownloadDataVectorError(exc);
                    else
                        throw exc;
                }
            }
            if (DownloadDataVectorAsyncCompleted != null)
                DownloadDataVectorAsyncCompleted();
        }

       

        /// <summary>
        /// A percentage from 0 to 100 that DownloadAnyVectorType updates only while isAsync is set
        /// or the progress window is shown.
        /// </summary>
        public double DownloadAsyncProgress
        {
            get
            {
                return AsyncProgress;
            }
        }

        public bool DownloadAsyncComplete
        {
            get
            {
                // Complete means no thread is alive; a sleeping or blocked thread is not complete.
                if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Aborts the same shared thread as DownloadConfigurationAsyncCancel, whichever operation
        /// it is running.
        /// </summary>
        public void DownloadDataVectorAsyncCancel()
        {
            AsyncDownloadThread.Abort();
        }

        /// <summary>
        /// Written by the download loop and read by DownloadAsyncProgress and the progress window
        /// updates. It keeps its last value after a download ends.
        /// </summary>
        double AsyncProgress;
        #endregion
        #region Vector Upload (Sync)
        /// <summary>
        /// These shorter overloads pass 0 for totalLength and the progress counters. With
        /// totalLength 0, PlayLength is computed from this call's own length.
        /// </summary>
        private bool DownloadAnyVectorType(object data, int length, bool ShowProgressPopup)
        {
            bool retVal = DownloadAnyVectorType(data, length, ShowProgressPopup, 0, 0, 0, 0);
            data = null;
            GC.Collect();
            return retVal;
        }

        private bool DownloadAnyVectorType(object data, int length, bool ShowProgressPopup, ulong StartingAddress)
        {
            bool retVal = DownloadAnyVectorType(data, length, ShowProgressPopup, StartingAddress, 0, 0, 0);
            data = null;
            GC.Collect();
            return retVal;
        }

        /// <summary>
        /// Streams a 2D int or double array into device memory as two 16-bit channels, sets
        /// PlayLength, and raises progress. It waits for memory-ready status, stops playback, sets
        /// the write address and access mode, and then sends 8 KiB bulk buffers between vendor
        /// request 2 with value 1 and with value 0.
        /// </summary>
        private bool DownloadAnyVectorType(object data, int length, bool ShowProgressPopup, ulong StartingAddress, ulong totalLength, int progressDone, int progressTotal)
        {

            Form_downloadProgress dlprog = null;
            IAsyncResult ar = null;
            bool isIQ = false;
            bool isUnsigned = false;
            eIndexOrdering indexing = eIndexOrdering.ColumnFirst;
            try
            {
                usb.BulkOutPipe = 2;
                int status;
                // Up to three reads 100 ms apart. Any value other than 3 on the third read aborts
                // the download before anything is written.
                if ((status = ReadRegister(0x170)) != 3)
                {
                    Thread.Sleep(100);
                    if ((status = ReadRegister(0x170)) != 3)
                    {
                        Thread.Sleep(100);
                        if ((status = ReadRegister(0x170)) != 3)
                        {
                            throw new Exception("Vector download cannot continue. The IXNEBEX's memory is not ready. (0x170=0x"+status.ToString("X")+")");
                        }
                    }
                }
                if ((status = ReadRegister(0x144)) != 3)
                {
                    Thread.Sleep(100);
                    if ((status = ReadRegister(0x144)) != 3)
                    {
                        Thread.Sleep(100);
                        if ((status = ReadRegister(0x144)) != 3)
                        {
                            throw new Exception("Vector download cannot continue. The IXNEBEX's memory DCM is not ready. (0x144=0x" + status.ToString("X") + ")");
                        }

                    }
                }

                // Arrays with more rows than columns are read as samples down the rows, [sample,
                // channel]. Otherwise they are read as [channel, sample].
                if (data is double[,])
                {

                    if (((double[,])data).GetLength(0) > ((double[,])data).GetLength(1))
                        indexing = eIndexOrdering.RowFirst;
                }
                if (data is int[,])
                {
                    if (((int[,])data).GetLength(0) > ((int[,])data).GetLength(1))
                        indexing = eIndexOrdering.RowFirst;
                }

                // The progress form is always created and disposed, but it is shown only when
                // ShowProgressPopup is set.
                dlprog = new Form_downloadProgress();
                if (ShowProgressPopup)
                    dlprog.Show();

                // Playback is stopped first. StopPlayback also sets memory access back to 0 before
                // the write mode is selected below.
                StopPlayback();

                // Rounds the sample count up to a multiple of 128 and doubles it. For example,
                // 1000 samples become 1024, so PlayLength is 2048 and the PlayLength setter writes
                // 4096 to REGA_TX_LENGTH.
                if (totalLength == 0)
                {
                    if (length % 128 == 0)
                        PlayLength = (ulong)(length) * 2;
                    else
                        PlayLength = (ulong)(Math.Ceiling((double)length / 128.0) * 128.0) * 2;
                }
                else
                {
                    if (totalLength % 128 == 0)
                        PlayLength = totalLength * 2;
                    else
                        PlayLength = (ulong)(Math.Ceiling((double)totalLength / 128.0) * 128.0) * 2;
                }

                // In the chunked paths StartingAddress is 4 times the sample offset; otherwise it
                // is 0. Access mode 0x1 is set before the bulk stream starts.
                Dev_SetFpgaValue(REGA_MEM_WR_ADDR, StartingAddress);
                Dev_SetFpgaValue(REGA_MEM_ACC_CONTROL, 0x1);

                usb.ControlOut(0x40, 2, 0, 1);

                // The VISA timeout, in milliseconds, is raised to 30 s for the large bulk writes.
                // It is not restored afterwards.
                usb.Timeout = 30000;
                Thread.Sleep(100);

                Async_TotalBytes = length;
                // samples_written is advanced inside the fill loop, not by this for statement.
                // Each outer pass fills one 8192-byte buffer.
                for (int samples_written = 0; samples_written < Async_TotalBytes; )
                {
                    // A new buffer is allocated on each pass because the previous one may still be
                    // in flight in BeginWrite. Any part left unfilled at the end stays zero and is
                    // sent as is.
                    byte[] sampleData = new byte[8192];
                    int sampleDataIndex = 0;
                    // Each pass of this loop packs 8 samples of channel 0 and then 8 of channel 1,
                    // which is 32 bytes. A full buffer therefore holds 256 groups, or 2048 samples
                    // per channel.
                    for (; samples_written < length && (sampleDataIndex) < 8192; samples_written++)
                    {
                        if (dataWidth <= 8)
                        {
                            throw new NotImplementedException();
                        }
                        else if (dataWidth <= 16)
                        {

                            // Reads indices samples_written to samples_written + 7, so the sample
                            // count is expected to be a multiple of 8 (the 128-sample rounding of
                            // PlayLength keeps the device side aligned).
                            for (int q = 0; q < 8; q++)
                            {

                                ushort sampleValue = 0;
                                if (data is double[,])
                                {
                                    double dTmp = 0;
                                    if (indexing == eIndexOrdering.ColumnFirst)
                                        dTmp = ((double[,])data)[0, samples_written + q];
                                    else
                                        dTmp = ((double[,])data)[samples_written + q, 0];

                                    if (isIQ && isUnsigned == true)
                                    {
                                        dTmp *= (Math.Pow(2.0, DataWidth - 1) - 1);
                                        dTmp = dTmp + (Math.Pow(2, DataWidth - 1));
                                        sampleValue = Convert.ToUInt16(dTmp);
                                    }
                                    else if (isIQ && isUnsigned == false)
                                    {
                                        dTmp *= (Math.Pow(2.0, DataWidth) - 1);
                                        sampleValue = Convert.ToUInt16(dTmp);
                                    }
                                    else
                                    {
                                        // Convert.ToInt32 rounds to the nearest integer, with ties
                                        // to even, and the ushort cast keeps the low 16 bits. So
                                        // 2.5 becomes 2 and -1.0 becomes 0xFFFF.
                                        sampleValue = (ushort)Convert.ToInt32(dTmp);
                                    }
                                }
                                else if (data is int[,])
                                {
                                    if (indexing == eIndexOrdering.ColumnFirst)
                                        sampleValue = (ushort)Convert.ToInt32(((int[,])data)[0, samples_written + q]);
                                    else
                                        sampleValue = (ushort)Convert.ToInt32(((int[,])data)[samples_written + q, 0]);
                                }
                                else
                                {
                                    throw new ArgumentException("Unrecognized data format");
                                }

                                // For example, with DataWidth 12, the value 0x0ABC shifts left by
                                // 4 to 0xABC0. With DataWidth 16 there is no shift.
                                if (dataAlignment == DataAlignmentE.AlignMSB)
                                {
                                    sampleValue = (ushort)(sampleValue << (16 - dataWidth));
                                }

                                // Each sample is stored low byte first, so 0xABC0 is sent as C0
                                // AB.
                                sampleData[sampleDataIndex] = (byte)(sampleValue & 0xFF);
                                sampleDataIndex++;
                                sampleData[sampleDataIndex] = (byte)(sampleValue >> 8);
                                sampleDataIndex++;
                            }

                            // The second group of eight is channel 1, taken from row 1 or column
                            // 1, with the same scaling, alignment and byte order as channel 0.
                            for (int q = 0; q < 8; q++)
                            {

                                ushort sampleValue = 0;
                                if (data is double[,])
                                {
                                    double dTmp = 0;
                                    if (indexing == eIndexOrdering.ColumnFirst)
                                        dTmp = ((double[,])data)[1, samples_written + q];
                                    else
                                        dTmp = ((double[,])data)[samples_written + q, 1];
                                    if (isIQ && isUnsigned == true)
                                    {
                                        dTmp *= (Math.Pow(2.0, DataWidth - 1) - 1);
                                        dTmp = dTmp + (Math.Pow(2, DataWidth - 1));
                                        sampleValue = Convert.ToUInt16(dTmp);
                                    }
                                    else if (isIQ && isUnsigned == false)
                                    {
                                        dTmp *= (Math.Pow(2.0, DataWidth) - 1);
                                        sampleValue = Convert.ToUInt16(dTmp);
                                    }
                                    else
                                    {
                                        sampleValue = (ushort)Convert.ToInt32(dTmp);
                                    }
                                }
                                else if (data is int[,])
                                {
                                    if (indexing == eIndexOrdering.ColumnFirst)
                                        sampleValue = (ushort)Convert.ToInt32(((int[,])data)[1, samples_written + q]);
                                    else
                                        sampleValue = (ushort)Convert.ToInt32(((int[,])data)[samples_written + q, 1]);

                                }
                                else
                                {
                                    throw new ArgumentException("Unrecognized data format");
                                }

                                if (dataAlignment == DataAlignmentE.AlignMSB)
                                {
                                    sampleValue = (ushort)(sampleValue << (16 - dataWidth));
                                }

                                sampleData[sampleDataIndex] = (byte)(sampleValue & 0xFF);
                                sampleDataIndex++;
                                sampleData[sampleDataIndex] = (byte)(sampleValue >> 8);
                                sampleDataIndex++;
                            }

                            // Together with the loop's own increment this adds 8, one group of
                            // eight samples per channel.
                            samples_written = samples_written + 7;
                        }
                        else if (dataWidth <= 32)
                        {
                            throw new NotImplementedException();
                        }

                    }

                    // Waits for the previous buffer's transfer only now, after the next buffer is
                    // filled, so filling and sending overlap with at most one write outstanding.
                    if (ar != null)
                        usb.EndWrite(ar);

                    // Always sends the full 8 KiB, including the zero-filled tail of the last
                    // buffer.
                    ar = usb.BeginWrite(sampleData, 0, 8 * 1024);

                    if (isAsync)
                    {
                        Async_DownloadedBytes = samples_written;
                        // With progress counters from a chunked caller, the percentage covers the
                        // whole vector. For example, a second block at 10,485,760 with 2048
                        // samples written, out of 20,971,520, gives about 50. The value is capped
                        // at 100.
                        AsyncProgress = (Math.Min(100, (((double)(progressDone + Async_DownloadedBytes) / (double)Math.Max(progressTotal, Async_TotalBytes)) * 100)));
                        if (DownloadDataVectorStatusUpdate != null)
                            DownloadDataVectorStatusUpdate((int)AsyncProgress);
                    }

                    // Progress here is per call, written over this call's length. If both branches
                    // run, this value replaces the overall percentage set above.
                    if (ShowProgressPopup)
                    {
                        Async_DownloadedBytes = samples_written;
                        AsyncProgress = (Math.Min(100, ((((double)Async_DownloadedBytes / (double)Async_TotalBytes) * 100))));
                        // Uses Invoke when called from a worker thread, because the progress
                        // window belongs to the thread that created it.
                        if (dlprog.InvokeRequired)
                        {
                            dlprog.Invoke((MethodInvoker)(() => { dlprog.progressBar.Value = ((int)AsyncProgress); }));
                            dlprog.Invoke((MethodInvoker)(() => { dlprog.Refresh(); }));
                        }
                        else
                        {
                            dlprog.progressBar.Value = (int)(AsyncProgress);
                            dlprog.Refresh();
                        }
                    }

                }
                // Waits for the last buffer to finish before ending the stream with vendor request
                // 2, value 0, after a 10 ms pause.
                usb.EndWrite(ar);
                Thread.Sleep(10);
                usb.ControlOut(0x40, 2, 0, 0);
                if (dlprog != null)
                    dlprog.Dispose();
            }
            catch (Exception exc)
            {
                // On failure the progress window is disposed and the exception is rethrown. The
                // end-of-stream request is not sent on this path.
                if ((dlprog != null) && (!dlprog.IsDisposed))
                    dlprog.Dispose();
                throw exc;
            }
            data = null;
            GC.Collect();
            return true;
        }

        /// <summary>
        /// Swaps the two bytes of a 16-bit value. For example, 0x1234 becomes 0x3412.
        /// </summary>
        private ushort SwapBytes(ushort value)
        {
            byte MSB = (byte)(value >> 8);
            byte LSB = (byte)(value & 0xFF);
            return (ushort)((LSB << 8) | MSB);
        }

        /// <summary>
        /// ColumnFirst reads data as [channel, sample], and RowFirst reads it as [sample, channel].
        /// </summary>
        private enum eIndexOrdering
        {
            ColumnFirst, RowFirst
        }


        /// <summary>
        /// Reads samples back from memory address 0 into a 2×points array. Each pass reads eight
        /// 32-bit words from REGA_MEM_DATA, four for channel 0 and then four for channel 1, with
        /// two samples per word.
        /// </summary>
        public double[,] UploadDataVector(int points)
        {
            Dev_SetFpgaValue(REGA_MEM_RD_ADDR, 0);
            Dev_SetFpgaValue(REGA_MEM_ACC_CONTROL, 0x2);
            // A single status read with no retry. A zero status throws at once.
            if (Dev_GetFpgaValue(REGA_MEM_RD_STATUS) == 0)
            {
                throw new TimeoutException("Timeout occured while waiting for IXNEBEX memory to be ready. This can usually be resolved by re-loading the configuration, and then re-downloading the vector");
            }
            double[,] retVal = new double[2, points];
            // The comma expression advances i by 8 per pass, which is one sample group per
            // channel. points is expected to be a multiple of 8; for example, 16 gives two passes
            // and 16 register reads.
            for (int i = 0; i < points; i += 7, i++)
            {
                // The same address is read again and again, with each read returning the next
                // memory word. The upper 16 bits are the earlier sample, and each half is
                // byte-swapped to undo the low-byte-first order in which samples were written.
                UInt32 val = (UInt32)Dev_GetFpgaValue(REGA_MEM_DATA);
                retVal[0, i] = System.Convert.ToDouble(SwapBytes((ushort)(val >> 16)));
                retVal[0, i + 1] = System.Convert.ToDouble(SwapBytes((ushort)(val & 0xFFFF)));
                val = (UInt32)Dev_GetFpgaValue(REGA_MEM_DATA);
                retVal[0, i + 2] = System.Convert.ToDouble(SwapBytes((ushort)(val >> 16)));
                retVal[0, i + 3] = System.Convert.ToDouble(SwapBytes((ushort)(val & 0xFFFF)));
                val = (UInt32)Dev_GetFpgaValue(REGA_MEM_DATA);
                retVal[0, i + 4] = System.Convert.ToDouble(SwapBytes((ushort)(val >> 16)));
                retVal[0, i + 5] = System.Convert.ToDouble(SwapBytes((ushort)(val & 0xFFFF)));
                val = (UInt32)Dev_GetFpgaValue(REGA_MEM_DATA);
                retVal[0, i + 6] = System.Convert.ToDouble(SwapBytes((ushort)(val >> 16)));
                retVal[0, i + 7] = System.Convert.ToDouble(SwapBytes((ushort)(val & 0xFFFF)));

                val = (UInt32)Dev_GetFpgaValue(REGA_MEM_DATA);
                retVal[1, i] = System.Convert.ToDouble(SwapBytes((ushort)(val >> 16)));
                retVal[1, i + 1] = System.Convert.ToDouble(SwapBytes((ushort)(val & 0xFFFF)));
                val = (UInt32)Dev_GetFpgaValue(REGA_MEM_DATA);
                retVal[1, i + 2] = System.Convert.ToDouble(SwapBytes((ushort)(val >> 16)));
                retVal[1, i + 3] = System.Convert.ToDouble(SwapBytes((ushort)(val & 0xFFFF)));
                val = (UInt32)Dev_GetFpgaValue(REGA_MEM_DATA);
                retVal[1, i + 4] = System.Convert.ToDouble(SwapBytes((ushort)(val >> 16)));
                retVal[1, i + 5] = System.Convert.ToDouble(SwapBytes((ushort)(val & 0xFFFF)));
                val = (UInt32)Dev_GetFpgaValue(REGA_MEM_DATA);
                retVal[1, i + 6] = System.Convert.ToDouble(SwapBytes((ushort)(val >> 16)));
                retVal[1, i + 7] = System.Convert.ToDouble(SwapBytes((ushort)(val & 0xFFFF)));
            }

            return retVal;
        }

        #endregion
        #region Multiple PC Synchronization

        /// <summary>
        /// The getter decodes bits 2 and 1 of REGA_DP_MULTI_MODE: bit 2 clear means SFDR_Optimized,
        /// bit 2 set with bit 1 clear means Multiple_PCs, and both set means Multiple_Units. It
        /// also refreshes the cached mode that PlayStatus relies on.
        /// </summary>
        public SynchronizationModeE SynchronizationMode
        {
            get
            {
                ulong dp_mode = Dev_GetFpgaValue(REGA_DP_MULTI_MODE);
                if ((dp_mode & 0x4) == 0)
                    localSynchronizationMode = SynchronizationModeE.SFDR_Optimized;
                else if ((dp_mode & 0x2) == 0)
                    localSynchronizationMode = SynchronizationModeE.Multiple_PCs;
                else
                    localSynchronizationMode = SynchronizationModeE.Multiple_Units;
                return localSynchronizationMode;
            }
            set
            {
                ulong dp_mode = Dev_GetFpgaValue(REGA_DP_MULTI_MODE);
                // A read-modify-write that keeps the other bits. SFDR_Optimized clears only bit 2,
                // Multiple_Units sets bits 1 and 2, and Multiple_PCs clears bit 1 and sets bit 2,
                // so each value decodes back to itself in the getter.
                switch (value)
                {
                    case SynchronizationModeE.SFDR_Optimized:
                        dp_mode = dp_mode & 0xFFFFFFFFFFFFFFFB;
                        break;
                    case SynchronizationModeE.Multiple_Units:
                        dp_mode = dp_mode | 0x6;
                        break;
                    case SynchronizationModeE.Multiple_PCs:
                        dp_mode = dp_mode & 0xFFFFFFFFFFFFFFFD;
                        dp_mode = dp_mode | 0x4;
                        break;
                }
                // Bits 8 to 10 are set on every write, whichever mode is chosen.
                dp_mode = dp_mode | 0x700;
                Dev_SetFpgaValue(REGA_DP_MULTI_MODE, dp_mode);
                // Handlers run before the cached mode is updated, so a handler that reads
                // PlayStatus still sees the previous mode.
                if (this.SynchronizationModeChanged != null)
                    SynchronizationModeChanged(value);
                localSynchronizationMode = value;
            }
        }

        #endregion

        #region TxControl Functions

        internal void Dev_Reset()
        {
        }
        internal void Dev_SetID(int id)
        {
            //to support legacy calls...
        }


        /// <summary>
        /// Writes a 32-bit value through vendor request 3, with the register address as wValue.
        /// Bits above 31 of value are dropped.
        /// </summary>
        internal void Dev_SetFpgaValue(UInt16 address, UInt64 value)
        {
            // The payload goes most significant byte first. For example, 0x12345678 is sent as 12
            // 34 56 78.
            byte[] tx_buf = new byte[4];
            tx_buf[0] = (byte)(value >> 24);
            tx_buf[1] = (byte)(value >> 16);
            tx_buf[2] = (byte)(value >> 8);
            tx_buf[3] = (byte)value;
            try
            {
                usb.ControlOut(0x40, 3, (short)address, 0, tx_buf);
            }
            catch (VisaException exc)
            {
                // A lost connection disposes the session and the write is dropped silently. After
                // that, writes that raise ObjectDisposedException are ignored too, so callers get
                // no sign of failure.
                if (exc.ErrorCode == VisaStatusCode.ErrorConnectionLost)
                {
                    this.Dispose();
                }
                else
                {
                    throw exc;
                }
            }
            catch (ObjectDisposedException exc)
            {
            }
        }

        /// <summary>
        /// Reads four bytes through vendor request 3. It returns 0 when the connection is lost or
        /// the session is disposed, so callers cannot tell these cases from a register that holds
        /// 0.
        /// </summary>
        internal UInt64 Dev_GetFpgaValue(UInt16 address)
        {
            try
            {
                byte[] retVal = usb.ControlIn(0xC0, 3, (short)address, 0, 4);
                // The bytes are assembled with the first byte lowest. The OR is done in int, so a
                // word with bit 31 set is sign-extended when cast: 0x80000000 comes back as
                // 0xFFFFFFFF80000000. ConfigurationVersion and ConfigurationBuildDate test for
                // values of that form.
                return (UInt64)((retVal[3] << 24) | (retVal[2] << 16) | (retVal[1] << 8) | retVal[0]);
            }
            catch (VisaException exc)
            {
                if (exc.ErrorCode == VisaStatusCode.ErrorConnectionLost)
                {
                    this.Dispose();
                    return 0;
                }
                throw exc;
            }
            catch (ObjectDisposedException exc)
            {
                return 0;
            }
            catch (Exception exc)
            {
                // Any other failure shows a modal message box with the register address before it
                // is rethrown, even when the caller is a worker thread.
                MessageBox.Show("An error occurred while attempting to communicate with the IXNEBEX2:\n\n"+exc.Message+"\n\nWhile trying to read address 0x"+address.ToString("X"), "Error Reading Register", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                throw exc;
            }
        }

        #endregion

        #region Data Player Functions

        /// <summary>
        /// The getter reads bit 0 from the hardware, where 0 means Continuous. The setter writes
        /// both mode bits using the cached enableSyncInput, not the bit currently on the device.
        /// </summary>
        public PlayModeE PlayMode
        {
            get
            {
                ulong mode = Dev_GetFpgaValue(REGA_TX_MODE);
                if ((mode & 0x1) == 0)
                    return PlayModeE.Continuous;
                else
                    return PlayModeE.SinglePlay;
            }
            set
            {
                if (value == PlayModeE.Continuous)
                    playMode = 0;
                else if (value == PlayModeE.SinglePlay)
                    playMode = 1;


                // For example, SinglePlay with sync input enabled writes (1 << 1) | 1 = 3.
                Dev_SetFpgaValue(REGA_TX_MODE, (ulong)((enableSyncInput << 1) | playMode));
            }
        }

        /// <summary>
        /// Like PlayMode, the setter merges in the cached playMode, which starts as 1 (SinglePlay)
        /// until PlayMode is set.
        /// </summary>
        public bool EnableSyncInput
        {
            get
            {
                ulong syncInput = Dev_GetFpgaValue(REGA_TX_MODE);
                if ((syncInput & 0x2) == 0)
                    return false;
                return true;

            }
            set
            {
                if (value == true)
                    enableSyncInput = 1;
                else
                    enableSyncInput = 0;
                Dev_SetFpgaValue(REGA_TX_MODE, (ulong)((enableSyncInput << 1) | playMode));
            }
        }

        public UInt64 PlayCount
        {
            get
            {
                return Dev_GetFpgaValue(REGA_TX_COUNT);
            }
            set
            {
                Dev_SetFpgaValue(REGA_TX_COUNT, value);
            }
        }

        /// <summary>
        /// The getter returns the cached value. StopPlayback writes this value back to
        /// REGA_TX_START_ADDR, so it survives a stop.
        /// </summary>
        public UInt64 PlayStartAddress
        {
            get
            {
                return startAddr;
            }
            set
            {
                startAddr = value;
                Dev_SetFpgaValue(REGA_TX_START_ADDR, startAddr);
            }
        }

        /// <summary>
        /// Reads the live start-address register, which can differ from the cached
        /// PlayStartAddress.
        /// </summary>
        public UInt64 PlayCurrentAddress
        {
            get
            {
                return Dev_GetFpgaValue(REGA_TX_START_ADDR);
            }
        }

        /// <summary>
        /// The register holds twice the value of this property: the setter multiplies by 2 and the
        /// getter divides by 2. DownloadAnyVectorType sets it from the rounded sample count.
        /// </summary>
        public UInt64 PlayLength
        {
            get
            {
                return Dev_GetFpgaValue(REGA_TX_LENGTH) / 2;
            }
            set
            {
                Dev_SetFpgaValue(REGA_TX_LENGTH, value * 2);
            }
        }

        /// <summary>
        /// Uses the cached synchronization mode, which is updated only by the SynchronizationMode
        /// getter and setter. In Multiple_PCs mode it reads bit 0 of REGA_DP_MULTI_MODE. Otherwise
        /// the device counts as playing when TX_CONTROL bit 0 is set and TX_STATUS bits 0 and 1 are
        /// both clear.
        /// </summary>
        public PlayStatusE PlayStatus
        {
            get
            {
                if (localSynchronizationMode == SynchronizationModeE.Multiple_PCs)
                {
                    if ((Dev_GetFpgaValue(REGA_DP_MULTI_MODE) & 0x1) == 0x1)
                        return PlayStatusE.Playing;
                    else
                        return PlayStatusE.Stopped;
                }
                else
                {
                    if ((Dev_GetFpgaValue(REGA_TX_CONTROL) & 0x1) == 0x1)
                    {
                        if ((Dev_GetFpgaValue(REGA_TX_STATUS) & 0x3) == 0)
                            return PlayStatusE.Playing;
                        else
                            return PlayStatusE.Stopped;
                    }
                    else
                        return PlayStatusE.Stopped;
                }
            }
        }

        public void SetPlaying(bool IsPlaying)
        {
            if (IsPlaying)
                this.StartPlayback();
            else
                this.StopPlayback();
        }

        /// <summary>
        /// Switches memory to access mode 0x3, waits until the device is ready, then sets the run
        /// bit while keeping the current frame sync bits.
        /// </summary>
        public void StartPlayback()
        {

            Dev_SetFpgaValue(REGA_MEM_ACC_CONTROL, 0x3);
            Thread.Sleep(100);
            // PlayMode reads the hardware register here, not the cached field.
            if (PlayMode == PlayModeE.SinglePlay)
            {
                DateTime timestamp = DateTime.Now;
                TimeSpan timeout = new TimeSpan(0, 0, 0, 5); //5 seconds
                // Polls TX_STATUS bit 2 with no delay between reads, and throws if it has not been
                // set within 5 seconds.
                while ((Dev_GetFpgaValue(REGA_TX_STATUS) & 0x4) == 0)
                {
                    if (DateTime.Now.Subtract(timestamp) > timeout)
                    {
                        throw new TimeoutException("Timeout occured while waiting for IXNEBEX memory to be ready. This can usually be resolved by re-loading the configuration, and then re-downloading the vector. Power-cycling the IXNEBEX may also be required to resolve this error.");
                    }
                }
                
            }
            else
            {
                // Continuous mode has no ready bit to poll, so it waits a fixed 500 ms instead.
                Thread.Sleep(500);
            }
            Dev_SetFpgaValue(REGA_TX_CONTROL, frame_sync_bits | (0x1));
        }

        /// <summary>
        /// Clears the run bit and keeps the frame sync code. Memory access mode and start address
        /// are left unchanged, unlike StopPlayback.
        /// </summary>
        public void PausePlayback()
        {
            Dev_SetFpgaValue(REGA_TX_CONTROL, frame_sync_bits);
        }

        public void StopPlayback()
        {
            
            // Pulses bit 2 for 10 ms, then clears the control bits but keeps the frame sync code.
            Dev_SetFpgaValue(REGA_TX_CONTROL, frame_sync_bits | (0x1 << 2));
            Thread.Sleep(10);
            Dev_SetFpgaValue(REGA_TX_CONTROL, frame_sync_bits);
            // Memory access goes back to mode 0 and the cached start address is rewritten.
            // DownloadAnyVectorType depends on this before it selects write mode.
            Dev_SetFpgaValue(REGA_MEM_ACC_CONTROL, 0x0);
            Dev_SetFpgaValue(REGA_TX_START_ADDR, startAddr);

        }
        #endregion

        #region Direct register access

        /// <summary>
        /// Adds FPGA_BASE to the offset and truncates the result to 16 bits. For example, offset
        /// 0x170 reads 0x8170, and offsets of 0x8000 or more wrap around.
        /// </summary>
        public int ReadRegister(UInt32 address)
        {
            return (int)Dev_GetFpgaValue((UInt16)(address + FPGA_BASE));
        }

        /// <summary>
        /// Uses the same base-relative addressing as ReadRegister. The write goes through
        /// Dev_SetFpgaValue, so failures after a lost connection are silent.
        /// </summary>
        public void WriteRegister(UInt32 address, UInt32 value)
        {
            Dev_SetFpgaValue((UInt16)(address + FPGA_BASE), (UInt32)value);
        }

        #endregion

        #endregion

        #region Private Items
        private string resource_string = "";
        /// <summary>
        /// Internal so that the helper classes constructed with this instance can issue their own
        /// transfers on the same session.
        /// </summary>
        internal UsbRaw usb;
        IXNEBEX2SPIport spi_port;
        IXNEBEX2IdlePattern idle_object;
        IXNEBEX2Firmware firmware_object;
        /// <summary>
        /// Cached start address. The PlayStartAddress setter sets it, and StopPlayback writes it
        /// back.
        /// </summary>
        ulong startAddr = 0;
        DataAlignmentE dataAlignment = DataAlignmentE.AlignLSB;
        int dataWidth = 16;
        /// <summary>
        /// The voltage code chosen by the last DownloadConfiguration call and sent by
        /// DownloadConfigurationBytes. It is 0 until one of those calls sets it.
        /// </summary>
        byte io_voltage;
        /// <summary>
        /// Cached copy of the mode that PlayStatus reads. It keeps its default until
        /// SynchronizationMode is read or set.
        /// </summary>
        SynchronizationModeE localSynchronizationMode;

        /// <summary>
        /// Cached frame sync mode that frame_sync_bits encodes. Every TX_CONTROL write from the
        /// playback methods includes it.
        /// </summary>
        eFrameSyncMode frameSyncMode = eFrameSyncMode.Off;
        /// <summary>
        /// These two cached bits are written together to REGA_TX_MODE by the PlayMode and
        /// EnableSyncInput setters.
        /// </summary>
        int playMode = 1;
        int enableSyncInput = 0;

        #endregion

        #region SPI Ports

        /// <summary>
        /// Returns a new one-element array each time, always holding the same port object.
        /// </summary>
        public HardwareSPIport[] SPIports
        {
            get { return new HardwareSPIport[] { spi_port }; }
        }

        #endregion

        #region Configuration Item
        const string LVDS_STRING = "LVDS (DCO)";
        const string LVDS_S_STRING = "LVDS (DCO) Std";
        const string LVCMOS33SMA_STRING = "LVCMOS-3.3V (SMA)";
        const string LVCMOS25SMA_STRING = "LVCMOS-2.5V (SMA)";
        const string LVCMOS18SMA_STRING = "LVCMOS-1.8V (SMA)";
        const string LVCMOS33DCO_STRING = "LVCMOS-3.3V (DCO)";
        const string LVCMOS25DCO_STRING = "LVCMOS-2.5V (DCO)";
        const string LVCMOS18DCO_STRING = "LVCMOS-1.8V (DCO)";
        #endregion

        #region Revision

        /// <summary>
        /// The four bytes of the revision register become the four version parts, so 0x01020304
        /// gives 1.2.3.4. A read of 0 or 0xFFFF, or a sign-extended read with bit 31 set, gives
        /// 0.0.0.0.
        /// </summary>
        public Version ConfigurationVersion
        {
            get
            {
                UInt64 regVal = Dev_GetFpgaValue(REGA_REV);
                if ((regVal == 0) || (regVal == 0xFFFF) || (regVal > 0xFFFFFFFF00000000))
                    return new Version(0, 0, 0, 0);
                return new Version((byte)(regVal >> 24), (byte)(regVal >> 16), (byte)(regVal >> 8), (byte)regVal);

            }
        }

        /// <summary>
        /// Decodes REGA_DATE as decimal digits, one per 4-bit nibble: the top four nibbles are the
        /// year, the next two the month, and the lowest two the day. For example, month nibbles 1
        /// and 2 give month 12.
        /// </summary>
        public DateTime ConfigurationBuildDate
        {
            get
            {
                UInt64 regVal = Dev_GetFpgaValue(REGA_DATE);
                // An all-ones 32-bit read is sign-extended to 0xFFFFFFFFFFFFFFFF by
                // Dev_GetFpgaValue, so it matches this check.
                if ((regVal == 0) || (regVal == 0xFFFFFFFFFFFFFFFF))
                {
                    return DateTime.MinValue;
                }
                else
                {
                    int year = (int)((regVal >> 16) & 0x000F);
                    year += (int)(((regVal >> 20) & 0x000F) * 10);
                    year += (int)(((regVal >> 24) & 0x000F) * 100);
                    year += (int)(((regVal >> 28) & 0x000F) * 1000);

                    int month = (int)((regVal >> 8) & 0x000F);
                    month += (int)(((regVal >> 12) & 0x000F) * 10);

                    int day = (int)((regVal >> 0) & 0x000F);
                    day += (int)(((regVal >> 4) & 0x000F) * 10);

                    // Digits that make no valid date, such as month 13 or day 0, make the DateTime
                    // constructor throw, and the property then returns MinValue.
                    try
                    {
                        return new DateTime(year, month, day);
                    }
                    catch (Exception exc)
                    {
                        return DateTime.MinValue;
                    }

                }
            }
        }

        #endregion

        #region DataClock

        /// <summary>
        /// Latches the counter and then reads it; a count above 1 counts as a detected clock.
        /// </summary>
        public bool DataClockDetected
        {
            get
            {
                Dev_SetFpgaValue(REGA_TX_LATCH_CONTROL, 0x1);
                UInt64 retValue = Dev_GetFpgaValue(REGA_TX_FREQ_COUNT);
                if (retValue > 1)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Returns the raw latched count as a double, with no scaling applied here.
        /// </summary>
        public double DataClockFrequency
        {
            get
            {
                Dev_SetFpgaValue(REGA_TX_LATCH_CONTROL, 0x1);
                UInt64 retValue = Dev_GetFpgaValue(REGA_TX_FREQ_COUNT);
                return (double)retValue;
            }
        }
        #endregion

        #region Firmware Updating

        public HardwareFirmware Firmware
        {
            get
            {
                return firmware_object;
            }
        }

        #endregion

        #region Frame Sync

        /// <summary>
        /// Decodes TX_CONTROL from bit 3 upward. Bit 3 clear means Off. Otherwise bit 4 picks one
        /// of two groups and the bits above it pick the mode within that group, which is the
        /// reverse of the encoding in frame_sync_bits.
        /// </summary>
        public eFrameSyncMode FrameSyncMode
        {
            get
            {
                UInt64 regVal = Dev_GetFpgaValue(REGA_TX_CONTROL);
                regVal = regVal >> 3;
                if ((regVal & 0x1) == 0)
                {
                    return eFrameSyncMode.Off;
                }
                else
                {
                    // For example, AddMin is encoded as 0b101: bit 1 is clear, and shifting right
                    // by 2 leaves 1, which maps back to AddMin. DotMax (0b11011) has bit 1 set and
                    // leaves 6.
                    if ((regVal & 0x2) == 0)
                    {
                        regVal = (regVal >> 2);
                        switch (regVal)
                        {
                            case 0: return eFrameSyncMode.Alramp;
                            case 1: return eFrameSyncMode.AddMin;
                            case 2: return eFrameSyncMode.AddMax;
                            case 3: return eFrameSyncMode.SubMin;
                            case 4: return eFrameSyncMode.SubMax;
                            case 5: return eFrameSyncMode.MulMin;
                            case 7: return eFrameSyncMode.SinglePulse;
                        }
                        return eFrameSyncMode.Alramp;
                    }
                    else
                    {
                        regVal = (regVal >> 2);
                        switch (regVal)
                        {
                            case 0: return eFrameSyncMode.AsRamp;
                            case 1: return eFrameSyncMode.DivMin;
                            case 2: return eFrameSyncMode.DivMax;
                            case 3: return eFrameSyncMode.NewMin;
                            case 4: return eFrameSyncMode.NewMax;
                            case 5: return eFrameSyncMode.DotMin;
                            case 6: return eFrameSyncMode.DotMax;
                            case 7: return eFrameSyncMode.FrameSync4;
                        }
                        return eFrameSyncMode.AsRamp;
                    }
                }
            }
            set
            {
                // Caches the mode, then rewrites TX_CONTROL with the new code while keeping the
                // low three control bits. For example, while playing (0x1), switching to AddMin
                // writes 0x28 | 0x1 = 0x29.
                frameSyncMode = value;
                UInt64 regVal = Dev_GetFpgaValue(REGA_TX_CONTROL);
                Dev_SetFpgaValue(REGA_TX_CONTROL, frame_sync_bits | (regVal & 0x7));
            }
        }

        /// <summary>
        /// Encodes the cached frame sync mode as a 5-bit code shifted into bits 3 and up of
        /// TX_CONTROL. Every code other than Off has bit 0 set, which becomes bit 3, the bit the
        /// getter tests for on and off.
        /// </summary>
        uint frame_sync_bits
        {
            get
            {
                switch (frameSyncMode)
                {
                    case eFrameSyncMode.Off: return (0 << 3);
                    case eFrameSyncMode.Alramp: return (1 << 3);
                    case eFrameSyncMode.AsRamp: return (0b11 << 3);
                    case eFrameSyncMode.AddMin: return (0b101 << 3);
                    case eFrameSyncMode.DivMin: return (0b111 << 3);
                    case eFrameSyncMode.AddMax: return (0b1001 << 3);
                    case eFrameSyncMode.DivMax: return (0b1011 << 3);
                    case eFrameSyncMode.SubMin: return (0b1101 << 3);
                    case eFrameSyncMode.NewMin: return (0b1111 << 3);
                    case eFrameSyncMode.SubMax: return (0b10001 << 3);
                    case eFrameSyncMode.NewMax: return (0b10011 << 3);
                    case eFrameSyncMode.MulMin: return (0b10101 << 3);
                    case eFrameSyncMode.DotMin: return (0b10111 << 3);
                    case eFrameSyncMode.DotMax: return (0b11011 << 3);
                    case eFrameSyncMode.FrameSync4: return (0b11111 << 3);
                    case eFrameSyncMode.SinglePulse: return (0b11101 << 3);

                    default: return (0 << 3);
                }
            }

        }

        #endregion

        #region TX Reset
        /// <summary>
        /// Pulses bit 2 for 500 ms and then writes 0. Unlike StopPlayback, these writes do not
        /// include the frame sync bits, so the register's frame sync code is cleared while the
        /// cached mode is kept.
        /// </summary>
        public void ResetTxInterface()
        {
            Dev_SetFpgaValue(REGA_TX_CONTROL, 0x4);
            Thread.Sleep(500);
            Dev_SetFpgaValue(REGA_TX_CONTROL, 0x0);
        }

        #endregion

        #region CMOS Delay

        /// <summary>
        /// Delays below 2.2 ns, including 0, send vendor request 6 with value 0. Larger delays send
        /// 0x0400 OR'd with the number of whole 10 ps steps above 2.2 ns. For example, 3 ns gives
        /// about 80 steps (0x0450), and floating-point rounding before Math.Floor can make it one
        /// step fewer.
        /// </summary>
        public double CMOSDelay
        {
            set
            {
                if (value == 0 || value < 2.2e-9)
                {
                    usb.ControlOut(0x40, 6, 0x0000, 0);
                }
                else
                {
                    double delayAmt = value - 2.2e-9;
                    double delayVal = delayAmt / 10e-12;

                    short cmosDelay = (short)(0x0400 | (short)(Math.Floor(delayVal)));
                    usb.ControlOut(0x40, 6, cmosDelay, 0);
                }
            }
        }

        /// <summary>
        /// Read and written directly through vendor request 8 as one byte, with no register access
        /// or cached copy.
        /// </summary>
        public int StretchMemoryCycle
        {
            get { return usb.ControlIn(0xC0, 8, 0, 0, 1)[0]; }
            set { usb.ControlOut(0x40, 8, (short)value, 0); }
        }
        #endregion

        #region JESD204Interface

        public JESD204Interface JESD204
        {
            get { throw new NotImplementedException(); }
        }

        public JESD204Core Jesd204Core
        {
            get { throw new NotImplementedException(); }
        }



        #endregion

        #region FRU Data

        public FRU_Collection FRU_Data
        {
            get
            {
                return null;
            }
        }


        #endregion

        /// <summary>
        /// Always reports LVDS16; values passed to the setter are ignored.
        /// </summary>
        public eLVDSPortWidth LVDSPortWidth
        {
            get
            {
                return eLVDSPortWidth.LVDS16;
            }
            set
            {
            }
        }

        #region NotImplementedItems

        public void SoftReset()
        {
        }

        public uint WriteMemory(uint address, byte[] sourceData, int dimNum)
        {
            throw new NotImplementedException();
        }

        public byte[] ReadMemory(uint address, uint numBytes, int dimNum)
        {
            throw new NotImplementedException();
        }

        public uint MemoryTransferSize
        {
            get { throw new NotImplementedException(); }
        }

        public LvdsCore LvdsCore
        {
            get { throw new NotImplementedException(); }
        }
        public bool ResetPending
        {
            get { return false; }
        }
        #endregion

    }
}
