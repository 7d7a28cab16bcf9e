/*
 * Wraps one WebClient to download a single file asynchronously, passing progress and completion to
 * handlers the caller supplies. ResolveProxy, called before DownloadFileAsync, decides whether the
 * client keeps its default proxy or connects directly. CancelAsync stops a running download.
 * Dispose detaches the stored handlers and releases the WebClient.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;

namespace Board.LegacyQevModules
{
    public class Downloader : IDownloader
    {
        private class NativeMethods
        {
            [DllImport("wininet.dll", CharSet = CharSet.Auto)]
            public static extern bool InternetGetConnectedState(ref int flags, int reserved);
        }

        /// <summary>
        /// Bit in the wininet connection-state flags that is set when the connection goes through a
        /// proxy.
        /// </summary>
        private const int INTERNET_CONNECTION_PROXY = 4;

        private DownloadProgressChangedEventHandler downloadProgressChanged;
        private AsyncCompletedEventHandler downloadFileCompleted;
        private WebClient webClient;

        public Downloader()
        {
            webClient = new WebClient();
        }

        /// <summary>
        /// Keeps the client's default proxy when wininet reports a proxy connection; otherwise a
        /// null Proxy makes the WebClient connect directly.
        /// </summary>
        public void ResolveProxy(Uri uri)
        {
            if(ConnectingThroughProxy())
            {
                webClient.Proxy.GetProxy(uri);                
            }
            else
            {
                webClient.Proxy = null;
            }
        }

        public void DownloadFileAsync(Uri uri, string filePath, ProgressChangedEventHandler downloadProgressChanged, AsyncCompletedEventHandler downloadFileCompleted)
        {
            // WebClient raises DownloadProgressChangedEventHandler, so the caller's
            // ProgressChangedEventHandler is wrapped in a lambda; DownloadProgressChangedEventArgs
            // derives from ProgressChangedEventArgs, so the args pass through unchanged. Both
            // delegates are kept in fields so Dispose can unsubscribe the same instances.
            this.downloadProgressChanged = (sender, e) => downloadProgressChanged(sender, e);
            this.downloadFileCompleted = downloadFileCompleted;

            webClient.DownloadProgressChanged += this.downloadProgressChanged;
            webClient.DownloadFileCompleted += downloadFileCompleted;
            webClient.DownloadFileAsync(uri, filePath);
        }

        public void CancelAsync()
        {
            webClient.CancelAsync();
        }

        #region IDisposable

        private bool disposedValue = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Handlers are unsubscribed and the client released only on an explicit Dispose; the flag
        /// makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    webClient.DownloadProgressChanged -= downloadProgressChanged;
                    webClient.DownloadFileCompleted -= downloadFileCompleted;
                    webClient.Dispose();
                }

                downloadProgressChanged = null;
                downloadFileCompleted = null;

                this.disposedValue = true;
            }
        }

        private bool ConnectingThroughProxy()
        {
            // flags starts at 0, so if the call leaves it unchanged the proxy bit reads as clear
            // and the client connects directly.
            int flags = 0;
            NativeMethods.InternetGetConnectedState(ref flags, 0);
            return (flags & INTERNET_CONNECTION_PROXY) != 0;
        }

        #endregion
    }
}
