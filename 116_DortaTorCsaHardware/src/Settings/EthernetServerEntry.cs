/*
 * Read-only pairing of an enabled server's HTTP URI with its Platform setting value, built when
 * the Ethernet configuration lists its servers.
 */
using System;

namespace DortaTor.Csa.Hardware.Settings
{
    public sealed class EthernetServerEntry
    {
        /// <summary>
        /// Arguments are stored as given, without null checks.
        /// </summary>
        public EthernetServerEntry(Uri serverUri, string platformId)
        {
            ServerUri = serverUri;
            PlatformId = platformId;
        }

        public Uri ServerUri { get; }
        public string PlatformId { get; }
    }
}
