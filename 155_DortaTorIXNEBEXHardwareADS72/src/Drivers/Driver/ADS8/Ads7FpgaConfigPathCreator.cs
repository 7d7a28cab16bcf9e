/*
 * Turns an FPGA configuration name into the path of a configuration file that exists on disk.
 * CreatePath takes the first character of the device's hardware version and counts down to 'A'.
 * For each letter it builds a candidate from the config name, that letter and the model extension,
 * and returns the first candidate that exists, or an empty string if none does. The application
 * directory comes either from the registry or from the caller, depending on which constructor is
 * used.
 */
using System.Text;
using DortaTor.IXNEBEX.Ads7SeriesCommon.FpgaConfiguration;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using Microsoft.Win32;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8
{
    public class Ads7FpgaConfigPathCreator : IConfigPathCreator
    {
        GeneralDeviceInfo deviceInfo;
        string strAppDir;

        public Ads7FpgaConfigPathCreator(GeneralDeviceInfo deviceInfo)
        {
            this.deviceInfo = deviceInfo;
            // If the key itself is missing, GetValue returns null rather than the "" default, and
            // the string concatenations in CreatePath then treat the directory as empty.
            strAppDir = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\DortaTor\IXNEBEX\", "Path", "");
        }

        /// <summary>
        /// Uses the given directory as is, so no registry read happens.
        /// </summary>
        public Ads7FpgaConfigPathCreator(GeneralDeviceInfo deviceInfo, string strAppDir)
        {
            this.deviceInfo = deviceInfo;
            this.strAppDir = strAppDir;
        }

        public string CreatePath(string config)
        {
            //determine the path of the FPGA configuration file based on the FPGA config name
            string fullpath = "";

            // Example: with hardware version "B", extension ".ADS8V1" and config "LVDS", this
            // tries <dir>\FPGA Configurations\LVDS.B.ADS8V1 and then LVDS.A.ADS8V1. If the first
            // character is already below 'A', the body never runs and "" is returned. An empty
            // HardwareVersion makes the [0] index throw.
            for (byte strPartNum = Encoding.ASCII.GetBytes(deviceInfo.HardwareVersion)[0]; strPartNum >= 'A'; strPartNum--)
            {
                string hwVersion = Encoding.ASCII.GetString(new byte[] { strPartNum });
                string extension = deviceInfo.ModelExtension;
                string fpgaVersion = hwVersion + extension;

                switch (config)
                {
                    //these values are the option items in ADS7 Duo's Config dropdown. 
                    case "LVDS (DCO)":
                    case "LVDS (DCO) Std":
                    case "LVDS":
                        // All three LVDS spellings resolve to the same LVDS file.
                        fullpath = strAppDir + "\\FPGA Configurations\\LVDS." + fpgaVersion;
                        break;
                    case "LVDS (PLL)":
                    case "LVDS_PLL":
                        fullpath = strAppDir + "\\FPGA Configurations\\LVDS_PLL." + fpgaVersion;
                        break;
                    case "LVCMOS-3.3V (DCO)":
                    case "LVCMOS-3.3V":
                        // The 3.3V, 2.5V and 1.8V LVCMOS entries all load the same CMOS file; only
                        // the menu text differs.
                        fullpath = strAppDir + "\\FPGA Configurations\\CMOS." + fpgaVersion;
                        break;
                    case "LVCMOS-2.5V (DCO)":
                    case "LVCMOS-2.5V":
                        fullpath = strAppDir + "\\FPGA Configurations\\CMOS." + fpgaVersion;
                        break;
                    case "LVCMOS-1.8V (DCO)":
                    case "LVCMOS-1.8V":
                        fullpath = strAppDir + "\\FPGA Configurations\\CMOS." + fpgaVersion;
                        break;
                    default:
                        // A name without an extension is treated as a base name inside the
                        // configuration folder. A name with an extension is used as a full path,
                        // which is the same on every pass, so the loop simply re-checks that one
                        // file.
                        if (System.IO.Path.GetExtension(config) == "")
                        {
                            fullpath = strAppDir + "\\FPGA Configurations\\" + config + "." + fpgaVersion;
                        }
                        else
                        {
                            // if the config has an extention, then see if the user specified the path and file name
                            fullpath = config;
                        }
                        break;
                }

                if (System.IO.File.Exists(fullpath) == true) break;
                // Cleared so that when the last candidate is also missing, the caller gets ""
                // rather than a path that does not exist.
                fullpath = "";
            }
            return fullpath;
        }
    }
}
