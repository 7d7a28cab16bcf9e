using System;
using System.Net;
using Exception = DortaTor.Csa.Exceptions.AceException;

namespace DortaTor.Csa.Interfaces
{
    /// <summary>
    /// Class interface for downloading files from a URL into a local file.
    /// </summary>
    public interface IWebDownloader
    {
        /// <summary>
        /// Gets or sets the debug mode annotation.
        /// </summary>
        bool DebugMode { get; set; }

        /// <summary>
        /// Gets or sets the network credentials.
        /// </summary>
        ICredentials Credentials { get; set; }

        /// <summary>
        /// Synchronously downloads the requested source URL, writing the response to the local file, overwriting any existing
        /// file that exists at the local path.
        /// </summary>
        /// <param name="sourceUrl">The source URL to request.</param>
        /// <param name="targetPath">The local path to which to write the response.</param>
        void GetFile(string sourceUrl, string targetPath);

        /// <summary>
        /// Synchronously downloads the requested source URL, writing the response to the local file, overwriting any existing
        /// file that exists at the local path.
        /// </summary>
        /// <param name="sourceUrl">The source URL to request.</param>
        /// <param name="targetPath">The local path to which to write the response.</param>
        void GetFile(Uri sourceUrl, string targetPath);

        /// <summary>
        /// Synchronously downloads the requested source URL, writing the response to the local file, overwriting any existing
        /// file that exists at the local path.
        /// </summary>
        /// <param name="sourceUrl">The source URL to request.</param>
        /// <param name="targetPath">The local path to which to write the response.</param>
        /// <param name="milliTimeout">The amount of time to wait for a response before aborting the request and throwing an
        /// <see cref="Exception"/>.
        /// </param>
        void GetFile(string sourceUrl, string targetPath, int milliTimeout);

        /// <summary>
        /// Synchronously downloads the requested source URL, writing the response to the local file, overwriting any existing
        /// file that exists at the local path.
        /// </summary>
        /// <param name="sourceUrl">The source URL to request.</param>
        /// <param name="targetPath">The local path to which to write the response.</param>
        /// <param name="milliTimeout">The amount of time to wait for a response before aborting the request and throwing an
        /// <see cref="Exception"/>.
        /// </param>
        void GetFile(Uri sourceUrl, string targetPath, int milliTimeout);

        /// <summary>
        /// Cancel an active HTTP request to get a file. If this method is called but there is no
        /// request active, no action will occur.
        /// </summary>
        void CancelDownload();
    }
}
