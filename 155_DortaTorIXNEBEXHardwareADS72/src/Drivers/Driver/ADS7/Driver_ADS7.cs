/*
 * Base driver for a board reached through one CSA_USB object. It loads FPGA configuration files
 * and reads FRU EEPROMs on the two FMC connectors. It also programs a clock generator over I2C,
 * checks DDR3 SPD data, and reads several power-monitor devices. Init programs the clocks once per
 * instance, from the subclass's DDRInitialFreq. A successful download runs the overridable
 * PostFpgaDownloadInit. Most multi-step hardware exchanges lock on CsaUsb, so calls from different
 * threads do not interleave their I2C or SDP transactions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DortaTor.IXNEBEX.Ads7SeriesCommon.FpgaConfiguration;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7.USB;
using System.IO;
using DortaTor.IPMI;
using Analog.Common;
using System.Windows.Forms;
using System.Threading;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7
{
    /// <summary>
    /// Subclasses must supply DDRInitialFreq, which Init feeds to the clock generator through
    /// SetupDDRClocks. They can also override PostFpgaDownloadInit to run extra setup once an FPGA
    /// image is in place.
    /// </summary>
    public abstract class Driver_ADS7 : Ads7SeriesDriver, IDisposable
    {
        /// <summary>
        /// These three events are raised only by DownloadConfigurationAsync, which relays each
        /// event from its Ads7FpgaIoController unchanged except for the build date stamped on
        /// completion.
        /// </summary>
        public override event EventHandler<DownloadStatusEventArgs> DownloadStatus;
        public override event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;
        public override event EventHandler<DownloadErrorEventArgs> DownloadError;

        /*****************************************************
        /* Constructors, Destructors, and Initializers
        /********************/
        protected Driver_ADS7(CSA_USB csaUsb)
        {
            // Assigned only here. Every hardware call in the class goes through this object, and
            // the lock statements below use it as their monitor.
            CsaUsb = csaUsb;
        }

        ~Driver_ADS7()
        {
        }
        /// <summary>
        /// Per-instance flag, so the clocks are programmed only on the first Init call while
        /// base.Init still runs on every call.
        /// </summary>
        private bool isInit = false;
        public override void Init()
        {
            base.Init();


            if (!isInit)
            {
                SetupDDRClocks();
                isInit = true;
                // The 75 ms pause happens only on the first Init, together with the clock setup;
                // later calls return without delay.
                Thread.Sleep(75);
            }
        }

        /*****************************************************
        /* IDevice Driver (Concrete) Implementations
        /********************/
        protected GeneralDeviceInfo generalDeviceInfo;
        /// <summary>
        /// Both download methods build their configuration path from generalDeviceInfo, so this
        /// field has to hold the right device info before a download is requested.
        /// </summary>
        public override GeneralDeviceInfo GeneralDeviceInfo
        {
            get { return generalDeviceInfo; }
        }
        /// <summary>
        /// Returns false on success and true on any failure, the reverse of most bool results in
        /// this class. LastLoadedConfig and ConfigurationBuildDate are cleared first, so after a
        /// failed attempt they read empty and DateTime.MinValue rather than keeping the previous
        /// image's values.
        /// </summary>
        public override bool DownloadConfiguration(string configName)
        {
            int deviceError = (int)0;
            LastLoadedConfig = "";
            ConfigurationBuildDate = DateTime.MinValue;

            try
            {
                // The factory turns configName into a descriptor carrying the file path, the
                // starting offset, the configuration name and its build date, all used below.
                IConfigPathCreator configPathCreator = new Ads7FpgaConfigPathCreator(generalDeviceInfo);
                FpgaConfigDescriptorFactory fpgaConfigDescriptorFactory = new FpgaConfigDescriptorFactory(configPathCreator);
                FpgaConfigDescriptor config = fpgaConfigDescriptorFactory.Create(configName);
                
                byte[] flyfile = null;
                using (FileStream fs = new FileStream(config.FilePath, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader file = new BinaryReader(fs))
                    {
                        // The whole file is read into one array, and the length is cast to int
                        // before reading.
                        flyfile = file.ReadBytes((int)fs.Length);
                    }
                    fs.Close();
                }

                Ads7FpgaIoController fpgaDownloadController  = new Ads7FpgaIoController(CsaUsb, 16384);
                // Download returns an integer status in which 0 means success; any other value
                // skips the bookkeeping below and makes the method return true.
                deviceError = fpgaDownloadController.Download(flyfile, config.StartingOffset);

                if (deviceError == 0)
                {
                    LastLoadedConfig = config.ConfigName;
                    ConfigurationBuildDate = config.BuildDate;
                    // Runs only after a zero status, and after the name and date are recorded, so
                    // subclass setup can rely on LastLoadedConfig describing the image just
                    // loaded.
                    PostFpgaDownloadInit();
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from descriptor lookup, file access or the USB transfer,
                // becomes status 1, so callers see a failure result instead of an exception.
                deviceError = 1;
            }

            return (deviceError == 0) ? false : true;
        }
        
        /// <summary>
        /// Only the start of the transfer is reported here, with the same rule that false means
        /// success. Completion, progress and errors arrive later through the three events.
        /// PostFpgaDownloadInit then runs inside the completion handler rather than in this method.
        /// </summary>
        public override bool DownloadConfigurationAsync(string configName)
        {
            int deviceError = (int)0;
            LastLoadedConfig = "";
            ConfigurationBuildDate = DateTime.MinValue;

            try
            {
                IConfigPathCreator configPathCreator = new Ads7FpgaConfigPathCreator(generalDeviceInfo);
                FpgaConfigDescriptorFactory fpgaConfigDescriptorFactory = new FpgaConfigDescriptorFactory(configPathCreator);
                FpgaConfigDescriptor config = fpgaConfigDescriptorFactory.Create(configName);

                byte[] fileData;
                using (FileStream fs = new FileStream(config.FilePath, FileMode.Open, FileAccess.Read))
                using (BinaryReader file = new BinaryReader(fs))
                {
                    fileData = file.ReadBytes((int)fs.Length);
                }

                Ads7FpgaIoController fpgaDownloadController = new Ads7FpgaIoController(CsaUsb, 16384);
                // The handlers are attached before DownloadAsync is called, so any event raised
                // while that call is still running reaches them.
                fpgaDownloadController.DownloadStatus += (sender, e) =>
                {
                    if (DownloadStatus != null)
                    {
                        // Relay the event
                        DownloadStatus(sender, e);
                    }
                };
                fpgaDownloadController.DownloadCompleted += (sender, e) =>
                {
                    // Takes this driver's ConfigurationBuildDate as it stands when the event
                    // fires. It holds the descriptor's date only after DownloadAsync has returned
                    // 0 and the assignment further down has run; before that it is still
                    // DateTime.MinValue.
                    e.ConfigurationBuildDate = ConfigurationBuildDate;

                    // This configuration might require additional initialization after the FPGA is configured
                    PostFpgaDownloadInit();

                    if (DownloadCompleted != null)
                    {
                        // Relay the event
                        DownloadCompleted(sender, e);
                    }
                };
                fpgaDownloadController.DownloadError += (sender, e) =>
                {
                    if (DownloadError != null)
                    {
                        // Relay the event
                        DownloadError(sender, e);
                    }
                };
                // A nonzero status here means the transfer did not start, and the name and date
                // are then left cleared.
                deviceError = fpgaDownloadController.DownloadAsync(fileData, config.StartingOffset);

                if (deviceError == 0)
                {
                    LastLoadedConfig = config.ConfigName;
                    ConfigurationBuildDate = config.BuildDate;
                }
            }
            catch (Exception ex)
            {
                deviceError = 1;
            }

            return (deviceError == 0) ? false : true;
        }

        /// <summary>
        /// Sends the hardware-version command under the CsaUsb lock and turns the first reply byte
        /// into a one-character ASCII string.
        /// </summary>
        public override string HardwareVersion
        {
            get
            {
                byte[] versionData;

                lock (CsaUsb)
                {
                    versionData = CsaUsb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_USER_GET_HW_VERSION, 0, 1, true);
                }

                return System.Text.Encoding.ASCII.GetString(versionData, 0, 1);
            }
        }

        /// <summary>
        /// Any exception from the reset command is swallowed, so callers get no sign of whether it
        /// was sent.
        /// </summary>
        public override void RestartDevice()
        {
            try
            {
                CsaUsb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_RESET_BOARD, 0, 0, false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only p == 0 selects the first connector; every other value, including negatives and 2,
        /// reads the second one.
        /// </summary>
        public override string GetAttachedModule(int p)
        {
            if (p == 0)
                return FMC1_GetAttachedModule();
            else
                return FMC2_GetAttachedModule();
        }

        public override void LockDevice()
        {
            CsaUsb.Lock(10000);
        }

        public override void UnlockDevice()
        {
            CsaUsb.Unlock();
        }

        /// <summary>
        /// The command reply is not read, so the result is always 0.
        /// </summary>
        public override int FlashLed()
        {
            CsaUsb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_FLASH_LED, 0, 0, false);
            return 0;
        }

        /// <summary>
        /// True only when the single status byte equals 0x01; any other value reads as no image
        /// loaded.
        /// </summary>
        public override bool IsFpgaImageLoaded
        {
            get
            {
                byte[] status = CsaUsb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_FPGA_CONF_DONE_STATUS, 0, 1, true);
                return (status[0] == 0x01);
            }
        }

        /// <summary>
        /// Sends a fixed ten-word argument list with the address in the second slot and asks for
        /// two reply bytes. It joins them low byte first into a 16-bit value, so bytes 0x34, 0x12
        /// give 0x1234. The list differs from WriteMemory's only in its last word, 0 here and 1
        /// there.
        /// </summary>
        public uint ReadMemory(uint parAddress)
        {
            const uint pid = 0x88170000;
            uint[] nargs = { 0x1, parAddress, pid, 0xFFC2FFC2, 0x1, 0x1, 0x0, 0x1, 0x0, 0x0 };

            byte[] dataRead;

            lock (CsaUsb)
            {
                dataRead = CsaUsb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_ASYNC_FPGA_READ, 0, 2, true, (uint)nargs.Length, nargs);
            }

            return (uint)(dataRead[0] | (dataRead[1] << 8));
        }

        /// <summary>
        /// Only the low 16 bits of value are sent, low byte first: 0x00012345 goes out as 0x45,
        /// 0x23 and the upper bits are dropped.
        /// </summary>
        public void WriteMemory(uint parAddress, uint value)
        {
            const uint pid = 0x88170000;
            uint[] nargs = { 0x1, parAddress, pid, 0xFFC2FFC2, 0x1, 0x1, 0x0, 0x1, 0x0, 0x1 };

            byte[] data = new byte[] { (byte)(value), (byte)(value >> 8) };

            lock (CsaUsb)
            {
                CsaUsb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_ASYNC_FPGA_WRITE, 2, 0, false, (uint)nargs.Length, nargs, data);
            }
        }

        /// <summary>
        /// Frequency in hertz, applied to output 2 of the clock generator through the DDR3Clock
        /// setter during SetupDDRClocks.
        /// </summary>
        protected abstract double DDRInitialFreq { get; }

        

        
        /// <summary>
        /// Empty by default. It is called after a successful synchronous download and from the
        /// completion handler of an asynchronous one.
        /// </summary>
        protected virtual void PostFpgaDownloadInit()
        {
        }

        /// <summary>
        /// Returns "None" when the FRU read gives no valid data, and "" when the manufacturer field
        /// differs from the expected string; that case is also logged. It returns "Unknown" when
        /// reading or parsing throws, and otherwise the board part number.
        /// </summary>
        private string FMC1_GetAttachedModule()
        {
            FRU_Data FruData = null;

            try
            {
                FruData = FMC1_FRUData;

                if (FruData == null)
                    return "None";

                // Exact, case-sensitive match; any other manufacturer, including the same name
                // with different casing, is rejected.
                if (FruData.BoardInfoArea.BoardManufacturer != "DortaTor")
                {
                    Console.WriteLine("ADS7: The board connected to P1 is not an DortaTor board. Only DortaTor' boards are supported. The board appears to be designed by " + FruData.BoardInfoArea.BoardManufacturer + ".");
                    return "";
                }
            }
            catch
            {
                return "Unknown";
            }

            return FruData.BoardInfoArea.BoardPartNumber;
        }

        /// <summary>
        /// Mirrors FMC1_GetAttachedModule for the second connector, with the same four outcomes and
        /// P2 in the log message.
        /// </summary>
        private string FMC2_GetAttachedModule()
        {
            FRU_Data FruData = null;

            try
            {
                FruData = FMC2_FRUData;

                if (FruData == null)
                    return "None";

                if (FruData.BoardInfoArea.BoardManufacturer != "DortaTor")
                {
                    Console.WriteLine("ADS7: The board connected to P2 is not an DortaTor board. Only DortaTor' boards are supported. The board appears to be designed by " + FruData.BoardInfoArea.BoardManufacturer + ".");
                    return "";
                }
            }
            catch
            {
                return "Unknown";
            }
            

            return FruData.BoardInfoArea.BoardPartNumber;
        }

        /// <summary>
        /// Reads the EEPROM on the FMC1_HPC connector under the CsaUsb lock. It returns null when
        /// the call throws, returns null, or gives an all-0x00 or all-0xFF buffer, so callers see
        /// no board instead of an error.
        /// </summary>
        protected FRU_Data FMC1_FRUData
        {
            get
            {
                byte[] aBuffer;
                try
                {
                    lock (CsaUsb)
                    {
                        aBuffer = CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.FMC1_HPC, 0x50, 0xFF, true, 0);
                    }

                    if (aBuffer != null && IsValidEepromData(aBuffer))
                        return new FRU_Data(aBuffer);
                    else
                        return null;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Rejects a buffer whose bytes are all 0x00 or all 0xFF. An empty array counts as all
        /// zeros, since both counts are 0, so it is rejected too.
        /// </summary>
        private bool IsValidEepromData(byte[] bytes)
        {
            if (bytes.Count(t => t == (byte)0) == bytes.Length)
            {
                // All zeros in EEPROM, invalid data
                return false;
            }

            if (bytes.Count(t => t == (byte)0xFF) == bytes.Length)
            {
                // All ones in EEPROM, invalid data
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same as FMC1_FRUData but on the FMC2_HPC connector.
        /// </summary>
        protected FRU_Data FMC2_FRUData
        {
            get
            {
                byte[] aBuffer;
                try
                {
                    lock (CsaUsb)
                    {
                        aBuffer = CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.FMC2_HPC, 0x50, 0xFF, true, 0);
                    }

                    if (aBuffer != null && IsValidEepromData(aBuffer))
                        return new FRU_Data(aBuffer);
                    else
                        return null;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Private setter; only the constructor assigns it.
        /// </summary>
        public CSA_USB CsaUsb { get; private set; }

        #region IDisposable Members

        /// <summary>
        /// Dispose does not touch CsaUsb, so the USB link stays with whoever created it.
        /// </summary>
        public void Dispose()
        {

        }

        #endregion

        #region AD9577_Functions

        /// <summary>
        /// Holds the last frequency requested through DDR3Clock, not a value read back from the
        /// chip; it is 0 until SetupDDRClocks runs.
        /// </summary>
        private double LastDDR3Clock;

        /// <summary>
        /// Programs outputs 0 and 1 to 200 MHz and then output 2, through DDR3Clock, to the
        /// subclass frequency. Outputs 0 and 1 share the AF0 register, so both get the same VCO
        /// multiplier.
        /// </summary>
        protected void SetupDDRClocks()
        {
            //Configure output 0 to provide a 200MHz reference clock
            AD9577_SetFrequency(0, 200e6);

            //Configure output 1 to provide a 200MHz reference clock
            AD9577_SetFrequency(1, 200e6);

            DDR3Clock = DDRInitialFreq;
        }

        /// <summary>
        /// Checks both memory modules, one SPD address each. 0xA4 and 0xA6 are shifted right once,
        /// to 0x52 and 0x53, before use. It reads each SPD twice: once so DDR3_SPD can report
        /// SPDBytesUsed, then again for that count less one. It throws on the first module that
        /// fails.
        /// </summary>
        protected void VerifyDDRMemoryPresence()
        {
            for (int i = 0; i < 2; i++)
            {
                DDR3_SPD SpdData;

                try
                {
                    uint addr = (uint)((i == 0) ? 0xA4 : 0xA6);
                    byte[] bytes;
                    CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.MISC, addr >> 1, 0, false, 0);
                    bytes = CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.MISC, addr >> 1, 1, true);

                    SpdData = new DDR3_SPD(bytes);
                    CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.MISC, addr >> 1, 0, false, 0);
                    bytes = CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.MISC, addr >> 1, (uint)(SpdData.SPDBytesUsed - 1), true);

                    SpdData = new DDR3_SPD(bytes);
                }
                catch (Exception ex)
                {
                    // Only an ArgumentOutOfRangeException whose message contains that exact text
                    // is reported as missing modules. Every other exception, other range errors
                    // included, becomes the communication error with the original message
                    // appended.
                    if (ex is ArgumentOutOfRangeException && ex.Message.Contains("EEPROM_Contents cannot be null or zero length"))
                    {
                        throw new Exception("Memory modules are not installed. Contact DortaTor for memory modules to install in this ADS7 before continuing.");
                    }
                    else
                    {
                        throw new Exception("An error occurred communicating with the memory modules. Contact DortaTor for memory modules to install in this ADS7 before continuing.\n\n" + ex.Message);
                    }
                }

                // The part-number prefix must match for each module; the first mismatch throws and
                // the second module is not checked.
                if (!SpdData.ModulePartNumber.StartsWith("8KTF51264HZ-1G9"))
                {
                    throw new Exception("An unsupported memory module is installed. Contact DortaTor for memory modules to install in this ADS7 before continuing.");
                }
            }
        }
        
        /// <summary>
        /// Runs the search below for the requested output and writes the chosen dividers. Outputs 0
        /// and 1 both write AF0, and outputs 2 and 3 both write BF3, so changing one output changes
        /// the multiplier of its partner. An Output outside 0–3 writes no dividers but still
        /// toggles X0.
        /// </summary>
        internal void AD9577_SetFrequency(int Output, double Frequency)
        {
            const double F_REF = 25e6;

            // The value 2 written to C0 is the EnI2C flag in AD9577RegisterC0, and it is written
            // before any other register.
            AD9577_WriteRegister(AD9577Register.C0, 2);

            //Determine the frequency multiplier, divider, and output divider that will result in a close approximation of the desired frequency
            //VCO = FREF * FBDIV, FBDIV ranges between 80-131, FREF = 25Mhz

            double error = double.MaxValue;

            // The valid range always has candidates, so these defaults are replaced on the first
            // comparison unless Frequency is NaN. With NaN no comparison succeeds and these values
            // are what gets written.
            int best_FBDIV = 80;
            int best_PDIV = 2;
            int best_ODIV = 1;

            // This is an exhaustive search over 52 × 5 × 31 combinations. Only FBDIV values whose
            // VCO falls in 2.15–2.55 GHz count, which with a 25 MHz reference means FBDIV 86–102.
            // For example, 200 MHz is met exactly by FBDIV 96 (2.4 GHz), PDIV 3 and ODIV 4.
            for (int FBDIV = 80; FBDIV <= 131; FBDIV++)
            {
                for (int PDIV = 2; PDIV <= 6; PDIV++)
                {
                    for (int ODIV = 1; ODIV <= 31; ODIV++)
                    {
                        //Only valid FBDIV values are between 2.15-2.55Ghz
                        //Step 1: FVCO = FREF * FBDIV
                        //Step 2: FOUT = FVCO / (PDIV * ODIV)
                        if (F_REF * FBDIV >= 2.15e9 && F_REF * FBDIV <= 2.55e9)
                        {
                            double fout = (F_REF * FBDIV) / PDIV / ODIV;
                            double this_error = Math.Abs(fout - Frequency);
                            // Strict less-than keeps the first combination found among equal
                            // errors. For 200 MHz the first exact hit is FBDIV 96, PDIV 2, ODIV 6
                            // (2.4 GHz / 12). PDIV 3 with ODIV 4 gives the same frequency but is
                            // reached later, so it is not the one stored.
                            if (this_error < error)
                            {
                                //This is the closest value so far
                                error = this_error;
                                best_FBDIV = FBDIV;
                                best_PDIV = PDIV;
                                best_ODIV = ODIV;
                            }
                        }
                    }
                }
            }

            //Program N-Sub Registers
            switch (Output)
            {
                case 0:
                    // FBDIV is stored less 80, so 96 is written as 16. For PDIV 2 and ODIV 6 the
                    // divider byte below is (2 << 5) | 6 = 0x46.
                    AD9577_WriteRegister(AD9577Register.AF0, (byte)(best_FBDIV - 80));
                    // PDIV goes in bits 7..5 and ODIV in bits 4..0. The search keeps ODIV at 31 or
                    // less so it fits in 5 bits.
                    AD9577_WriteRegister(AD9577Register.ADV0, (byte)((best_PDIV << 5) | best_ODIV));
                    break;
                case 1:
                    AD9577_WriteRegister(AD9577Register.AF0, (byte)(best_FBDIV - 80));
                    AD9577_WriteRegister(AD9577Register.ADV1, (byte)((best_PDIV << 5) | best_ODIV));
                    break;
                // Outputs 2 and 3 first clear BF0–BF2 and write 0xD0 to ABF0, which is Fixed
                // (0xC0) plus PD_SDM (0x10) from AD9577RegisterABF0. The integer multiplier then
                // goes into BF3.
                case 2:
                    AD9577_WriteRegister(AD9577Register.BF0, 0x00);
                    AD9577_WriteRegister(AD9577Register.BF1, 0x00);
                    AD9577_WriteRegister(AD9577Register.BF2, 0x00);
                    AD9577_WriteRegister(AD9577Register.ABF0, 0xD0);
                    AD9577_WriteRegister(AD9577Register.BF3, (byte)(best_FBDIV - 80));
                    AD9577_WriteRegister(AD9577Register.BDV0, (byte)((best_PDIV << 5) | best_ODIV));
                    break;
                case 3:
                    AD9577_WriteRegister(AD9577Register.BF0, 0x00);
                    AD9577_WriteRegister(AD9577Register.BF1, 0x00);
                    AD9577_WriteRegister(AD9577Register.BF2, 0x00);
                    AD9577_WriteRegister(AD9577Register.ABF0, 0xD0);
                    AD9577_WriteRegister(AD9577Register.BF3, (byte)(best_FBDIV - 80));
                    AD9577_WriteRegister(AD9577Register.BDV1, (byte)((best_PDIV << 5) | best_ODIV));
                    break;
            }

            // Toggle New Acquisition bit to latch and start using the new settings
            AD9577_WriteRegister(AD9577Register.X0, 0x01);
            // The value 1 matches NewAcq in AD9577RegisterX0; writing 0 afterwards leaves the bit
            // clear for the next update.
            AD9577_WriteRegister(AD9577Register.X0, 0x00);
        }

        /// <summary>
        /// Reads every divider register and works out all four output frequencies, then returns the
        /// requested one. An Output outside 0–3 throws IndexOutOfRangeException. Example: G0 bit 1
        /// clear gives 25 MHz; AF0 low bits 16 give 96; ADV0 0x46 gives PDIV 2 and ODIV 6; so 25e6
        /// × 96 / 12 = 200 MHz.
        /// </summary>
        internal double AD9577_GetFrequency(int Output)
        {
            const double F_REF = 25e6;
            double[] Frequency = new double[4];

            AD9577_WriteRegister(AD9577Register.C0, 2);

            //Read needed divider values
            int divider = ((AD9577_ReadRegister(AD9577Register.G0) >> 1 & 0x1) == 0) ? 1 : 2;
            // SetFrequency stores FBDIV - 80 in AF0 and BF3, so 80 is added back to the 5-bit
            // fields. For example, FBDIV 96 is stored as 16 and reads back as 96.
            int fbdiv0 = (AD9577_ReadRegister(AD9577Register.AF0) & 0x1F) + 80;
            // BF1 and BF2 are used whole, as the numerator and denominator of a fraction that only
            // outputs 2 and 3 add to their multiplier.
            int fbdiv2 = AD9577_ReadRegister(AD9577Register.BF1);
            int fbdiv3 = AD9577_ReadRegister(AD9577Register.BF2);
            int fbdiv1 = (AD9577_ReadRegister(AD9577Register.BF3) & 0x1F) + 80;

            // Each divider register is read twice, once for the top three bits and once for the
            // low five. If either part reads 0, the double division below gives infinity for that
            // output instead of throwing.
            int Div0_ch0_PDIV = (AD9577_ReadRegister(AD9577Register.ADV0) >> 5);
            int Div0_ch0_ODIV = (AD9577_ReadRegister(AD9577Register.ADV0) & 0x1F);
            int Div0_ch1_PDIV = (AD9577_ReadRegister(AD9577Register.ADV1) >> 5);
            int Div0_ch1_ODIV = (AD9577_ReadRegister(AD9577Register.ADV1) & 0x1F);
            int Div1_ch0_PDIV = (AD9577_ReadRegister(AD9577Register.BDV0) >> 5);
            int Div1_ch0_ODIV = (AD9577_ReadRegister(AD9577Register.BDV0) & 0x1F);
            int Div1_ch1_PDIV = (AD9577_ReadRegister(AD9577Register.BDV1) >> 5);
            int Div1_ch1_ODIV = (AD9577_ReadRegister(AD9577Register.BDV1) & 0x1F);

            double baseFreq = F_REF / divider;

            //0 = Divider chain 0 channel 0
            //1 = Divider chain 0 channel 1
            //2 = Divider chain 1 channel 0
            //3 = Divider chain 1 channel 1
            Frequency[0] = baseFreq * fbdiv0 / (Div0_ch0_PDIV * Div0_ch0_ODIV);
            Frequency[1] = baseFreq * fbdiv0 / (Div0_ch1_PDIV * Div0_ch1_ODIV);
            // fbdiv2 / fbdiv3 is integer division. SetFrequency writes 0 to BF2 for outputs 2 and
            // 3, so a zero BF2 is taken as no fractional part.
            Frequency[2] = baseFreq * (fbdiv1 + (fbdiv3 == 0 ? 0 : fbdiv2 / fbdiv3)) / (Div1_ch0_PDIV * Div1_ch0_ODIV);
            Frequency[3] = baseFreq * (fbdiv1 + (fbdiv3 == 0 ? 0 : fbdiv2 / fbdiv3)) / (Div1_ch1_PDIV * Div1_ch1_ODIV);


            return Frequency[Output];
        }

        /// <summary>
        /// One I2C write to device 0x40 carrying the register address and then the value, under the
        /// CsaUsb lock.
        /// </summary>
        private void AD9577_WriteRegister(AD9577Register register, byte value)
        {
            //Write the register value into the AD9577
            lock (CsaUsb)
            {
                CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.MISC, 0x40, 0, false, (byte)register, value);
            }
        }

        /// <summary>
        /// Sends the register address and takes the first byte of the reply as the register value.
        /// </summary>
        private byte AD9577_ReadRegister(AD9577Register register)
        { 
            //Write the register address into the AD9577
            byte[] result = CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.MISC, 0x40, 1, true, (byte)register);

            return result[0];
        }

        /// <summary>
        /// The setter programs output 2 before caching the value, so a throwing write leaves the
        /// cache unchanged. The getter returns only the cache and never reads the chip.
        /// </summary>
        internal double DDR3Clock
        {
            get
            {
                return LastDDR3Clock;
            }
            set
            {
                AD9577_SetFrequency(2, value);
                LastDDR3Clock = value;
            }
        }

        /// <summary>
        /// Register addresses used with device 0x40 on the MISC connector.
        /// </summary>
        private enum AD9577Register
        {
            C0 = 0x40,
            X0 = 0x1F,
            BP0 = 0x11,
            AF0 = 0x18,
            BF3 = 0x1C,
            BF0 = 0x19,
            BF1 = 0x1A,
            BF2 = 0x1B,
            ABF0 = 0x1D,
            ADV0 = 0x22,
            ADV1 = 0x23,
            ADV2 = 0x24,
            BDV0 = 0x25,
            BDV1 = 0x26,
            BDV2 = 0x27,
            BS1 = 0x2A,
            BS2 = 0x2B,
            BS3 = 0x2C,
            AM0 = 0x30,
            AM1 = 0x31,
            AM2 = 0x32,
            BM0 = 0x33,
            BM1 = 0x34,
            BM2 = 0x35,
            BM3 = 0x36,
            BM4 = 0x37,
            BM5 = 0x38,
            DR1 = 0x3A,
            DR2 = 0x3B,
            G0 = 0x3D
        }

        /// <summary>
        /// These flag enums name bits of single registers; the code above writes plain literals
        /// that equal some of them: 2 for EnI2C, 1 for NewAcq and 0xD0 for Fixed | PD_SDM.
        /// </summary>
        [Flags]
        private enum AD9577RegisterABF0
        {
            Fixed = 0xC0,
            PD_SDM = 0x10
        }

        [Flags]
        private enum AD9577RegisterADV2
        {
            SyncCh01 = 0x01
        }

        [Flags]
        private enum AD9577RegisterBDV2
        {
            SyncCh23 = 0x01
        }

        [Flags]
        private enum AD9577RegisterBP0
        {
            Bleed = 0x04,
            PDCH1 = 0x02,
            PDCH0 = 0x01
        }

        [Flags]
        private enum AD9577RegisterC0
        {
            EnI2C = 0x02
        }

        [Flags]
        private enum AD9577RegisterDR1
        {
            PDCH3 = 0x80,
            PDCH2 = 0x40
        }

        [Flags]
        private enum AD9577RegisterDR2
        {
            PDRefOut = 0x01
        }

        [Flags]
        private enum AD9577RegisterG0
        {
            PDPLL1 = 0x08,
            PDPLL2 = 0x04,
            R = 0x02
        }

        [Flags]
        private enum AD9577RegisterX0
        {
            NewAcq = 0x01
        }

        #endregion

        #region PMU

        /// <summary>
        /// Command codes sent as the first byte to device 0x20 on the PMU connector.
        /// </summary>
        private enum ADM1276_Command
        {
            OPERATION = 0x01,
            CAPABILITY = 0x19,
            READ_VIN = 0x88,
            READ_VOUT = 0x8B,
            READ_IOUT = 0x8C,
            READ_PIN = 0x97,
            POWER_CYCLE = 0xD9
        };

        internal struct ADM1276_Result
        {
            public double input_voltage;
            public double current;
            public double output_voltage;
        }

        /// <summary>
        /// Reads three two-byte words, low byte first, under the CsaUsb lock. Voltages are 0.005208
        /// × (raw + 0.5), so raw 2304 gives about 12.002 V. Current centres on raw 2048: raw 2148
        /// gives Imon 1.24e-3, divided by 0.001 for 1.24 A. Raw below 2048 gives a negative
        /// current. Any exception returns -1 in all three fields.
        /// </summary>
        internal ADM1276_Result InputPower_Status()
        {
            lock (CsaUsb)
            {
                try
                {

                    //Request VIN Value
                    byte[] VIN = CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, 0x20, 2, true, (byte)ADM1276_Command.READ_VIN);

                    //Request VOUT Value
                    byte[] VOUT = CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, 0x20, 2, true, (byte)ADM1276_Command.READ_VOUT);

                    //Request IOUT Value
                    byte[] IOUT = CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, 0x20, 2, true, (byte)ADM1276_Command.READ_IOUT);

                    //Calculate the responses
                    ADM1276_Result Result = new ADM1276_Result();
                    Result.input_voltage = 0.005208 * ((VIN[1] << 8 | VIN[0]) + 0.5);
                    Result.output_voltage = 0.005208 * ((VOUT[1] << 8 | VOUT[0]) + 0.5);
                    double Imon = 1.24e-5 * ((IOUT[1] << 8 | IOUT[0]) - 2048);

                    Result.current = Imon / 0.001;

                    //Done
                    return Result;
                }
                catch (Exception)
                {
                    ADM1276_Result Result1 = new ADM1276_Result();
                    Result1.input_voltage = -1;
                    Result1.output_voltage = -1;
                    Result1.current = -1;
                    return Result1;
                }
            }
        }

        /// <summary>
        /// Shows a modal message box and blocks the calling thread until it is answered; only Yes
        /// sends POWER_CYCLE, and the write is made without taking the CsaUsb lock.
        /// </summary>
        internal void PowerCycleBoard()
        {
            DialogResult answer = MessageBox.Show("Power to the board will be turned off for approximately 4 seconds and then restored. Continue?", "Power Cycle", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            if (answer == DialogResult.Yes)
            {
                CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, 0x20, 0, false, (byte)ADM1276_Command.POWER_CYCLE);
            }
        }

        [Flags]
        private enum ADM1178_CommandByte
        {
            V_CONT = 0x01,
            V_ONCE = 0x02,
            I_CONT = 0x04,
            I_ONCE = 0x08,
            VRANGE = 0x10,
            STATUS_RD = 0x40
        }

        internal struct ADM1178_Result
        {
            public double Voltage;
            public double Current;
            public bool ADC_OC;
            public bool ADC_ALERT;
            public bool HS_OC;
            public bool HS_ALERT;
            public bool OFF_STATUS;
            public bool OFF_ALERT;
        }

        /// <summary>
        /// Starts one voltage and one current conversion by writing I_ONCE | V_ONCE (0x0A), then
        /// reads three bytes. Voltage is byte 0 shifted left 4 plus the high nibble of byte 2: raw
        /// 2000 gives 2000 × 0.00643310546875 ≈ 12.866 V. Current is byte 1 shifted left 4 plus the
        /// low nibble of byte 2: raw 1548 gives about 0.0400 / 0.040 − 0.008 ≈ 0.992 A.
        /// </summary>
        internal ADM1178_Result FMC12P0V_Status()
        {
            ADM1178_Result Result = new ADM1178_Result();
            uint addr = 0x72;

            lock (CsaUsb)
            {
                //Issue command to convert voltage and current one time
                CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, addr, 0, false, (byte)ADM1178_CommandByte.I_ONCE | (byte)ADM1178_CommandByte.V_ONCE);

                byte[] Values = CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, addr, 3, false);

                Result.Voltage = 0.00643310546875 * ((Values[0] << 4) | (Values[2] >> 4));

                // The 0.008 offset can push small readings below zero, and Math.Max clamps those
                // to 0.
                Result.Current = Math.Max(0, 0.00002583984375 * ((Values[1] << 4) | (Values[2] & 0xF)) / 0.040 - 0.008);

                //Read the status byte
                CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, addr, 0, false, (byte)ADM1178_CommandByte.STATUS_RD);
                // The status byte is read after writing STATUS_RD, and its bits 0–5 map to the six
                // flags below; bits 6 and 7 are ignored.
                Values = CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, addr, 1, false);

                Result.ADC_OC = (Values[0] & 0x01) > 0;
                Result.ADC_ALERT = (Values[0] & 0x02) > 0;


                Result.HS_OC = (Values[0] & 0x04) > 0;
                Result.HS_ALERT = (Values[0] & 0x08) > 0;

                Result.OFF_STATUS = (Values[0] & 0x10) > 0;
                Result.OFF_ALERT = (Values[0] & 0x20) > 0;

                return Result;
            }
        }

        /// <summary>
        /// Writes control command 0x83 to the same 0x72 device, with 1 when SWOFF is true and 0
        /// otherwise.
        /// </summary>
        internal void FMC12P0V_ForceOff(bool SWOFF)
        {
            uint addr = 0x72;
            const byte CONTROL_COMMAND = 0x83;

            //Command to force output off
            lock (CsaUsb)
            {
                CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, addr, 0, false, (byte)CONTROL_COMMAND, (byte)(SWOFF ? 1 : 0));
            }
        }
        #endregion

        #region ADM1166

        /// <summary>
        /// Writes register pointer 0xF4, reads one byte back, and accepts only 0x41.
        /// </summary>
        internal bool ADM1166_VerifyManufactuerID()
        {
            lock (CsaUsb)
            {
                CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, 0x34, 0, false, new byte[] { 0xF4 });
                byte[] x = CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, 0x34, 1, false);

                if (x[0] != 0x41)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Enabled = true always throws, so only the off path runs, and enableSupplyCommand is
        /// therefore always 0x0F. PDO 1–4 map to 0x07, 0x0F, 0x17 and 0x1F, that is 8 × PDO − 1.
        /// Any other PDO leaves the register at 0 and still sends the write.
        /// </summary>
        internal void ADM1166_EnableSupply(int PDO, bool Enabled)
        {
            if (Enabled)
                throw new Exception("EnableSupply() can only be used to turn off supplies, use EnableFMCSupply to turn on");
            
            byte enableSupplyOnCommand = 0;

            switch (PDO)
            {
                case 1:
                    enableSupplyOnCommand = 0x07;
                    break;
                case 2:
                    enableSupplyOnCommand = 0x0F;
                    break;
                case 3:
                    enableSupplyOnCommand = 0x17;
                    break;
                case 4:
                    enableSupplyOnCommand = 0x1F;
                    break;
            }
            
            // Always disable "Set PDOx to OFF state individually" when enabling
            byte enableSupplyCommand = (byte)(0x0F | (Enabled ? 0x30 : 0x00));
            lock (CsaUsb)
            {
                CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, 0x34, 0, false, enableSupplyOnCommand, enableSupplyCommand);                
            }
        }

        /// <summary>
        /// On only when the status byte is exactly 0x02; any other value reads as Off.
        /// </summary>
        public override FMCPowerSupplyState FMCPowerState
        {
            get
            {
                byte[] status = CsaUsb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_CHECK_FMC_PSU_STATUS, 0, 1, true);

                if (status[0] != 0x02)
                    return FMCPowerSupplyState.Off;

                return FMCPowerSupplyState.On;
            }
        }

        /// <summary>
        /// Returns true on success, the reverse of DownloadConfiguration. The 1.8f value is passed
        /// as its IEEE-754 bit pattern (0x3FE66666) in slots 0 and 2, each followed by the fixed
        /// values 4 and 8. Only a first reply byte of 0 counts as success.
        /// </summary>
        public override bool EnableFMCSupply()
        {
            uint[] nargs = new uint[4];
            float vadj = 1.8f;

            nargs[0] = BitConverter.ToUInt32(BitConverter.GetBytes(vadj), 0);
            nargs[1] = 4;
            nargs[2] = BitConverter.ToUInt32(BitConverter.GetBytes(vadj), 0);
            nargs[3] = 8;

            byte[] result = CsaUsb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_SET_FMC_VADJ, 0, 1, true, (uint)nargs.Length, nargs);

            if (result[0] != 0)
                return false;

            return true;
        }

        /// <summary>
        /// Turns off PDO 2, 1, 4 and 3 in that order, each as its own I2C write; an exception
        /// partway through leaves the remaining supplies on.
        /// </summary>
        public override void DisableFMCSupply()
        {
            ADM1166_EnableSupply(2, false);
            ADM1166_EnableSupply(1, false);
            ADM1166_EnableSupply(4, false);
            ADM1166_EnableSupply(3, false);
        }

        /// <summary>
        /// ADM1166_ReadADC assigns every field exactly once: ten in the single-mode pass and
        /// fourteen in the channel loop.
        /// </summary>
        internal struct ADM1166_ADC_Results
        {
            internal double FMC1_VADJ;
            internal double VCC1_VADJ;
            internal double FMC2_VADJ;
            internal double VCC2_VADJ;
            internal double VIN_12V;
            internal double FPGA_1V0_MGT;
            internal double FPGA_1V0;
            internal double FPGA_1V8;
            internal double FPGA_1V0_SENSE;
            internal double FPGA_1V0_MGT_SENSE;
            internal double FPGA_1V8_MGT_SENSE;
            internal double FPGA_1V2_MGT_SENSE;
            internal double FPGA_2V0_SENSE;
            internal double FMC_3V3_SENSE;
            internal double FPGA_1V8_SENSE;
            internal double VCC1V5_SENSE;
            internal double VCC1_VADJ_SENSE;
            internal double FMC1_VADJ_SENSE;
            internal double VCC2_VADJ_SENSE;
            internal double FMC2_VADJ_SENSE;
            internal double FPGA_1V8_MGT;
            internal double FPGA_2V0;
            internal double FMC_3V3;
            internal double FPGA_1V2_MGT;                        
        }

        /// <summary>
        /// Takes the CsaUsb lock for the whole sequence. It prepares GPIO and ADC settings, runs
        /// one single-mode conversion and reads ten results. It then runs seven more conversions,
        /// one per channel, and reads two results from each. The 0xF4 read result is discarded.
        /// Each wait loop returns only once bit 0 of register 0x82 reads clear.
        /// </summary>
        internal ADM1166_ADC_Results ADM1166_ReadADC()
        {
            lock (CsaUsb)
            {

                ADM1166_ADC_Results Result = new ADM1166_ADC_Results();
                ADM1166_ReadRegister(0xF4, 4);      //Check the Manufacturer ID
                ADM1166_WriteRegister(5, 0x02);     //Allow GPIO03 signal
                ADM1166_WriteRegister(13, 0x02);    //Allow GPIO07 signal
                ADM1166_WriteRegister(21, 0x02);    //Allow GPIO11 signal
                ADM1166_WriteRegister(29, 0x02);    //Allow GPIO15 signal
                CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, 0x4C, 0, false, 0x01);        //Reset GPIO3
                CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, 0x4D, 0, false, 0x01);        //Reset GPIO7
                ADM1166_WriteRegister(0x80, 0x00);  //Disable all ADC channels
                ADM1166_WriteRegister(0x81, 0x00);  //Disables Vref ADC on current boards (EV-ADMV1013-Z)
                ADM1166_WriteRegister(0x82, 0x01);   //Enable the ADC in single mode
                DateTime Start = DateTime.Now;
                int i = 0;
                while ((ADM1166_ReadRegister(0x82, 1)[0] & 0x01) == 0x01)
                {
                    //while not done, count, wait until final answer    
                    i++;
                }
                ADM1166_WriteRegister(0x82, 0x08);  //Enter sleep mode

                #region ADC Readings
                byte[] Values = null;
                Values = ADM1166_ReadRegister(0xA0, 2);
                // Results are two bytes high byte first, unlike the PMBus reads elsewhere, and
                // scaled to 2.048 V full scale: raw 1800 gives 1800 / 4095 × 2.048 ≈ 0.900 V.
                Result.FMC1_VADJ = ((Values[0] << 8) | Values[1]) / 4095.0 * 2.048;   
                Values = ADM1166_ReadRegister(0xA2, 2);
                Result.VCC1_VADJ = ((Values[0] << 8) | Values[1]) / 4095.0 * 2.048;
                Values = ADM1166_ReadRegister(0xA4, 2);
                Result.FMC2_VADJ = ((Values[0] << 8) | Values[1]) / 4095.0 * 2.048;   
                Values = ADM1166_ReadRegister(0xA6, 2);
                Result.VCC2_VADJ = ((Values[0] << 8) | Values[1]) / 4095.0 * 2.048;
                Values = ADM1166_ReadRegister(0xA8, 2);
                // Maps the 0–4095 range onto 6–14.4 V: raw 2925 gives 2925 / 4095 × 8.4 + 6 = 12.0
                // V.
                Result.VIN_12V = ((Values[0] << 8) | Values[1]) / 4095.0 * 8.4 + 6;
                Values = ADM1166_ReadRegister(0xAE, 2);
                Result.FPGA_1V0_MGT = ((Values[0] << 8) | Values[1]) / 4095.0 * 2.048;
                Values = ADM1166_ReadRegister(0xB0, 2);
                Result.FPGA_1V0 = ((Values[0] << 8) | Values[1]) / 4095.0 * 2.048;
                Values = ADM1166_ReadRegister(0xB2, 2);
                Result.FPGA_1V8 = (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048) / 0.688474;

                Values = ADM1166_ReadRegister(0xB4, 2);
                // Current from the drop below 2.048 V: raw 4095 gives 0, and raw 0 gives 2.048 /
                // 80 / 0.001 = 25.6. The next line divides by 160 instead, so its maximum is 12.8.
                Result.FPGA_1V0_SENSE = ((2.048 - (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048)) / 80) / 0.001;
                Values = ADM1166_ReadRegister(0xB6, 2);
                Result.VCC1_VADJ_SENSE = ((2.048 - (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048)) / 160) / 0.001; //Rsense = 1 mOhm with 160mV differential max             

                // Switch to sense measurements
                ADM1166_WriteRegister(0x82, 0x00);      //Disable all ADC channels
                // Second stage: all channels are enabled through 0x80 and 0x81. Then for Channel
                // 1–7 the bit 1 << Channel is written to devices 0x4C and 0x4D before each
                // conversion. Channel 0 is not used, and 1 << 7 = 0x80 still fits in a byte.
                ADM1166_WriteRegister(0x80, 0xFF);
                ADM1166_WriteRegister(0x81, 0x03);       
                for (int Channel = 1; Channel < 8; Channel++)
                {
                    CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, 0x4C, 0, false, (byte)((1 << Channel)));        //Reset GPIO3
                    CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, 0x4D, 0, false, (byte)((1 << Channel)));        //Reset GPIO7
                    ADM1166_WriteRegister(0x82, 0x13);                         //Enable the ADC in osciliating mode
                    while ((ADM1166_ReadRegister(0x82, 1)[0] & 0x01) == 0x01)   //wait until final answer
                    {

                    }

                    // Within the loop 0xB4 holds only currents, while 0xB6 gives currents for
                    // channels 1–3 and plain voltages for 4–7.
                    Values = ADM1166_ReadRegister(0xB4, 2);
                    switch (Channel)
                    {
                        case (1): Result.FPGA_1V0_MGT_SENSE = ((2.048 - (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048)) / 160) / 0.001; break;
                        case (2): Result.FPGA_1V8_MGT_SENSE = ((2.048 - (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048)) / 160) / 0.001; break;
                        case (3): Result.FPGA_1V2_MGT_SENSE = ((2.048 - (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048)) / 160) / 0.001; break;
                        case (4): Result.FPGA_2V0_SENSE = ((2.048 - (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048)) / 160) / 0.001; break;
                        case (5): Result.FMC_3V3_SENSE = ((2.048 - (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048)) / 160) / 0.001; break;
                        case (6): Result.FPGA_1V8_SENSE = ((2.048 - (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048)) / 160) / 0.001; break;
                        case (7): Result.VCC1V5_SENSE = ((2.048 - (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048)) / 160) / 0.001; break;
                    }

                    Values = ADM1166_ReadRegister(0xB6, 2);
                    switch (Channel)
                    {
                        case (1): Result.FMC1_VADJ_SENSE = ((2.048 - (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048)) / 160) / 0.001; break;
                        case (2): Result.VCC2_VADJ_SENSE = ((2.048 - (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048)) / 160) / 0.001; break;
                        case (3): Result.FMC2_VADJ_SENSE = ((2.048 - (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048)) / 160) / 0.001; break;
                        case (4): Result.FPGA_1V8_MGT    = (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048); break;
                        case (5): Result.FPGA_2V0        = (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048); break;
                        // The extra 10/6 factor raises full scale from 2.048 V to about 3.413 V.
                        case (6): Result.FMC_3V3         = (((Values[0] << 8) | Values[1]) / 4095.0 * (10.0 / 6) * 2.048); break;
                        case (7): Result.FPGA_1V2_MGT    = (((Values[0] << 8) | Values[1]) / 4095.0 * 2.048); break;      
                    }
                }
                #endregion

                return Result;

            }
        }

        /// <summary>
        /// One I2C transaction per byte, at Register + i, so Count 2 returns the bytes at Register
        /// and Register + 1, in that order.
        /// </summary>
        private byte[] ADM1166_ReadRegister(int Register, int Count)
        {
            lock (CsaUsb)
            {
                byte[] Results = new byte[Count];
                for (int i = 0; i < Count; i++)
                {
                    byte[] Result = CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, 0x34, 1, false, (byte)(Register + i));
                    Results[i] = Result[0];
                }
                return Results;
            }
        }

        /// <summary>
        /// Register address and value go out together as a single two-byte write.
        /// </summary>
        private void ADM1166_WriteRegister(int Register, byte Value)
        {
            lock (CsaUsb)
            {
                CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, 0x34, 0, false, new byte[] { (byte)Register, Value });
            }
        }

        #endregion
        #region ADM1293

        /// <summary>
        /// Addresses in 8-bit form; callers shift them right once, so 0x22 becomes 0x11 on the bus.
        /// </summary>
        private enum ADM1293_Address
        {
            FPGA_1V0      = 0x22,
            VCC3V3        = 0x24,
            FPGA_1V8      = 0x26,
            VCC1V5        = 0x82,
            FPGA_1V0_MGT  = 0x84,
            FMC_3V3       = 0x86,
            FMC_1V8       = 0x88,
            FPGA_2V0      = 0x8A,
            FPGA_1V2_MGT  = 0x8C,
        }

        private enum ADM1293_Command
        {
            CLEAR_FAULTS = 0x03,
            CAPABILITY = 0x19,
            IOUT_OC_WARN_LIMIT = 0x4A,
            VIN_OV_WARN_LIMIT = 0x57,
            VIN_UV_WARN_LIMIT = 0x58,
            PIN_OP_WARN_LIMIT = 0x6B,
            STATUS_BYTE = 0x78,
            STATUS_WORD = 0x79,
            STATUS_IOUT = 0x7B,
            STATUS_INPUT =0x7C,
            STATUS_MFR_SPECIFIC = 0x80,
            READ_EIN = 0x86,
            READ_EOUT = 0x87,
            READ_VIN = 0x88,
            READ_IOUT = 0x8C,
            READ_PIN = 0x97,
            PMBUS_REVISION =0x98,
            MFR_ID = 0x99,
            MFR_MODEL = 0x9A,
            MFR_REVISION = 0x9B,
            MAX_IOUT = 0xD0,
            PEAK_VIN = 0xD1,
            PEAK_VAUX = 0xD2,
            PMON_CONTROL = 0xD3,
            PMON_CONFIG = 0xD4,
            ALERT1_CONFIG = 0xD5,
            ALTER2_CONFIG = 0xD6,
            DEVICE_CONFIG = 0xD8,
            MAX_PIN = 0xDA,
            READ_PIN_EXT = 0xDB,
            READ_EIN_EXT = 0xDC,
            READ_VAUX = 0xDD,
            VAUX_OV_WARN_LIMIT = 0xDE,
            VAUX_UV_WARN_LIMIT = 0xDF,
            MIN_IOUT = 0xE3,
            MIN_PIN =  0xE4,
            READ_EOUT_EXT = 0xE5,
            RSENSE_CAL = 0xEA,
            HYSTERESIS_LOW = 0xF2,
            HYSTERESIS_HIGH = 0xF3,
            STATUS_HYSTERESIS = 0xF4,
        }

        internal bool ADM1293_VerifyMfrID(int I2C_Address)
        {
            lock (CsaUsb)
            {
                // Any null reply returns false instead of throwing.
                byte[] Data = CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)I2C_Address >> 1, 4, true, (byte)ADM1293_Command.MFR_ID);
                if (Data == null)
                    return false;
                // The first reply byte is the SMBus block length, which Substring(1) drops. The ID
                // must be exactly "RALDAREN", and the model only needs to contain "ADM1293".
                string MfrID = System.Text.Encoding.ASCII.GetString(Data).Substring(1);
                Data = CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)I2C_Address >> 1, 12, true, (byte)ADM1293_Command.MFR_MODEL);
                if (Data == null)
                    return false;
                string MfrModel = System.Text.Encoding.ASCII.GetString(Data).Substring(1);

                if (MfrID != "RALDAREN" || !MfrModel.Contains("ADM1293"))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Reads a signed 16-bit value, low byte first; a null reply gives NaN. Only the FPGA_1V0
        /// address uses the first scale, so raw 3332 gives about 1.000 V. Every other address
        /// multiplies raw by 10 first, so raw 1000 gives about 1.801 V.
        /// </summary>
        internal double ADM1293_ReadVoltage(int I2C_Address)
        {
            lock (CsaUsb)
            {
                byte[] Values = CsaUsb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)I2C_Address >> 1, 2, true, (byte)ADM1293_Command.READ_VIN);
                if (Values == null)
                    return double.NaN;
                short RAW_Value = (short)(Values[1] << 8 | Values[0]);
                double Output;
                
                if (I2C_Address == (int)ADM1293_Address.FPGA_1V0)
                    Output = 0.00030012004801920766 * RAW_Value; // 12.8V scale; removed 10x multiplier because board doesn't have 10x voltage divider
                else
                    Output = 0.00018008283810552856 * (RAW_Value * 10); // 20.48V scale

                return Output;
            }
        }

        /// <summary>
        /// The three arrays are parallel and follow the order of ADM1293_Address. Any exception
        /// returns null rather than an empty dictionary.
        /// </summary>
        internal Dictionary<string, double> ADM1293_ReadCurrents()
        {
            Dictionary<string, double> res = new Dictionary<string, double>(9);
            ushort[] scale = { 25, 25, 25, 25, 50, 25, 25, 50, 50 };
            ushort[] rSense = { 1, 15, 15, 1, 15, 1, 1, 15, 15 };
            string[] names = { "FPGA_1V0",     
                                      "VCC3V3",
                                      "FPGA_1V8",
                                      "VCC1V5",
                                      "FPGA_1V0_MGT",
                                      "FMC_3V3",
                                      "FMC_1V8",
                                      "FPGA_2V0",
                                      "FPGA_1V2_MGT" };

            try
            {
                byte[] rdata;
                lock (CsaUsb)
                {
                    rdata = CsaUsb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_READ_CURRENTS, 0, 18, true);
                }
                ushort[] temp = new ushort[9];
                int j = 0;
                // Eighteen bytes give nine words, low byte first, which are reinterpreted as
                // signed below.
                for (int i = 0; i < 18; i += 2)
                {
                    temp[j++] = (ushort)(rdata[i + 1] << 8 | rdata[i]);
                }

                //Convert to amps
                float[] amps = new float[9];

                for (int i = 0; i < 9; i++)
                {
                    // Scale 25 uses 7994 per unit and other scales use 3997; the result is
                    // multiplied by 100 and then negated. For FPGA_1V0, with rSense 1, raw −80
                    // gives −80 / 7994 × 100 ≈ −1.001, stored as about 1.001.
                    if (scale[i] == 25)
                        amps[i] = (float)((((1 / (7994.0 * rSense[i])) * (short)temp[i])) * 100.0);
                    else
                        amps[i] = (float)((((1 / (3997.0 * rSense[i])) * (short)temp[i])) * 100.0);

                    amps[i] *= -1;
                    
                    res.Add(names[i], amps[i]);
                }
                return res;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #region NEW_FIRMWARE_INTERFACE
        /// <summary>
        /// The first nine members follow the same order as the names in ADM1293_ReadCurrents.
        /// ADS7V2_PowerMonitoring casts its channel index straight to this enum, so reordering
        /// members changes which reading each key gets.
        /// </summary>
        internal enum PsuName
        {
            FPGA_1V0 = 0,
            VCC3V3,
            FPGA_1V8,
            VCC1V5,
            FPGA_1V0_MGT,
            FMC_3V3,
            FMC_1V8,
            FPGA_2V0,
            FPGA_1V2_MGT,
            VIN_12V,
            FMC_12V
        }

        internal struct PowerResult
        {
            internal double Voltage;
            internal double Current;
        }

        /// <summary>
        /// Reads 22 bytes of currents and 22 of voltages, without taking the CsaUsb lock, and
        /// decodes one pair per channel. Voltages are unsigned and currents signed, both low byte
        /// first. Channels 0–8 negate the current and clamp it at 0. Channel 9 subtracts an offset
        /// and may go negative. Channel 10 is neither negated nor clamped.
        /// </summary>
        internal Dictionary<PsuName, PowerResult> ADS7V2_PowerMonitoring()
        {
            const uint NUM_PSU = 11u;
            var res = new Dictionary<PsuName, PowerResult>((int)NUM_PSU);
            var currentsRaw = CsaUsb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_READ_CURRENTS, 0, NUM_PSU * 2, true);
            var voltagesRaw = CsaUsb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_READ_VOLTAGES, 0, NUM_PSU * 2, true);

            for (uint channel = 0; channel < NUM_PSU; channel++)
            {
                short currentRaw = (short)(currentsRaw[channel * 2] | (currentsRaw[channel * 2 + 1] << 8));
                var voltageRaw = (UInt32)(voltagesRaw[channel * 2] | (voltagesRaw[channel * 2 + 1] << 8));
                double Voltage = 0, Current = 0;

                switch (channel)
                {
                    // Channels 0 and 4 both use the 12.8 V scale here, while ADM1293_ReadVoltage
                    // uses it only for FPGA_1V0. Channel 10 raw 1866 gives 1866 × 0.00643310546875
                    // ≈ 12.004 V.
                    case 0:
                    case 4:
                        Voltage = 0.00030012004801920766 * (voltageRaw * Math.Pow(10, 0)); break; 
                        // 12.8V scale; removed 10x multiplier because board doesn't have 10x voltage divider
                    case 1:
                    case 2:
                    case 3:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        Voltage = 0.00018008283810552856 * (voltageRaw * Math.Pow(10, 1)); break; // 20.48V scale
                    case 9:
                        Voltage = 0.000052086046148236886 * (voltageRaw * Math.Pow(10, 2)); break; // 204.8V scale
                    case 10:
                        Voltage = 0.00643310546875 * voltageRaw; break; // 40.9 V scale
                }

                switch (channel)
                {
                    // when rsens = 1 mOHM (200mV or 160 mV or 100mV) lsb =   1 / (3997 or 7994) / 1 / Rsens with the adc gain conf for 100 or 200 mV measurements
                    case 0:
                    case 3:
                    case 5:
                    case 6:
                        // Raw −100 gives −0.000125094 × (−10000) ≈ 1.251 A, and a positive raw
                        // value is clamped to 0.
                        Current = Math.Max(0, -0.00012509382036527395 * (currentRaw * Math.Pow(10, 2))); break;  // 1 mOHM
                    case 1:
                        Current = Math.Max(0, -0.000008339588024351597 * (currentRaw * Math.Pow(10, 2))); break;  // 1.5 mOHM
                    case 2:
                    case 4:
                    case 7:
                    case 8:
                        Current = Math.Max(0, -0.000016679176048703194 * (currentRaw * Math.Pow(10, 2))); break;  // 1.5 mOHM
                    case 9:
                        // Raw 2048 gives 20480 − 20475 = 5, times 0.00123916 ≈ 0.0062 A; raw
                        // values below 2047.5 give negative currents.
                        Current = 0.0012391573729863693 * (currentRaw * Math.Pow(10, 1) - 20475); break;  // 200mA max, can be negative
                    case 10:
                        Current = 0.02583984375 * currentRaw / 80; break; // 40 mOhm 400mA max, 40A/(2^10(adc bits)/2)
                }
                res.Add((PsuName)channel, new PowerResult { Voltage = Voltage, Current = Current });
            }

            return res;
        }

        #endregion
        #endregion


    }
}
