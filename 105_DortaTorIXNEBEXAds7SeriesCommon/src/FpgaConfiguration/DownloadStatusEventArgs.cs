/*
 * Carries progress percentage, message text and timestamp for a download-status event.
 */
using System;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.FpgaConfiguration
{
    public class DownloadStatusEventArgs : EventArgs
    {
        public int PercentComplete { get; set; }
        public string Msg { get; set; }
        public DateTime Time { get; set; }
    }
}
