using System;
namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    /// <summary>
    /// Contains settings to be changed if a different firmware is being used.
    /// </summary>
    public class ADS7_V1MinimumFirmware
    {
        /// <summary>
        /// Minimum supported firmware date is October 29, 2014
        /// </summary>
        public static DateTime MinimumFirmwareVersion = new DateTime(2014, 10, 29);

        /// <summary>
        /// Maximum supported firmware date is October 29, 2014
        /// </summary>
        public static DateTime MaximumFirmwareVersion = MinimumFirmwareVersion.AddHours(23);
    }
}
