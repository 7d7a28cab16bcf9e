namespace DortaTor.Csa.ApplicationUpdates
{
    /// <summary>
    /// States an updater reports through StatusChanged, from checking through downloading to
    /// installing.
    /// </summary>
    public enum UpdateStatus
    {
        /// <summary>
        /// Default status.
        /// </summary>
        Unknown,

        /// <summary>
        /// Checking for an update.
        /// </summary>
        CheckingForUpdate,

        /// <summary>
        /// There are no updates available.
        /// </summary>
        UpToDate,

        /// <summary>
        /// An update is available and can be downloaded via the StartDownload method.
        /// </summary>
        UpdateAvailable,

        /// <summary>
        /// Download is currently in progress.
        /// </summary>
        Downloading,

        /// <summary>
        /// Download is complete.
        /// </summary>
        DownloadComplete,

        /// <summary>
        /// There was an error during the download process.
        /// </summary>
        DownloadError,

        /// <summary>
        /// Download is in the process of being cancelled.
        /// </summary>
        CancellingDownload,

        /// <summary>
        /// Installing an update.
        /// </summary>
        Installing,

        /// <summary>
        /// There was an error while installing an update.
        /// </summary>
        InstallError,

        // The names the update view model reads for the same states.
        Checking = CheckingForUpdate,
        UpdateDownloaded = DownloadComplete,
        ErrorDownloadingUpdate = DownloadError,
        ErrorInstallingUpdate = InstallError,

        // The names the application updater (DortaTor.Csa.Downloader) sets.
        Available = UpdateAvailable,
        Downloaded = DownloadComplete,
        DownloadFailed = DownloadError,
        DownloadCanceled = CancellingDownload,
    }
}
