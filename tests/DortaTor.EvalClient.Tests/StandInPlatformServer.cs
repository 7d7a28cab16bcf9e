/*
 * A fake platform server for client tests, running over TCP on loopback. A background thread
 * accepts connections and gives each one its own answering thread. Each request frame is read as a
 * 4-byte length plus two unused header bytes, followed by a payload whose byte 0 is the message
 * type and byte 1 the method id. Every method id is recorded; oneway messages get no reply. Other
 * messages are answered with a framed reply built from the public fields, which are read at answer
 * time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DortaTor.EvalClient.Tests
{
    /// <summary>
    /// Test stand-in for the platform server that runs on the device (not rebuilt): listens on
    /// 127.0.0.1 and answers the common service's calls (identify, board identify, errors get and
    /// clear) from the values set on it, on any number of connections.
    /// </summary>
    internal sealed class StandInPlatformServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port; EndPoint reads it back once the listener has
        /// started.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public string PlatformName = "generic";
        public string ServerVersion = "0.0.0";
        public string BoardName = "TestBoard";
        /// <summary>
        /// Zero by default; a negative value makes the client treat board identify as failed.
        /// </summary>
        public int BoardResult;
        public int ErrorCode;
        public string ErrorMessage = "";
        /// <summary>
        /// Locked on every add, since each connection adds from its own thread.
        /// </summary>
        public readonly List<byte> MethodsCalled = new List<byte>();

        public StandInPlatformServer()
        {
            listener.Start();
            // A background thread does not keep the test process alive while it is blocked in
            // accept.
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public IPEndPoint EndPoint => new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);

        private void Accept()
        {
            try
            {
                while (true)
                {
                    // Blocks until a client connects; stopping the listener in Dispose makes this
                    // throw, which ends the loop through the catches below.
                    var connection = listener.AcceptTcpClient();
                    new Thread(() => Answer(connection)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Answer(TcpClient connection)
        {
            using (connection)
            {
                var stream = connection.GetStream();
                var reader = new BinaryReader(stream);
                try
                {
                    while (true)
                    {
                        // At end of stream ReadBytes returns fewer than six bytes, and ToInt32
                        // then throws ArgumentException, which ends this connection's loop.
                        int length = BitConverter.ToInt32(reader.ReadBytes(6), 0);
                        byte[] request = reader.ReadBytes(length);
                        byte method = request[1];
                        lock (MethodsCalled) MethodsCalled.Add(method);
                        if (request[0] == 1) continue; // oneway: errors_clear
                        var reply = new BinaryWriter(new MemoryStream());
                        // Reply header: type byte 2, then request bytes 1 to 7 copied unchanged,
                        // so the method id goes back in the same place.
                        reply.Write(new byte[] { 2, request[1], request[2], request[3], request[4], request[5], request[6], request[7] });
                        switch (method)
                        {
                            case 1: WriteString(reply, PlatformName); WriteString(reply, ServerVersion); reply.Write(0); break;
                            // Board name, then the result that decides whether the client goes on
                            // to fetch the error.
                            case 2: WriteString(reply, BoardName); reply.Write(BoardResult); break;
                            case 3:
                                // Only the error code and message come from the fields; every
                                // other value in this record is fixed.
                                reply.Write(1); reply.Write(ErrorCode); reply.Write(42u);
                                WriteString(reply, "board_identify"); WriteString(reply, "board.c"); WriteString(reply, "id");
                                WriteString(reply, ErrorMessage); reply.Write(0); reply.Write(2); reply.Write((byte)0);
                                break;
                        }
                        byte[] payload = ((MemoryStream)reply.BaseStream).ToArray();
                        // Framed like the requests: the payload length in four bytes, then two
                        // zero bytes, then the payload.
                        stream.Write(BitConverter.GetBytes(payload.Length), 0, 4);
                        stream.Write(new byte[2], 0, 2);
                        stream.Write(payload, 0, payload.Length);
                    }
                }
                catch (IOException) { }
                catch (ArgumentException) { }
            }
        }

        /// <summary>
        /// Length-prefixed UTF-8: an int byte count, then the bytes with no terminator. An empty
        /// string writes a count of zero and nothing else.
        /// </summary>
        private static void WriteString(BinaryWriter writer, string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value);
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }

        /// <summary>
        /// Stopping the listener ends the accept loop; open connections end when their client
        /// closes.
        /// </summary>
        public void Dispose() => listener.Stop();
    }
}
