/*
 * Builds Hermes TCP transports, retrying the connect until a deadline and then reporting the last
 * failure.
 */
using System;
using System.Net.Sockets;
using DortaTor.Hermes;
using DortaTor.Hermes.Transports;
using Renci.SshNet;

namespace DortaTor.EvalClient
{
    public static class Transports
    {
        private const int DEFAULT_TRANSPORT_TIMEOUT = 5000;

        /// <summary>
        /// Creates a transport configured for TCP on a specific IP address and port.
        /// </summary>
        /// <param name="hwAddress">Address and port of the TCP target, delimited by a colon character.</param>
        public static IHermesTransport CreateDefaultTcpTransport(string hwAddress, int timeout_ms = 0)
        {
            if (hwAddress == null)
                throw new ArgumentNullException("hwAddress cannot be null");
            // Exactly one colon is accepted, so a bare IPv6 literal is rejected.
            var parts = hwAddress.Split(':');
            if (parts.Length != 2)
                throw new ArgumentException("Invalid host:port format");

            Exception lastEx = null;
            var endTicks = DateTime.UtcNow.Ticks;
            do
            {
                try
                {
                    return new HermesTcpClientTransport(
                        new TcpClient(parts[0], int.Parse(parts[1])) { ReceiveTimeout = DEFAULT_TRANSPORT_TIMEOUT, SendTimeout = DEFAULT_TRANSPORT_TIMEOUT, NoDelay = true });
                }
                catch (Exception ex)
                {
                    // Every failure is kept and retried with no pause, including a port that
                    // int.Parse rejects.
                    lastEx = ex;
                }
            } while (DateTime.UtcNow.Ticks < endTicks + (timeout_ms * 10000.0));
            throw new TimeoutException("Failed to create TCP connection. See inner exception.", lastEx);
        }
    }
}
