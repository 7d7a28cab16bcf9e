/*
 * Event data for a finished download, carrying a return code, message, configuration build date
 * and timestamp.
 */
using System;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.FpgaConfiguration
{
    public class DownloadCompletedEventArgs : EventArgs
    {
        public int ReturnCode { get; set; }
        public string Msg { get; set; }
        public DateTime ConfigurationBuildDate { get; set; }
        public DateTime Time { get; set; }
    }
}
