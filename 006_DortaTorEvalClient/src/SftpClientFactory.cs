/*
 * Caches one connected SFTP client per host, keyed by host name alone. Callers passing other
 * credentials for the same host reuse the first connection.
 */
using System.Collections.Concurrent;
using Renci.SshNet;

namespace DortaTor.EvalClient
{
    internal static class SftpClientFactory
    {
        private static ConcurrentDictionary<string, SftpClient> instanceRegistry =
            new ConcurrentDictionary<string, SftpClient>();

        public static SftpClient Get(string host, string username, string password)
        {
            SftpClient client = instanceRegistry.GetOrAdd(host, x => {
                SftpClient sftp = new SftpClient(host, username, password);
                sftp.Connect();
                return sftp;
            });

            // Dead client handling
            if(!client.IsConnected)
            {
                // A cached client that is no longer connected is dropped and replaced with a newly
                // connected one. This happens after DisconnectAllClients, for example.
                instanceRegistry.TryRemove(host, out client);
                client = instanceRegistry.GetOrAdd(host, x => {
                    SftpClient sftp = new SftpClient(host, username, password);
                    sftp.Connect();
                    return sftp;
                });
            }
            return client;
        }

        public static void DisconnectAllClients()
        {
            // Clients are disconnected but left in the registry. The next Get sees IsConnected
            // false and reconnects.
            foreach(var kvp in instanceRegistry)
            {
                kvp.Value.Disconnect();
            }
        }
    }
}
