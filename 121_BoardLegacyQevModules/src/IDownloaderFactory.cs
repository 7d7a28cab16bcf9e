namespace Board.LegacyQevModules
{
    /// <summary>
    /// Defines a factory to get a downloader
    /// </summary>
    public interface IDownloaderFactory
    {
        /// <summary>
        /// Get a downloader
        /// </summary>
        /// <returns>downloader</returns>
        IDownloader GetDownloader();
    }
}
