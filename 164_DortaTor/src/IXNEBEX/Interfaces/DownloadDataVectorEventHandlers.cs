using System;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// A delegate that defines the event when an asynchronous vector download has completed
    /// </summary>
    public delegate void DownloadDataVectorCompletedEventHandler();

    /// <summary>
    /// A delegate that defines the event when an asynchronous vector download has failed
    /// </summary>
    /// <param name="ex">The exception that caused the failure</param>
    public delegate void DownloadDataVectorErrorEventHandler(Exception ex);

    /// <summary>
    /// A delegate that defines the event when an asynchronous vector download reports its progress
    /// </summary>
    /// <param name="percentComplete">The percent of the download that is complete</param>
    public delegate void DownloadDataVectorStatusUpdateEventHandler(int percentComplete);
}
