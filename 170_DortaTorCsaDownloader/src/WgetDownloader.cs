/*
 * Downloads a URL to a local file by running wget.exe, one download at a time per instance.
 * GetFile holds lockObject for the whole run and keeps the process in downloadProcess, so
 * CancelDownload, which takes no lock, can kill it from another thread. A killed, timed-out or
 * failing process ends as a DownloadException, and the target file is deleted.
 */
namespace DortaTor.Csa.Downloader
{
    using System;
    using System.Configuration;
    using System.Diagnostics;

    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Logging;

    /// <summary>
    /// Handles downloads by shelling out to wget.exe.
    /// </summary>
    public sealed class WgetDownloader : IWebDownloader
    {
        private readonly object lockObject = new object();
        /// <summary>
        /// Non-null only while GetFile is running a download.
        /// </summary>
        private Process downloadProcess;

        public bool DebugMode
        {
            get;
            set;
        }

        /// <summary>
        /// Any failure other than InvalidOperationException is wrapped in one, which is the
        /// exception WgetApplicationUpdater.CancelDownload catches.
        /// </summary>
        public void CancelDownload()
        {
            try
            {
                downloadProcess.RunIfNotNull(p => { p.Kill(); });
            }
            catch (InvalidOperationException) /* most likely just a race between cancel and process completion (success or fail) */
            {
            }
            catch (Exception x)
            {
                throw new InvalidOperationException("Could not cancel download process", x);
            }
        }

        public void GetFile(string sourceUrl, string targetPath)
        {
            sourceUrl.AssertNotNullOrEmpty("sourceUrl");
            targetPath.AssertNotNullOrEmpty("targetPath");

            lock (lockObject)
            {
                var windowStyle = DebugMode ? ProcessWindowStyle.Normal : ProcessWindowStyle.Hidden;
                // Double quotes in the URL become %22 so they can't close the quoted argument; a"b
                // becomes a%22b.
                var args = string.Format("--output-document=\"{0}\" \"{1}\"", targetPath, sourceUrl.Replace("\"", "%22"));
                var startInfo = new ProcessStartInfo("wget.exe") { Arguments = args, WindowStyle = windowStyle };
                try
                {
                    TraceLogger.WriteLine("Downloading {0} to {1} using wget.exe.", sourceUrl, targetPath);
                    this.downloadProcess = new Process { StartInfo = startInfo };
                    if (!this.downloadProcess.Start())
                    {
                        throw new DownloadException(sourceUrl, targetPath, args, "Process start returned null.");
                    }
                    // Read on every download; 60 seconds is the fallback handed to SafeCast.
                    var timeoutInSeconds = ConfigurationManager.AppSettings["DownloadTimeoutInSeconds"].SafeCast(60);
                    if (!this.downloadProcess.WaitForExit(1000 * timeoutInSeconds))
                    {
                        this.CancelDownload();
                        // Waits without a limit after the kill, so ExitCode and Dispose act on a
                        // finished process.
                        this.downloadProcess.WaitForExit();
                        throw new DownloadException(sourceUrl, targetPath, args, string.Format("Download time exceeded {0} seconds.", timeoutInSeconds));
                    }

                    if (this.downloadProcess.ExitCode != 0)
                    {
                        throw new DownloadException(sourceUrl, targetPath, args, string.Format("Process returned exit code {0}.", downloadProcess.ExitCode));
                    }
                }
                catch (Exception x)
                {
                    // Every failure, including the DownloadExceptions thrown above, ends here. The
                    // partial target is deleted, and the error is rewrapped as a DownloadException
                    // whose inner exception holds the cause.
                    targetPath.DeleteFile();
                    TraceLogger.WriteLine("Error executing {0}: {1}", args, x.ToString());
                    throw new DownloadException(sourceUrl, targetPath, args, "\u200BCould not download " + sourceUrl + " to " + targetPath, x);
                }
                finally
                {
                    // The field is cleared so that a CancelDownload after completion finds nothing
                    // to kill.
                    if (this.downloadProcess != null)
                    {
                        this.downloadProcess.Dispose();
                        this.downloadProcess = null;
                    }
                }
            }
        }
    }
}
