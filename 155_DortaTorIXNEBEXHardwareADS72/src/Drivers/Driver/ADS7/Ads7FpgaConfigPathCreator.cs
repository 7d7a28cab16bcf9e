/*
 * Turns an FPGA configuration name into the path of an existing file under the application
 * directory. The extension is a revision letter followed by the device's model extension. Letters
 * are tried from Z down to A, and the first file that exists wins. If none exists, the result is
 * an empty string. The second constructor takes the directory directly instead of reading it from
 * the registry.
 */
using System.IO;
using System.Text;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Ads7SeriesCommon.FpgaConfiguration;
using Microsoft.Win32;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7
{
    public class Ads7FpgaConfigPathCreator : IConfigPathCreator
    {
        #region Data Members

        private readonly GeneralDeviceInfo deviceInfo;
        private readonly string strAppDir;

        #endregion Data Members

        #region Construction

        public Ads7FpgaConfigPathCreator(GeneralDeviceInfo deviceInfo)
        {
            this.deviceInfo = deviceInfo;
            // Registry.GetValue gives the "" default when the Path value is missing, but null when
            // the key itself does not exist. With null, concatenation yields paths that start at
            // "\FPGA Configurations".
            strAppDir = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\DortaTor\IXNEBEX\", "Path", "");
        }

        public Ads7FpgaConfigPathCreator(GeneralDeviceInfo deviceInfo, string strAppDir)
        {
            this.deviceInfo = deviceInfo;
            this.strAppDir = strAppDir;
        }

        #endregion Construction

        #region IConfigPathCreator Members

        public string CreatePath(string config)
        {
            string strPath = "";

            // Gets the ASCII code of 'Z' (90). The loop counts down to 65 ('A') and stops when x
            // drops to 64, so exactly 26 letters are tried.
            byte[] alph = Encoding.ASCII.GetBytes("Z");

            // Search from the newest revision letter down to the oldest
            for (byte x = alph[0]; x >= 65; x--)
            {
                string ext = Encoding.ASCII.GetString(new[] { x });

                string model = deviceInfo.ModelExtension;
                // Example: letter 'C' with model extension "xyz" gives "Cxyz", so the name "LVDS"
                // produces "<dir>\FPGA Configurations\LVDS.Cxyz".
                string mext = ext + model;

                switch (config)
                {
                    case "LVDS (DCO)":
                    case "LVDS (DCO) Std":
                    case "LVDS":
                        strPath = strAppDir + "\\FPGA Configurations\\LVDS." + mext;
                        break;
                    case "LVDS (PLL)":
                    case "LVDS_PLL":
                        strPath = strAppDir + "\\FPGA Configurations\\LVDS_PLL." + mext;
                        break;
                    case "LVCMOS-3.3V (DCO)":
                    case "LVCMOS-3.3V":
                        // All three LVCMOS voltage families map to the same CMOS base name, so
                        // only the extension letter and model tell the files apart.
                        strPath = strAppDir + "\\FPGA Configurations\\CMOS." + mext;
                        break;
                    case "LVCMOS-2.5V (DCO)":
                    case "LVCMOS-2.5V":
                        strPath = strAppDir + "\\FPGA Configurations\\CMOS." + mext;
                        break;
                    case "LVCMOS-1.8V (DCO)":
                    case "LVCMOS-1.8V":
                        strPath = strAppDir + "\\FPGA Configurations\\CMOS." + mext;
                        break;
                    default:
                        // A name with no extension is used as a base name inside the
                        // configurations folder. A name that has an extension is taken as a full
                        // path as-is, so the same path is checked on every one of the 26 passes.
                        if (Path.GetExtension(config) == "")
                        {
                            strPath = strAppDir + "\\FPGA Configurations\\" + config + "." + mext;
                        }
                        else
                        {
                            strPath = config;
                        }
                        break;

                }

                

                if (File.Exists(strPath))
                    break;

                // Clears the path so that an empty string is returned if no letter produces an
                // existing file.
                strPath = "";
            }

            return strPath;
        }

        #endregion
    }
}
