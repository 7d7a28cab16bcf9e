/*
 * Event data reporting a download error, carrying a return code, message and timestamp.
 */
using System;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.FpgaConfiguration
{
    public class DownloadErrorEventArgs : EventArgs
    {
        public int ReturnCode { get; set; }
        public string Msg { get; set; }
        public DateTime Time { get; set; }
    }
}
