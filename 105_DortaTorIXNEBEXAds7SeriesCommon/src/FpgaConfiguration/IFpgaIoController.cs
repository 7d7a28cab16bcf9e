/*
 * Downloads byte data to the FPGA either synchronously or asynchronously, optionally from a start
 * index, and reports status, completion and errors through events and IsBusy.
 */
using System;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.FpgaConfiguration
{
    public interface IFpgaIoController
    {
        event EventHandler<DownloadStatusEventArgs> DownloadStatus;
        event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;
        event EventHandler<DownloadErrorEventArgs> DownloadError;
        int Download(byte[] data);
        int Download(byte[] data, int startingIndex);
        int DownloadAsync(byte[] data);
        int DownloadAsync(byte[] data, int startingIndex);
        bool IsBusy { get; }
    }
}
