using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Ads7SeriesCommon.FpgaConfiguration;
using DortaTor.IXNEBEX.HardwareControl;
using System;
using System.Collections.Generic;
using System.Linq;


namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers
{
    /// <summary>
    /// AD-S7 and EVAL-S7 board driver.
    /// </summary>
    public abstract class Ads7SeriesDriver
    {
        /// <summary>
        /// Hardware model that the driver is for; defined in AdsHardwareModel enum.
        /// </summary>
        public abstract AdsHardwareModel HardwareModel { get; }
        /// <summary>
        /// Get info about the boards.
        /// </summary>
        public abstract Dictionary<string, EvalBoardInfo> EvalBoardInfos { get; }

        /// <summary>
        /// Returns true if an FPGA has been configured.
        /// </summary>
        public virtual bool IsFpgaImageLoaded { get { return false; } }
        /// <summary>
        /// Returns the hardware version defined by the hardware revision configuration pins
        /// </summary>
        public virtual string HardwareVersion { get { return "A"; } }

        /// <summary>
        /// Turn on the power supply to the board.
        /// </summary>
        /// <returns>True if successful</returns>
        public abstract bool EnableFMCSupply();
        /// <summary>
        /// Turn off the power supply to the board.
        /// </summary>
        public abstract void DisableFMCSupply();

        /// <summary>
        /// Initialize the board.
        /// </summary>
        public virtual void Init() { }

        /// <summary>
        /// Download an FPGA configuration to the board.
        /// </summary>
        /// <param name="fpgaFilePath">Path to FPGA file</param>
        /// <returns>True if action was successful.</returns>
        public virtual bool DownloadConfiguration(string fpgaFilePath) { return false; }

        /// <summary>
        /// Performs a restart on the FPGA to recalibrate the BGs.
        /// </summary>
        public abstract void RestartDevice();

        /// <summary>
        /// Flashes the device LED and returns value written.
        /// </summary>
        /// <returns></returns>
        public virtual int FlashLed() { return -2; }
    }

    /// <summary>
    /// Ads7SeriesDriverManager is a factory that creates Ads7 Drivers.
    /// The reason for having a factory is for certain USB devices that only allow a
    /// single connection from a single process. The factory ensures there is only one driver per USB device.
    /// </summary>
    public static class Ads7SeriesDriverManager
    {
        /// <summary>
        /// One driver per device path, in a static map without locking, so all access is expected
        /// on a single thread.
        /// </summary>
        static Dictionary<string, Ads7SeriesDriver> driverList = new Dictionary<string, Ads7SeriesDriver>();

        /// <summary>
        /// Create a new driver or get an existing one.
        /// </summary>
        /// <param name="devicePath">Device path to driver.</param>
        /// <returns>Driver</returns>
        public static Ads7SeriesDriver CreateOrGet(string devicePath)
        {
            Ads7SeriesDriver driver = null;

            if (driverList.TryGetValue(devicePath, out driver) == false)
            {
                // Only a path that is not yet present creates a driver, so repeated calls return
                // the same instance.
                driver = Ads7SeriesDeviceFactory.CreateDriver(devicePath);
                driverList.Add(devicePath, driver);
            }

            return driver;
        }

        /// <summary>
        /// Remove a driver.
        /// </summary>
        /// <param name="driver">Driver to remove.</param>
        public static void Remove(Ads7SeriesDriver driver)
        {
            // Drivers are compared by reference; a driver the manager does not hold is ignored.
            if (Drivers.Contains(driver) == true)
            {
                var driverListing = driverList.First(kvp => kvp.Value == driver);

                (driverListing.Value as IDisposable)?.Dispose();
                driverList.Remove(driverListing.Key);
            }
        }

        /// <summary>
        /// Check if the device path of a driver is in the manager the the driver.
        /// </summary>
        /// <param name="devicePath">Device path of driver.</param>
        /// <returns>True if driver is there.</returns>
        public static bool Contains(string devicePath)
        {
            return driverList.ContainsKey(devicePath);
        }

        /// <summary>
        /// Get a list of all driver pointers.
        /// </summary>
        public static List<Ads7SeriesDriver> Drivers
        {
            get
            {
                var driver = driverList.Values;

                // Returns a copy, so callers can hold it while Remove changes the map.
                return driver.ToList();
            }
        }
    }

    public class Ads7FpgaConfigPathCreator : IConfigPathCreator
    {
        private AdsHardwareModel hardwareModel;
        private string hardwareVersion;
        private string strAppDir;

        public Ads7FpgaConfigPathCreator(AdsHardwareModel hardwareModel, string hardwareVersion = "Z", string strAppDir = null)
        {
            this.hardwareModel = hardwareModel;
            this.hardwareVersion = hardwareVersion;
            this.strAppDir = strAppDir ?? System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Searches from the configured revision letter down to 'A' and returns the first file that
        /// exists, or an empty string if none does. Example: version "C" tries CC, BC, then AC as
        /// the extension.
        /// </summary>
        public string CreatePath(string config)
        {
            string fpgaPath = string.Empty;
            
            // Looking for the correct fpga bin file for the current hardware revision A<backwards compatible>-Z
            for (var i = System.Text.Encoding.ASCII.GetBytes(hardwareVersion)[0]; i >= 0x41; i--)
            {
                string charIWantToInsert = System.Text.Encoding.ASCII.GetString(new byte[] { i });
                string hardwareVersionX = hardwareVersion.ToString();
                // The letter being tried is put in front of the whole version string, so the
                // extension always ends with the board's own version.
                string newHardwareVersionString =  charIWantToInsert + hardwareVersionX;

                switch (config)
                {
                    case "LVDS (DCO)":
                    case "LVDS (DCO) Std":
                    case "LVDS":
                        fpgaPath = strAppDir + "\\FPGA Configurations\\LVDS." + newHardwareVersionString;
                        break;
                    case "LVCMOS-3.3V (DCO)":
                    case "LVCMOS-3.3V":
                        fpgaPath = strAppDir + "\\FPGA Configurations\\CMOS." + newHardwareVersionString;
                        break;
                    case "LVCMOS-2.5V (DCO)":
                    case "LVCMOS-2.5V":
                        fpgaPath = strAppDir + "\\FPGA Configurations\\CMOS." + newHardwareVersionString;
                        break;
                    case "LVCMOS-1.8V (DCO)":
                    case "LVCMOS-1.8V":
                        fpgaPath = strAppDir + "\\FPGA Configurations\\CMOS." + newHardwareVersionString;
                        break;

                    default:
                        // supports full path files for other part numbers.
                        if(!System.IO.Path.HasExtension(config))
                        {
                            fpgaPath = strAppDir + "\\FPGA Configurations\\" + config + "." + newHardwareVersionString; 
                        }
                        else
                        {
                            fpgaPath = config;                                
                        }
                        break;
                }

                if (System.IO.File.Exists(fpgaPath))
                    break;
               
                // It is cleared so that a path that was not found is never returned.
                fpgaPath = string.Empty;
            }

            return fpgaPath;
        }
    }
}
