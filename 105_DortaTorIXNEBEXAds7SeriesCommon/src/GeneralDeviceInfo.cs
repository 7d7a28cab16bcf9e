/*
 * Holds identifying details of the hardware, namely model, version, extension, FPGA part number
 * and FMC count, and renders them as text with one labelled line per value.
 */
using System.Linq;
using System.Text;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    /// <summary>
    /// This class contains details of which FMCs are installed.
    /// </summary>
    public class GeneralDeviceInfo
    {
        public string HardwareModel { get; set; }
        public string HardwareVersion { get; set; }
        public string ModelExtension { get; set; }
        public string FpgaPartNum { get; set; }
        public int NumFMCs { get; set; }

        /// <summary>
        /// Builds five lines in declaration order, each as label, colon and value followed by a
        /// newline, the last one included; a null string property leaves only its label on the
        /// line.
        /// </summary>
        public override string ToString()
        {
            StringBuilder infoStrings = new StringBuilder();
            infoStrings.Append("HardwareModel: " + HardwareModel);
            infoStrings.AppendLine();
            infoStrings.Append("HardwareVersion: " + HardwareVersion);
            infoStrings.AppendLine();
            infoStrings.Append("ModelExtension: " + ModelExtension);
            infoStrings.AppendLine();
            infoStrings.Append("FpgaPartNum: " + FpgaPartNum);
            infoStrings.AppendLine();
            infoStrings.Append("NumFMCs: " + NumFMCs.ToString());
            infoStrings.AppendLine();
            return infoStrings.ToString();
        }
    }
}
