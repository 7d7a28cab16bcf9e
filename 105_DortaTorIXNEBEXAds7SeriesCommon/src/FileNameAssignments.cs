using System.Collections.Generic;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    /// <summary>
    /// This class is used to determine the bit file name, given the configuration
    /// and the part type and build.
    /// </summary>
    class FileNameAssignments
    {
        static Dictionary<string, string> fileNameAssigments = new Dictionary<string, string>
        {
            {"JESD204B04/29/16ADS7-V1", "JESD204B.B.ADS7V1"},
            {"JESD204B08/25/16ADS7-V1", "JESD204B.B.ADS7V1"},
            {"JESD204B04/29/16ADS7-V2", "JESD204B.B.ADS7V2"},
            {"JESD204B08/25/16ADS7-V2", "JESD204B.B.ADS7V2"},
            {"JESD204B09/30/16ADS8-V1", "JESD204B.B.ADS8V1"},
        };

        /// <summary>
        /// The lookup key is FmcConfig1, then BuildDate, then BoardId joined with no separator, for
        /// example "JESD204B" + "04/29/16" + "ADS7-V1" giving "JESD204B04/29/16ADS7-V1".
        /// </summary>
        public static string GetFileName(Ads7SeriesFpgaInfo fpgaInfo)
        {
            string key = fpgaInfo.FmcConfig1 + fpgaInfo.BuildDate + fpgaInfo.BoardId;
            string fileName = string.Empty;

            // When no entry matches, the raw key itself is returned, so an unknown combination
            // still yields a non-empty name.
            if (!fileNameAssigments.TryGetValue(key, out fileName))
                fileName = key;

            return fileName;
        }
    }
}
