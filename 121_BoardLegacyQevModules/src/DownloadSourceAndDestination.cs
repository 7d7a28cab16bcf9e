/*
 * Pairs a download URI with the local file path it is written to; both are set once in the
 * constructor and exposed read-only.
 */
using System;

namespace Board.LegacyQevModules
{
    public class DownloadSourceAndDestination
    {
        private Uri source;
        private string destinationPath;

        public DownloadSourceAndDestination(Uri source, string destinationPath)
        {
            this.source = source;
            this.destinationPath = destinationPath;
        }

        public Uri Source { get => source; }
        public string DestinationPath { get => destinationPath; }
    }
}
