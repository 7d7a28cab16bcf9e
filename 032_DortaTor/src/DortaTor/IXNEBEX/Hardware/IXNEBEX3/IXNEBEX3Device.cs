/*
 * Drives one IXNEBEX3 unit through a DeviceController opened on its path. It builds everything
 * from ReadDataFromDevice and WriteDataToDevice calls, which take a request code, a value, a
 * register number and a payload or length, plus 16-bit ReadRegister and WriteRegister accesses.
 * The constructor calls Open, which creates the controller and Firmware, gives the unit a device
 * index that no other attached unit holds, and refuses firmware older than MinimumFirmwareVersion.
 * Multi-step sequences, such as the eight selector writes and reads behind CurrentConfiguration
 * and ConfigurationBuildDate, sit between Controller.Lock and Unlock, so each selector write stays
 * paired with the read that depends on it. Reading CurrentConfiguration also sets or clears the
 * clock display bit, and ConverterInterface uses that name once to pick a JESD204 or LVDS
 * converter, which it then caches.
 */
using System;

namespace DortaTor.IXNEBEX.Hardware.IXNEBEX3
{
    using DortaTor.IXNEBEX.Interfaces;
    using DortaTor.IXNEBEX.Interfaces.Exceptions;
    using DortaTor.IXNEBEX.UI;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using DortaTor.IXNEBEX.HardwareControl;

    using DortaTor.IXNEBEX.Interfaces.Enumerations;
    using DortaTor.Csa;

    /// <summary>
    /// Class IXNEBEX3Device.
    /// </summary>
    public class IXNEBEX3Device : IDPGControllerDevice
    {
        /// <summary>
        /// Units whose firmware build date is earlier than this are refused in Open, except under
        /// IXNEBEXDownloader.
        /// </summary>
        internal static readonly DateTime MinimumFirmwareVersion = new DateTime(2013, 11, 06, 00, 00, 00);

        /// <summary>
        /// Request codes passed as the first argument to ReadDataFromDevice and WriteDataToDevice.
        /// </summary>
        private const byte RequestConfigStatus = 1;
        private const byte RequestConfigControl = 2;
        private const byte RequestRegister = 3;
        private const byte RequestSystem = 4;
        private const byte RequestI2c = 12;
        private const byte RequestSystemCommand = 240;

        /// <summary>
        /// Register numbers are scoped by request code, which is why values repeat.
        /// RegisterDeviceIndex, RegisterRestart and RegisterConfigNormal are all 2, but they go
        /// with RequestSystem, RequestSystemCommand and RequestConfigControl respectively.
        /// </summary>
        private const ushort RegisterInitDone = 0;
        private const ushort RegisterDeviceIndex = 2;
        private const ushort RegisterClockFrequency = 4;
        private const ushort RegisterLcdMessage = 5;
        private const ushort RegisterControlSet = 6;
        private const ushort RegisterControlClear = 7;
        private const ushort RegisterHardwareId = 8;
        private const ushort RegisterRestart = 2;
        private const ushort RegisterConfigNormal = 2;
        private const ushort RegisterConfigUpload = 3;
        /// <summary>
        /// Addresses for ReadRegister and WriteRegister. RegisterConfigBits is a window: what it
        /// returns is chosen by first writing a selector value to it.
        /// </summary>
        private const uint RegisterBuildBits01 = 3;
        private const uint RegisterBuildBits23 = 4;
        private const uint RegisterConfigBits = 5;

        private const ushort LcdLineStart = 4;
        /// <summary>
        /// Bit masks that are written to RegisterControlSet to set bits or to RegisterControlClear
        /// to clear them.
        /// </summary>
        private const ushort RearEvalBoardPowerBit = 4;
        private const ushort ClockDisplayBit = 32;
        private const ushort I2cWriteFlag = 0x100;
        private const ushort UploadMemoryMode = 0x4000;
        private const ushort NormalMode = 0;

        /// <summary>
        /// Delegate EvalBoardConnectedArgs
        /// </summary>
        /// <param name="evalBoardConnected">if set to <c>true</c> [eval board connected].</param>
        public delegate void EvalBoardConnectedArgs(bool evalBoardConnected);
        /// <summary>
        /// Occurs when [synchronization mode changed].
        /// </summary>
        public event SynchronizationModeEventHandler SynchronizationModeChanged;
        /// <summary>
        /// Occurs when [eval board connected changed].
        /// </summary>
        public event EvalBoardConnectedArgs EvalBoardConnectedChanged;
        private SynchronizationMode syncmode;

        private IXNEBEX3IdlePattern idlePattern;
        bool evalBoardConnected1;
        bool evalBoardConnected2;
        bool evalBoardPowered;

        /// <summary>
        /// Gets the friendly name.
        /// </summary>
        /// <value>The name of the friendly.</value>
        public string FriendlyName => "IXNEBEX3";

        /// <summary>
        /// Zero and negative values count as not cached, so the getter goes back to the device
        /// while the index is 0.
        /// </summary>
        int cachedDeviceIndex = -1;
        /// <summary>
        /// Gets or sets the index of the device.
        /// </summary>
        /// <value>The index of the device.</value>
        public int DeviceIndex
        {
            get
            {
                try
                {
                    // A nonzero index is cached after the first read; the setter updates this
                    // cache.
                    if (cachedDeviceIndex < 1)
                    {
                        // Reads a single byte, so the index is between 0 and 255; any exception
                        // makes the getter return -1 without touching the cache.
                        byte[] bytes = Controller.ReadDataFromDevice(RequestSystem, 0, RegisterDeviceIndex, 1);
                        cachedDeviceIndex = bytes[0];
                    }

                    return cachedDeviceIndex;
                }
                catch (Exception) { return -1; }
            }
            set
            {
                // The index is sent in the value argument with no payload, and the cache is
                // updated only if the write does not throw.
                Controller.WriteDataToDevice(RequestSystem, (ushort)value, RegisterDeviceIndex, null);
                cachedDeviceIndex = value;
            }
        }

        /// <summary>
        /// Gets the synchronization mode.
        /// </summary>
        /// <value>The synchronization mode.</value>
        public SynchronizationMode SynchronizationMode
        {
            get
            {
                byte[] bytes = null;
                bytes = Controller.ReadDataFromDevice(RequestSystem, 0, RegisterClockFrequency, 8);
                // The mode comes from bits 0 and 1 of byte 4 in the 8-byte block. Bit 0 clear
                // gives External whatever bit 1 is; bit 0 set with bit 1 clear gives Continuous;
                // both set gives RTSM. For example, 0x03 gives RTSM and 0x02 gives External.
                if ((bytes[4] & 0x01) == 0)
                {
                    syncmode = SynchronizationMode.External;
                }
                else
                {
                    if ((bytes[4] & 0x02) == 0)
                    {
                        syncmode = SynchronizationMode.Continuous;
                    }
                    else
                    {
                        syncmode = SynchronizationMode.RTSM;
                    }
                }

                return syncmode;
            }
        }

        /// <summary>
        /// Gets the idle pattern.
        /// </summary>
        /// <value>The idle pattern.</value>
        public IHardwareIdlePattern IdlePattern
        {
            get
            {
                return idlePattern;
            }
        }

        /// <summary>
        /// Gets the firmware.
        /// </summary>
        /// <value>The firmware.</value>
        public IHardwareFirmware Firmware { get; private set; }

        internal DeviceController Controller { get; private set; }

        
        public string DevicePath
        {
            get
            {
                return Controller.DevicePath;
            }
        }

        /// <summary>
        /// Checks if the FPGA Image is loaded successfully
        /// </summary>
        /// <returns>Successfully programmed</returns>
        public bool IsFpgaImageLoaded
        {
            get
            {
                var backupHasLock = false;
                try
                {
                    // Unlock runs only if Lock reported success; if the lock is not obtained, the
                    // read still goes ahead.
                    backupHasLock = Controller.Lock(10000);
                    // A zero byte from RegisterInitDone under the config-status request is taken
                    // to mean an image is loaded.
                    bool fpgaLoaded = (Controller.ReadDataFromDevice(RequestConfigStatus, 0, RegisterInitDone, 1)[0] == 0);
                    LCD_Write(3, fpgaLoaded ? CurrentConfiguration : "No FPGA image loaded");
                    return fpgaLoaded;
                }
                finally
                {
                    if (backupHasLock) Controller.Unlock();
                }
            }
        }

        /// <summary>
        /// Gets the configuration build date.
        /// </summary>
        /// <value>The configuration build date.</value>
        public DateTime ConfigurationBuildDate
        {
            get
            {
                ushort[] values = new ushort[8];
                Controller.Lock(10000);
                try
                {
                // Selectors 8 to 15 pick the eight words that hold the build date text; each read
                // must come right after its own selector write.
                WriteRegister(RegisterConfigBits, 8);
                values[0] = (ushort)ReadRegister(RegisterConfigBits);
                WriteRegister(RegisterConfigBits, 9);
                values[1] = (ushort)ReadRegister(RegisterConfigBits);
                WriteRegister(RegisterConfigBits, 10);
                values[2] = (ushort)ReadRegister(RegisterConfigBits);
                WriteRegister(RegisterConfigBits, 11);
                values[3] = (ushort)ReadRegister(RegisterConfigBits);
                WriteRegister(RegisterConfigBits, 12);
                values[4] = (ushort)ReadRegister(RegisterConfigBits);
                WriteRegister(RegisterConfigBits, 13);
                values[5] = (ushort)ReadRegister(RegisterConfigBits);
                WriteRegister(RegisterConfigBits, 14);
                values[6] = (ushort)ReadRegister(RegisterConfigBits);
                WriteRegister(RegisterConfigBits, 15);
                values[7] = (ushort)ReadRegister(RegisterConfigBits);
                }
                finally
                {
                    // Released before parsing.
                    Controller.Unlock();
                }
                try
                {
                    string S = String.Empty;
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Each word gives its low byte first and then its high byte, so eight
                        // words make 16 characters; for example, 0x3130 adds '0' then '1'.
                        char high = (char)(values[i] >> 8);
                        char low = (char)(values[i] & 0xFF);
                        S += low;
                        S += high;
                    }
                    // Convert.ToDateTime parses with the current culture; any failure, including
                    // text it cannot parse, returns DateTime(0).
                    return Convert.ToDateTime(S);
                }
                catch (Exception) { return new DateTime(0); }
            }
        }

        public enum ClockDisplayMode { MHz, Gbps }
        private void SetClockDisplay(ClockDisplayMode mode)
        {
            // Both modes touch only ClockDisplayBit: Gbps sets it through RegisterControlSet, and
            // MHz clears it through RegisterControlClear.
            if (mode == ClockDisplayMode.MHz)
                Controller.WriteDataToDevice(RequestSystem, ClockDisplayBit, RegisterControlClear, null);
            else
                Controller.WriteDataToDevice(RequestSystem, ClockDisplayBit, RegisterControlSet, null);
        }

        /// <summary>
        /// Gets the hardware version.
        /// </summary>
        /// <value>The hardware version.</value>
        public string HardwareVersion
        {
            get
            {
                // Four bytes from RegisterHardwareId, decoded as ASCII; Encoding.ASCII turns any
                // byte above 0x7F into '?'.
                return ASCIIEncoding.ASCII.GetString(Controller.ReadDataFromDevice(RequestSystem, 0, RegisterHardwareId, 4));
            }
        }

        /// <summary>
        /// Gets the name of the currently loaded configuration.
        /// </summary>
        /// <value>The configuration name.</value>
        public string CurrentConfiguration
        {
            get
            {
                //The timer seems to be necessary or false information is acquired.
                System.Threading.Thread.Sleep(10);

                ushort[] values = new ushort[8];
                Controller.Lock(10000);
                try
                {
                // Selectors 0 to 7 pick the eight words of the configuration name, which are
                // assembled in the same low-then-high byte order as ConfigurationBuildDate.
                WriteRegister(RegisterConfigBits, 0);
                values[0] = (ushort)ReadRegister(RegisterConfigBits);
                WriteRegister(RegisterConfigBits, 1);
                values[1] = (ushort)ReadRegister(RegisterConfigBits);
                WriteRegister(RegisterConfigBits, 2);
                values[2] = (ushort)ReadRegister(RegisterConfigBits);
                WriteRegister(RegisterConfigBits, 3);
                values[3] = (ushort)ReadRegister(RegisterConfigBits);
                WriteRegister(RegisterConfigBits, 4);
                values[4] = (ushort)ReadRegister(RegisterConfigBits);
                WriteRegister(RegisterConfigBits, 5);
                values[5] = (ushort)ReadRegister(RegisterConfigBits);
                WriteRegister(RegisterConfigBits, 6);
                values[6] = (ushort)ReadRegister(RegisterConfigBits);
                WriteRegister(RegisterConfigBits, 7);
                values[7] = (ushort)ReadRegister(RegisterConfigBits);
                }
                finally
                {
                    Controller.Unlock();
                }
                string S = String.Empty;
                for (int i = 0; i < values.Length; i++)
                {
                    char high = (char)(values[i] >> 8);
                    char low = (char)(values[i] & 0xFF);
                    S += low;
                    S += high;
                }



                // Only NUL characters are trimmed, from both ends; spaces and other padding stay.
                string finalS = S.Trim((char)0x00);

                // The clock display is chosen from the raw name before it is renamed below, and
                // the comparison is in upper case, so a lower-case jesd204 also selects Gbps.
                if (finalS.ToUpperInvariant().Contains("JESD204") || finalS.ToUpperInvariant().Contains("SERDES") || finalS.ToUpperInvariant().Contains("QBF"))
                    SetClockDisplay(ClockDisplayMode.Gbps);
                else
                    SetClockDisplay(ClockDisplayMode.MHz);

                // Renaming is exact and case-sensitive, so LVDS_PLL comes back as High-Speed LVDS;
                // any name not listed is returned as read.
                switch (finalS)
                {
                    case "LVDS_PLL":
                        finalS = "High-Speed LVDS";
                        break;

                    case "LVDS":
                        finalS = "LVDS Interface";
                        break;

                    case "IXNEBEX3_CMOS.RBF":
                        finalS = "CMOS Interface";
                        break;

                    default:
                        break;
                }

                return finalS;
 
            }
        }

        /// <summary>
        /// Gets the eval board infos.
        /// </summary>
        /// <value>The eval board infos.</value>
        public Dictionary<string, EvalBoardInfo> EvalBoardInfos
        {

            // A new dictionary is built on each read, always with the single key P1 and a default
            // EvalBoardInfo.
            get { return new Dictionary<string, EvalBoardInfo>() { { "P1", new EvalBoardInfo() } }; }
        }

        /// <summary>
        /// Gets a value indicating whether [reset pending].
        /// </summary>
        /// <value><c>true</c> if [reset pending]; otherwise, <c>false</c>.</value>
        public bool ResetPending
        {
            get { return false; }
        }

        IConverterInterface converterInterface;
        /// <summary>
        /// Gets the converter interface.
        /// </summary>
        /// <value>The converter interface.</value>
        public IConverterInterface ConverterInterface
        {
            get
            {
                // Chosen once and then cached, so loading a different FPGA image later does not
                // change the type. Each of the up to three CurrentConfiguration reads in the test
                // repeats the full register sequence and the clock display write.
                if (converterInterface == null)
                {
                    if (CurrentConfiguration.Contains("JESD204", true) || CurrentConfiguration.Contains("SERDES", true) || CurrentConfiguration.Contains("QBF", true))
                        converterInterface = new IXNEBEX3JESD204Interface(this);
                    else
                        converterInterface = new Lvds(this);
                }
                return converterInterface;
            }
        }

        /// <summary>
        /// Gets the configuration version.
        /// </summary>
        /// <value>The configuration version.</value>
        internal Version ConfigurationVersion
        {
            get
            {
                ushort intMajorMinor, intBuildDayMonth;
                Controller.Lock(10000);
                try
                {
                    // RegisterBuildBits01 holds major in its high byte and minor in its low byte;
                    // RegisterBuildBits23 holds day in its high byte and month in its low byte.
                    intMajorMinor = (ushort)ReadRegister(RegisterBuildBits01);
                    intBuildDayMonth = (ushort)ReadRegister(RegisterBuildBits23);
                }
                finally
                {
                    Controller.Unlock();
                }

                int intMajor = intMajorMinor >> 8;
                int intMinor = intMajorMinor & 0xFF;
                int intDay = intBuildDayMonth >> 8;
                int intMonth = intBuildDayMonth & 0xFF;

                // Version fields are filled as major, minor, day, month; for example, 0x0203 and
                // 0x0F0A give 2.3.15.10.
                return new Version(intMajor, intMinor, intDay, intMonth);
            }
        }

        internal bool IsShuttingDown { get; private set; } = false;

        internal string AttachedEvalBoardName
        {
            get
            {
                try
                {
                    byte[] data;
                    Controller.Lock(10000);
                    try
                    {
                        // Writes byte 1 to I2C address 'P', then reads 64 bytes back from the same
                        // address, both under one lock.
                        I2C_Write('P', new byte[] { 1 });
                        data = I2C_Read('P', 64);
                    }
                    finally
                    {
                        Controller.Unlock();
                    }

                    // A first byte below 32, such as zero or a control character, is treated as no
                    // board; otherwise trailing NULs are trimmed from the ASCII text.
                    if (data[0] < 32)
                        return string.Empty;

                    System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
                    return enc.GetString(data).TrimEnd((char)0x00);
                }
                catch (Exception) { return string.Empty; }
            }
        }

        internal bool EnableRearEvalBoardPower
        {
            get
            {
                // Reads two bytes from RegisterControlSet and tests RearEvalBoardPowerBit in the
                // first byte only.
                return (Controller.ReadDataFromDevice(RequestSystem, 0, RegisterControlSet, 2)[0] & RearEvalBoardPowerBit) > 0;
            }

            set
            {
                if (value)
                    Controller.WriteDataToDevice(RequestSystem, RearEvalBoardPowerBit, RegisterControlSet, null);
                else
                    Controller.WriteDataToDevice(RequestSystem, RearEvalBoardPowerBit, RegisterControlClear, null);
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public IndividualUnitControl UnitControl()
        {
            return new IndividualUnitPlugin(this);
        }

        /// <summary>
        /// Reads a 16-bit value from a specified register address on the device.
        /// </summary>
        /// <param name="address">The register address to read.</param>
        /// <returns>The 16-bit value built from the two bytes returned, high byte first.</returns>
        public uint ReadRegister(uint address)
        {
            // SPI_REG_READ is 0, so the OR leaves the address unchanged before it is cut to 16
            // bits. The first byte is the high byte, so 0x12 followed by 0x34 gives 0x1234.
            var readbuf = Controller.ReadDataFromDevice(RequestRegister, 0, (ushort)(SPI_REG_READ | address), 2);
            return (uint)((readbuf[0] << 8) | (readbuf[1]));
        }

        /// <summary>
        /// Writes a 16-bit value to a specified register address on the device.
        /// </summary>
        /// <param name="address">The register address to write the value to.</param>
        /// <param name="value">The 16-bit value.</param>
        public void WriteRegister(uint address, uint value)
        {
            // The value is cut to its low 16 bits and sent in the value argument with no payload;
            // SPI_REG_WRITE is 0, so the address passes through unchanged.
            Controller.WriteDataToDevice(RequestRegister, (ushort)value, (ushort)(SPI_REG_WRITE | address), null);
        }

        #region Eval Board Functionality
        /// <summary>
        /// Initializes a new instance of the <see cref="IXNEBEX3Device"/> class.
        /// </summary>
        /// <param name="devPath">The dev path.</param>
        public IXNEBEX3Device(string devPath)
        {
            this.devPath = devPath;
            // If Open throws, the constructor fails and no object reaches the caller.
            Open();
        }

        #region I2C Commands

        /// <summary>
        /// Writes data to the I2C device at the given address.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="data">The data.</param>
        void I2C_Write(char address, byte[] data)
        {
            // I2cWriteFlag (0x100) marks a write and the address character fills the low byte, so
            // 'P' (0x50) is sent as 0x150.
            Controller.WriteDataToDevice(RequestI2c, 0, (ushort)(I2cWriteFlag | address), data);
        }

        /// <summary>
        /// Reads data from the I2C device at the given address.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="count">The count.</param>
        /// <returns>System.Byte[].</returns>
        byte[] I2C_Read(char address, int count)
        {
            // Reads use the bare address without the write flag, and count is narrowed to short.
            return Controller.ReadDataFromDevice(RequestI2c, 0, address, (short)count);
        }

        /// <summary>
        /// Uploads the image file to the FPGA on the device.
        /// </summary>
        /// <param name="fpgaImageFilePath">Path to the FPGA image file.</param>
        /// <returns><c>true</c> on success.</returns>
        public bool LoadFpgaImage(string fpgaImageFilePath)
        {
            bool success = false;
            try
            {
                // Playback is stopped only if a converter interface has already been created.
                converterInterface?.StopPlayback();
                // A return code of 0 means success. The transfer timeout of 2000 is set after
                // programming whether or not programming succeeded, as long as ProgramFpga did not
                // throw.
                int rc = Controller.ProgramFpga(fpgaImageFilePath);
                Controller.SetTransferTimeout(2000);
                success = (rc == 0);

                LCD_Write(3, success ? CurrentConfiguration : "FPGA Image load failed");
            }
            catch
            {
                #region DebugMessages
                System.Diagnostics.Trace.WriteLine("Something went wrong when loading the FPGA firmware");
                #endregion
                // Any exception, including one from the LCD write or the configuration read, gives
                // false.
                success = false;
            }
            return success;
        }

        private const ushort SPI_REG_WRITE = 0;
        private const ushort SPI_REG_READ = 0;

        void LCD_Write(int line, string text)
        {
            // The line buffer holds exactly 21 bytes: longer text is cut to 21 characters, and
            // shorter text is padded with spaces, so "OK" is sent as OK followed by 19 spaces.
            byte[] data = new byte[21];
            byte[] bytes = ASCIIEncoding.ASCII.GetBytes(text);
            int i;
            for (i = 0; i < text.Length && i < data.Length; i++)
                data[i] = bytes[i];
            for (; i < data.Length; i++)
                data[i] = ASCIIEncoding.ASCII.GetBytes(" ")[0];
            Controller.WriteDataToDevice(RequestSystem, (ushort)(LcdLineStart + (line - 1)), RegisterLcdMessage, data);
        }
        #endregion
        #region 2D - Vector Generator

        /// <summary>
        /// Uploads the vector.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <returns>System.Double[].</returns>
        public double[,] UploadVector(int points)
        {
            // Row 0 gets the first 16-bit word of each point and row 1 the second.
            double[,] data = new double[2, points];
            Controller.WriteDataToDevice(RequestConfigControl, UploadMemoryMode, RegisterConfigUpload, null);
            try
            {
            // Each point takes 4 bytes, read in chunks of up to 8192 bytes. For 3000 points, the
            // 12000 bytes arrive as 8192 bytes for points 0 to 2047, then 3808 bytes for points
            // 2048 to 2999. With 0 points no read happens and an empty 2 by 0 array is returned.
            for (int u = 0; u < 4 * points; u += 8192)
            {
                byte[] bytesreceived = Controller.Read(Math.Min(8192, 4 * points - u));
                int i = 0;
                for (int e = u / 4; e < Math.Min((u + 8192) / 4, points); e++)
                {
                    // Words are little-endian: byte i is the low byte and byte i+1 the high byte,
                    // so 0x34 then 0x12 gives 4660.
                    data[0, e] = bytesreceived[i + 1] << 8 | bytesreceived[i];
                    data[1, e] = bytesreceived[i + 3] << 8 | bytesreceived[i + 2];
                    i += 4;
                }
            }
            }
            finally
            {
                // Restores normal mode whether or not the reads succeed.
                Controller.WriteDataToDevice(RequestConfigControl, NormalMode, RegisterConfigNormal, null);
            }
            return data;
        }
        #endregion

        internal double GetDataClockFrequency()
        {
            byte[] bytes = null;
            bytes = Controller.ReadDataFromDevice(RequestSystem, 0, RegisterClockFrequency, 8);
            // Bytes 0 to 3 of the 8-byte block form a little-endian integer, which is then
            // doubled; bytes 0x10, 0x27, 0, 0 give 10000 and a result of 20000.
            return 2 * ((bytes[3] << 24) | (bytes[2] << 16) | (bytes[1] << 8) | (bytes[0]));
        }

        public void SetVoltage(string config)
        {
            // Names are matched exactly. The LVDS names, the LVCMOS-2.5V names and any unlisted
            // name all set 2.5; the 3.3V and 1.8V names set those values.
            switch (config)
            {
                case "LVDS (DCO)":
                case "LVDS (DCO) Std":
                case "LVDS":
                    Controller.SetFMCVoltage(2.5f);
                    break;
                case "LVCMOS-2.5V (DCO)":
                case "LVCMOS-2.5V":
                default:
                    Controller.SetFMCVoltage(2.5f);
                    break;
                case "LVCMOS-3.3V (DCO)":
                case "LVCMOS-3.3V":
                    Controller.SetFMCVoltage(3.3f);
                    break;
                case "LVCMOS-1.8V (DCO)":
                case "LVCMOS-1.8V":
                    Controller.SetFMCVoltage(1.8f);
                    break;
            }
        }

        /// <summary>
        /// Restarts the device.
        /// </summary>
        internal void RestartDevice()
        {
            // Sent as a system command with value 0 and no payload.
            Controller.WriteDataToDevice(RequestSystemCommand, 0, RegisterRestart, null);
        }

        #endregion

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the reference is dropped; after this, DevicePath and every other member
                // that uses Controller throw NullReferenceException.
                Controller = null;
            }
        }

        private string devPath = string.Empty;

        /// <summary>
        /// Opens this instance.
        /// </summary>
        private void Open()
        {
            //access ixnebex3 device
            Controller = new DeviceController(devPath);
            // Firmware shares this Controller, and its BuildDateTime is checked at the end of
            // Open.
            Firmware = new Firmware(Controller);

            try
            {
                // Each other IXNEBEX3 path gets its own temporary DeviceController, used only to
                // read its index byte.
                ArrayList idxs = new ArrayList();
                // Collects the indexes already held by other attached IXNEBEX3 units so this unit's
                // index does not collide with them.
                foreach (string devPath in HardwareControl.DeviceController.ListAllDevices())
                {
                    if (devPath != this.devPath && devPath.Contains(IXNEBEX.IXNEBEX3Desc, true))
                    {
                        DeviceController controller = new DeviceController(devPath);
                        byte[] bytes = controller.ReadDataFromDevice(RequestSystem, 0, RegisterDeviceIndex, 1);
                        idxs.Add(bytes[0]);
                    }
                }
                // Example: other units hold 1 and 2, and this unit reads 1. The index is reset to
                // 0, the getter rereads the device because 0 is not cached, and the loop writes 3.
                // If 1 to 14 are all taken, the index stays 0.
                if (DeviceIndex > 0 && idxs.Contains((byte)(DeviceIndex)))
                    DeviceIndex = 0;
                if (DeviceIndex == 0)
                {
                    for (int i = 1; i < 15; i++)
                    {
                        if (!idxs.Contains((byte)i))
                        {
                            DeviceIndex = i;
                            break;
                        }
                    }
                }

            }
            catch (Exception ex) { throw new HardwareCommException("Error while setting IXNEBEX3 device index", ex); }

            // Reached only if the index step succeeded, because any exception there is wrapped in
            // HardwareCommException and rethrown.
            idlePattern = new IXNEBEX3IdlePattern(this);

            // With no entry assembly, the firmware age check is skipped as well.
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            // The firmware age check is skipped under IXNEBEXDownloader, so old units can still be
            // upgraded.
            if (entryAssembly != null && (entryAssembly.GetName().Name != "IXNEBEXDownloader"))
            {
                // The comparison is on the full DateTime, so a build stamped exactly at
                // MinimumFirmwareVersion passes.
                if (Firmware.BuildDateTime < IXNEBEX3Device.MinimumFirmwareVersion)
                {
                    // Throwing here fails the constructor, so neither discovery nor RegisterDevice
                    // ends up holding this unit.
                    System.Console.WriteLine("IXNEBEX3: Firmware must be upgraded using IXNEBEXDownloader before continuing");
                    throw new Exception("A firmware update to the IXNEBEX3 is required before continuing. Please use IXNEBEXDownloader to update the firmware with the Advanced/Debug button");
                }
            }
        }
    }
}
