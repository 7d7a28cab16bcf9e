/*
 * Carries Hermes frames over a TcpClient that the caller has already connected: readiness follows
 * the client's Connected state and the stream is its network stream.
 */
using System.IO;
using System.Net.Sockets;

namespace DortaTor.Hermes.Transports
{
    /// <summary>
    /// Transport over a connected TCP client; disposing it closes the connection.
    /// </summary>
    public class HermesTcpClientTransport : HermesTransport
    {
        private readonly TcpClient tcpClient;

        public HermesTcpClientTransport(TcpClient tcpClient)
        {
            this.tcpClient = tcpClient;
        }

        protected override bool IsReady => tcpClient.Connected;

        protected override Stream GetStream() => tcpClient.GetStream();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Closing the TcpClient also disposes the network stream that GetStream returned.
                tcpClient.Close();
            }
        }
    }
}
