/*
 * LVDS transmit contract that writes byte blocks at an address, optionally with progress
 * reporting, and sets DDR choice, play window, transmit enable and vector-start trigger output.
 */
using System;
using System.ComponentModel;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Lvds
{
    public interface ILvdsTxController
    {
        void DownloadData(uint address, byte[] data);
        void DownloadData(uint address, byte[] data, BackgroundWorker bgWorker, int startPct, double overallProcessPct);
        int DdrSelect { get; set; }
        UInt64 PlayStartAddress { get; set; }
        UInt64 PlayLength { get; set; }
        bool EnableTx { get; set; }
        bool StartOfVectorTriggerOutputEnable { get; set; }
    }
}
