using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers;
using DortaTor.IXNEBEX.Hardware.ADS72.Utils;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using System.Linq;

namespace DortaTor.IXNEBEX.Hardware.ADS72
{
    /// <summary>
    /// Base for one board: owns register access through RegIo, firmware checks and the cached FPGA
    /// info, but not the driver or controller.
    /// </summary>
    public abstract class Ads7SeriesDevice : IControllerDevice, IDisposable, IFirmwareUpdater
    {
        protected IHardwareFirmware firmware;
        private static readonly System.Version NoVersion = new System.Version(0, 0, 0, 0);
        private readonly IEvalBoardExcludeCollection evalBoardExcludeListCollection;
        private IndividualUnitControl individualUnitPlugin;
        private Ads7SeriesFpgaInfo fpgaInfo;
        private bool disposed = false;

        /// <summary>
        /// Version instance that contains the min. firmware version for the device
        /// </summary>
        /// <remarks>
        /// This will be used to get a specific version of firmware distributed with the plugin
        /// instead of the older method that uses build datetime.
        /// This value more accurately represents the state of the firmware unlike date time.
        /// </remarks>
        public virtual Version MinFirmwareVersion { get; } = NoVersion;

        /// <summary>
        /// Min. Date time of the embedded firmware
        /// </summary>
        /// <remarks>
        /// This is checked against the firmware's buildtime date time property to determine if the 
        /// device's firmware needs to be updated.
        /// </remarks>
        public abstract DateTime MinFirmwareDate { get; }

        /// <summary>
        /// The file name of the firmware
        /// </summary>
        public abstract string FirmwareFileName { get; }

        /// <summary>
        /// this method will return true if the device's firmware is older than
        /// the one expected by the plugin, and false if it cannot be determined
        /// </summary>
        /// <returns></returns>
        public virtual bool UpdateRequired
        {
            get
            {
                try
                {
                    
                    // A subclass that leaves MinFirmwareVersion unset falls back to comparing
                    // build dates instead of versions.
                    if (MinFirmwareVersion == NoVersion)
                        return Firmware.BuildDateTime < MinFirmwareDate;
                    else
                        return Firmware.Version < MinFirmwareVersion;
                }
                catch
                {
                    // Any failure reading firmware data, including a null firmware object, is
                    // reported as "no update needed".
                    return false;
                }
            }
        }

        /// <summary>
        /// Constructor for the Ads7SeriesDevice
        /// </summary>
        /// <param name="ads7SeriesDriver"></param>
        /// <param name="ads7SeriesIoFactory"></param>
        /// <param name="firmware"></param>
        /// <param name="evalBoardExcludeListCollection"></param>
        protected Ads7SeriesDevice(Ads7SeriesDriver ads7SeriesDriver, IAds7SeriesIoFactory ads7SeriesIoFactory, IHardwareFirmware firmware, IEvalBoardExcludeCollection evalBoardExcludeListCollection)
        {
            // The id is the construction time as text, so two devices created within the same
            // clock tick share it.
            idString = DateTime.Now.ToString();
            Ads7SeriesDriver = ads7SeriesDriver;
            Ads7SeriesIoFactory = ads7SeriesIoFactory;
            this.evalBoardExcludeListCollection = evalBoardExcludeListCollection;
            this.firmware = firmware;
            // RegIo must exist before the FPGA check below, because ConfigureDevice reads FPGA
            // info through it.
            RegIo = Ads7SeriesIoFactory.CreateRegIo(0u);
            // Configuration only runs when an image is already loaded and the "P1" board part is
            // not excluded; a missing "P1" key throws here.
            if (IsFpgaImageLoaded && !this.evalBoardExcludeListCollection.Contains(Ads7SeriesDriver.EvalBoardInfos["P1"].PartNumber))
            {
                // EnableFMCSupply runs even if ConfigureDevice finds no valid FPGA info; its
                // result is ignored.
                ConfigureDevice();
                EnableFMCSupply();
            }            
        }
                
        /// <summary>
        /// This method creates on object of type IndividualUnitControl to act as UI
        /// interface
        /// </summary>
        /// <returns></returns>
        public IndividualUnitControl UnitControl()
        {
            // The panel is created once on first call and reused afterwards.
            if (individualUnitPlugin == null)
            {
                individualUnitPlugin = new IndividualUnitPlugin(this, evalBoardExcludeListCollection);
            }

            return individualUnitPlugin;
        }

        /// <summary>
        /// Property accessor for FriendlyName property
        /// </summary>
        public abstract string FriendlyName { get; }

        /// <summary>
        /// Property accessor for DevicePath
        /// </summary>
        public string DevicePath { get; set; }

        /// <summary>
        /// The identifier assigned to the device
        /// </summary>
        private string idString = string.Empty;

        /// <summary>
        /// Accessor for the Driver property
        /// </summary>
        public Ads7SeriesDriver Ads7SeriesDriver { get; private set; }

        /// <summary>
        /// Property representing the ads7SeriesIoFactory
        /// </summary>
        /// <remarks>
        /// This property is mainly used when fpga image is loaded
        /// based on the FMCBoard, the device type is determined and then this property
        /// is accordingly defined which in turn gets hold of the specific RegIo for the fmcboard</remarks>
        public IAds7SeriesIoFactory Ads7SeriesIoFactory
        {
            get; private set;
        }

        /// <summary>
        /// property to check if if the fpga image is loaded within the driver
        /// </summary>
        public bool IsFpgaImageLoaded
        {
            get
            {
                return Ads7SeriesDriver.IsFpgaImageLoaded;
            }
        }

        /// <summary>
        /// Returns the build date of the firmware
        /// </summary>
        public DateTime ConfigurationBuildDate
        {
            get
            {
                // The FPGA info is re-read only while it is missing or invalid; a valid result is
                // kept until ConfigureDevice replaces it.
                if (fpgaInfo == null || !fpgaInfo.IsValid)
                    fpgaInfo = Ads7SeriesFpgaFinder.GetInfo(RegIo);

                // Stays MinValue if the info is invalid or the build date text does not parse.
                DateTime buildDate = DateTime.MinValue;
                if (fpgaInfo.IsValid)
                    DateTime.TryParse(fpgaInfo.BuildDate, out buildDate);

                return buildDate;
            }
        }

        /// <summary>
        /// This method returns the string value of the fpga config
        /// </summary>
        public string CurrentConfiguration
        {
            get
            {
                if (fpgaInfo == null || !fpgaInfo.IsValid)
                    fpgaInfo = Ads7SeriesFpgaFinder.GetInfo(RegIo);

                // "?" marks that no valid configuration could be read.
                return fpgaInfo.IsValid ? fpgaInfo.FmcConfig1 : "?";
            }
        }

        /// <summary>
        /// Property accessor for DeviceIndex
        /// </summary>
        public int DeviceIndex
        {
            // Every device reports index 1 and assignments are discarded.
            get { return 1; }
            set { }
        }

        /// <summary>
        /// This method downloads the fpga file
        /// </summary>
        /// <param name="fpgaFilePath"></param>
        /// <returns></returns>
        public bool LoadFpgaImage(string fpgaFilePath)
        {
            // Each step runs only if the previous one succeeded, so a failed download never
            // configures the device or powers the supply.
            bool success = Ads7SeriesDriver.DownloadConfiguration(fpgaFilePath);

            if (success)
                success = ConfigureDevice();

            if (success)
                success = EnableFMCSupply();

            return success;
        }

        /// <summary>
        /// Returns a list of evalboard info
        /// </summary>
        public Dictionary<string, EvalBoardInfo> EvalBoardInfos
        {
            get
            {
                return Ads7SeriesDriver.EvalBoardInfos;
            }
        }

        /// <summary>
        /// returns the hardware firmware object of the device
        /// </summary>
        /// <exception cref="System.Exception">The exception is thrown if no hardware firmware is
        /// found for the device</exception>
        public IHardwareFirmware Firmware
        {
            get
            {
                if (firmware != null)
                    return firmware;

                throw new Exception("No firmware object for device: " + FriendlyName);
            }
        }

        /// <summary>
        /// Writes a sample value to a register at particular address
        /// </summary>
        /// <param name="address"></param>
        /// <param name="value"></param>
        public void WriteRegister(uint address, uint value)
        {
            // Only the low 8 bits of the value are written; for example 0x1234 writes 0x34.
            RegIo.WriteRegister(address, (byte)value);
        }

        /// <summary>
        /// Method to read a sample value to a register at particular address
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public uint ReadRegister(uint address)
        {
            return RegIo.ReadRegister(address);
        }

        /// <summary>
        /// This method releases the associated objects on the device
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The disposing of driver and controller instances is the responsibility of the device
        /// factory, and not the unit instances
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only sets the flag; the driver is released through the manager and factory, not
            // here.
            if (disposed)
                return;

            disposed = true;
        }

        /// <summary>
        /// Enables the supply on the end device
        /// </summary>
        /// <returns></returns>
        public bool EnableFMCSupply()
        {
            return Ads7SeriesDriver.EnableFMCSupply();
        }

        /// <summary>
        /// Property representing the target regIo for a particular fmcboard
        /// </summary>
        public IAds7FpgaRegIo RegIo { get; private set; }

        /// <summary>
        /// Property accessor for ResetPending
        /// </summary>
        public bool ResetPending { get; protected set; }

        /// <summary>
        /// Updates the firmware on the device
        /// </summary>
        /// <param name="firmwareFileName"></param>
        /// <returns></returns>
        public abstract int UpdateFirmware(string firmwareFileName, bool checkResetFirst, bool resetWhenDone);

        /// <summary>
        /// Property to represent the converter interface
        /// </summary>
        public IConverterInterface ConverterInterface { get; protected set; }

        /// <summary>
        /// This method will configure the device based on its buildversion.
        /// </summary>
        /// <param name="imageType"></param>
        public abstract void ConfigureForImage(string imageType);

        #region Private Methods

        // Get ADS7 Series device type and dependent objects from EVAL board memory
        private bool ConfigureDevice()
        {
            // Replaces any cached FPGA info, so ConfigurationBuildDate and CurrentConfiguration
            // reflect the image just loaded.
            fpgaInfo = Ads7SeriesFpgaFinder.GetInfo(RegIo);

            if (fpgaInfo.IsValid)
                ConfigureForImage(fpgaInfo.FmcConfig1);
            else
                Trace.WriteLine("The device configuration could not be retrieved.");

            return fpgaInfo.IsValid;
        }

        #endregion
    }
}
