using System;
using System.Linq;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public static class Ads7SeriesFpgaFinder
    {
        /// <summary>
        /// This function retreives the information necessary to
        /// deterministically derive the bit file name that was
        /// used to configure the components in the FPGA.
        /// </summary>
        /// <param name="regIo">Register IO interface between the GUI and the FPGA.</param>
        /// <returns>The Ads7SeriesFpgaInfo object is used by the FPGA configuration
        /// process to set the bit file name that was used to configure the
        /// components in the FPGA. If the register interface is missing,
        /// the object's Msg property stores a message describing the problem.
        /// </returns>
        public static Ads7SeriesFpgaInfo GetInfo(IAds7FpgaRegIo regIo)
        {
            Ads7SeriesFpgaInfo fpgaInfo = new Ads7SeriesFpgaInfo();

            if (regIo == null)
            {
                fpgaInfo.Msg = "regIo is null";
                return fpgaInfo;
            }

            // Board ID, both FMC module IDs and the build date come from fixed register addresses
            // and are read every call, whatever the board.
            fpgaInfo.BoardId = BoardIdToString(regIo.ReadRegister(0xff));
            fpgaInfo.FmcConfig1 = ModuleIdToString(regIo.ReadRegister(0x300));
            fpgaInfo.FmcConfig2 = ModuleIdToString(regIo.ReadRegister(0x400));
            fpgaInfo.BuildDate = BuildDate(regIo);
            fpgaInfo.IsValid = true;

            // Validity rules depend on the board. ADS7-V2 ignores FmcConfig2, and ADS8-V1 requires
            // FmcConfig2 to be exactly "FX3Regs".
            if (fpgaInfo.BoardId == "ADS7-V1")
            {
                // Makes sure that all values were read correctly.
                if (fpgaInfo.FmcConfig1 == "unknown" || 
                    fpgaInfo.FmcConfig2 == "unknown" || 
                    fpgaInfo.BuildDate == "unknown")
                {
                    fpgaInfo.IsValid = false;
                }
            }
            else if (fpgaInfo.BoardId == "ADS7-V2")
            {
                // Makes sure that all values were read correctly.
                if (fpgaInfo.FmcConfig1 == "unknown" ||
                    fpgaInfo.BuildDate == "unknown")
                {
                    fpgaInfo.IsValid = false;
                }
            }
            else if (fpgaInfo.BoardId == "ADS8-V1")
            {
                // Makes sure that all values were read correctly.
                if (fpgaInfo.FmcConfig1 == "unknown" || 
                    fpgaInfo.FmcConfig2 != "FX3Regs" ||
                    fpgaInfo.BuildDate == "unknown")
                {
                    fpgaInfo.IsValid = false;
                }
            }
            else
            {
                // Any unrecognised board ID is invalid even if every other value was read.
                fpgaInfo.IsValid = false;
            }
            return fpgaInfo;

        }

        /// <summary>
        /// This function converts the register value to a humand
        /// understandable string.
        /// </summary>
        /// <param name="boardId">Value in the register that is used to represent the board</param>
        /// <returns>String board identifier</returns>
        private static string BoardIdToString(byte boardId)
        {
            if (boardId == 0x01)
            {
                return "ADS7-V1";
            }
            else if (boardId == 0x02)
            {
                return "ADS7-V2";
            }
            else if (boardId == 0x4)
            {
                return "ADS8-V1";
            }

            // Codes other than 0x01, 0x02 and 0x04 map to "unknown", which GetInfo treats as
            // invalid.
            return "unknown";
        }

        /// <summary>
        /// This function converts the register value to a human
        /// understandable string.
        /// </summary>
        /// <param name="moduleId">Value in register that stores which module is installed</param>
        /// <returns>String identifier for the module.</returns>
        private static string ModuleIdToString(byte moduleId)
        {
            if (moduleId == 0x01)
            {
                return "JESD204B";
            }
            else if (moduleId == 0x02)
            {
                return "LVDS";
            }
            else if (moduleId == 0x04)
            {
                return "FX3Regs";
            }

            // Codes other than 0x01, 0x02 and 0x04 map to "unknown".
            return "unknown";
        }

        /// <summary>
        /// This function returns the build date of the bit file am is
        /// currently configured in the FPGA.
        /// </summary>
        /// <param name="regIo">FPGA register interface.</param>
        /// <returns>String containing the build date read from the three date registers.</returns>
        private static string BuildDate(IAds7FpgaRegIo regIo)
        {
            byte year = regIo.ReadRegister(0xFC);
            byte month = regIo.ReadRegister(0xFD);
            byte day = regIo.ReadRegister(0xFE);

            // Rejects register values outside the expected BCD ranges.
            if (year > 0x12 || month > 0x31 || day > 0x50 || day < 0X15)
                return "unknown";

            // Each byte is printed as two hex digits, so a BCD value shows as its decimal date,
            // for example 0x04, 0x29, 0x16 giving "04/29/16". The first byte comes from the
            // register read into year.
            return year.ToString("X02") + "/" + month.ToString("X02") + "/" + day.ToString("X02");
        }
    }
}
