/*
 * Creates a new Downloader, with its own WebClient, on every call.
 */
namespace Board.LegacyQevModules
{
    public class DownloaderFactory : IDownloaderFactory
    {
        public IDownloader GetDownloader()
        {
            return new Downloader();
        }
    }
}
