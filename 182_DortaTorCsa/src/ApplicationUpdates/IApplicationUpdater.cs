using System;

namespace DortaTor.Csa.ApplicationUpdates
{
    /// <summary>
    /// Class interface for managing application updates for the instrument library.
    /// </summary>
    public interface IApplicationUpdater : IDisposable
    {
        /// <summary>
        /// Event that is raised when the status of the update process changes.
        /// </summary>
        event EventHandler<EventArgs<UpdateStatus>> StatusChanged;

        /// <summary>
        /// Gets the name of the product
        /// </summary>
        string ProductName { get; }

        /// <summary>
        /// Gets the current update status.
        /// </summary>
        UpdateStatus Status { get; }

        /// <summary>
        /// Gets the source where the update service will look for updates.
        /// </summary>
        string Source { get; }

        /// <summary>
        /// Gets the interval that the application will check for updates in minutes (0 to disable).
        /// </summary>
        int CheckInterval { get; }

        /// <summary>
        /// Gets the latest version available.
        /// </summary>
        string LatestVersion { get; }

        /// <summary>
        /// Gets the error message during the update process.
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// Gets the downloaded update path (where the installer/package is located).
        /// </summary>
        string DownloadPath { get; }

        /// <summary>
        /// Checks for an availble update.
        /// </summary>
        void CheckForUpdate();

        /// <summary>
        /// Performs a download of the package update.
        /// </summary>
        void StartDownload();

        /// <summary>
        /// Cancels a download of the package in progress.
        /// </summary>
        void CancelDownload();

        /// <summary>
        /// Launches the downloaded package update.
        /// </summary>
        /// <param name="restart">When true, the current application will be restarted when the update is complete.</param>
        void ApplyUpdate(bool restart);
    }
}
