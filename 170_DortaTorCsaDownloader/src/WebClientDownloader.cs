/*
 * Downloads a file synchronously by starting WebClient's task-based download on a worker task and
 * blocking on it with a timeout. The string and no-timeout overloads check their arguments and
 * forward to the Uri-plus-timeout overload. Without a timeout, the value comes from the
 * DownloadTimeoutInSeconds app setting, with 60 passed to SafeCast as its fallback. The active
 * client is kept in a field so CancelDownload can reach it from another thread, and every failure
 * deletes the target file and is rethrown as DownloadException.
 */
using System;
using System.Configuration;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Downloader
{
    /// <summary>
    ///     Wraps the <see cref="WebClient"/> class to allow synchronous downloads.
    /// </summary>
    public sealed class WebClientDownloader : IWebDownloader
    {
        /// <summary>
        /// Held for a whole download, so one instance runs one GetFile at a time; CancelDownload
        /// does not take it, so it can reach a running client.
        /// </summary>
        private readonly object lockObject = new object();

        /// <summary>
        /// Non-null only while a download is running, so CancelDownload does nothing between
        /// downloads.
        /// </summary>
        private WebClient webClient;

        /// <inheritdoc />
        public bool DebugMode { get; set; }

        /// <inheritdoc />
        public ICredentials Credentials { get; set; }

        /// <inheritdoc />
        public void CancelDownload()
        {
            try
            {
                webClient?.CancelAsync();
            }
            catch (InvalidOperationException)
            {
                // Ignore
            }
            catch (Exception ex)
            {
                // Wrapping as InvalidOperationException gives callers a single exception type to
                // catch.
                throw new InvalidOperationException("Could not cancel download process", ex);
            }
        }

        /// <inheritdoc />
        public void GetFile(string sourceUrl, string targetPath)
        {
            sourceUrl.AssertNotNullOrEmpty(nameof(sourceUrl));
            targetPath.AssertNotNullOrEmpty(nameof(targetPath));

            GetFile(new Uri(sourceUrl), targetPath);
        }

        /// <inheritdoc />
        public void GetFile(Uri sourceUrl, string targetPath)
        {
            sourceUrl.AssertNotNull(nameof(sourceUrl));
            targetPath.AssertNotNullOrEmpty(nameof(targetPath));

            var timeSpan = ConfigurationManager
                .AppSettings["DownloadTimeoutInSeconds"]
                .SafeCast<int>(60);

            // For example, the fallback of 60 seconds becomes 60000 ms.
            var timeout = timeSpan * 1000;

            GetFile(sourceUrl, targetPath, timeout);
        }

        /// <inheritdoc />
        public void GetFile(string sourceUrl, string targetPath, int milliTimeout)
        {
            sourceUrl.AssertNotNullOrEmpty(nameof(sourceUrl));
            targetPath.AssertNotNullOrEmpty(nameof(targetPath));

            GetFile(new Uri(sourceUrl), targetPath, milliTimeout);
        }

        /// <inheritdoc />
        public void GetFile(Uri sourceUrl, string targetPath, int milliTimeout)
        {
            sourceUrl.AssertNotNull(nameof(sourceUrl));
            targetPath.AssertNotNullOrEmpty(nameof(targetPath));

            lock (lockObject)
            {
                try
                {
                    // Any negative value becomes -1, which both Task.Wait and WebRequest read as
                    // no time limit.
                    milliTimeout = milliTimeout < 0 ? -1 : milliTimeout;

                    webClient = new TimedWebClient
                                {
                                    Timeout = milliTimeout,
                                    Credentials = Credentials
                                };

                    var downloadTask = Task.Run(
                        async () =>
                        await webClient.DownloadFileTaskAsync(sourceUrl, targetPath));

                    TraceLogger.WriteLine("Downloading {0} to {1} using WebClient.", sourceUrl, targetPath);

                    // A faulted download makes Wait throw an AggregateException, which reaches the
                    // catch below like the timeout does.
                    if (!downloadTask.Wait(milliTimeout))
                    {
                        webClient.CancelAsync();

                        // For example, a timeout of 1000 ms reports 1 seconds.
                        throw new TimeoutException($"Download time exceeded {milliTimeout / 1000.0} seconds.");
                    }
                }
                catch (Exception ex)
                {
                  // Removes any partially written file before the failure is reported.
                  FileSystem.DeleteFile(targetPath, ExceptionAction.Log);

                  TraceLogger.WriteLine(
            $@"​Could not download {sourceUrl} to {targetPath}. Exception Message: {ex.Message}");


                    throw new DownloadException(
                        sourceUrl.ToString(),
                        targetPath,
                        @"​Failed to complete download.",
                        ex);
                }
                finally
                {
                    // Clearing the field keeps CancelDownload from calling into a disposed client.
                    if (webClient != null)
                    {
                        webClient.Dispose();

                        webClient = null;
                    }
                }
            }
        }

        private class TimedWebClient : WebClient
        {
            public int Timeout { get; set; }

            protected override WebRequest GetWebRequest(Uri uri)
            {
                var request = base.GetWebRequest(uri);

                // Each request uses the same Timeout, and HTTP requests also apply it to every
                // read and write of the response stream.
                request.Timeout = Timeout;

                request.RunIfType<HttpWebRequest>(r => r.ReadWriteTimeout = Timeout);

                return request;
            }
        }
    }
}
