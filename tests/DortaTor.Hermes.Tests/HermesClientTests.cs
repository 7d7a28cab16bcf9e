/*
 * Checks the Hermes client's framed request and reply exchange against a scripted server on the
 * loopback address. Serve accepts one connection and loops: it reads a 4-byte length plus two more
 * header bytes, passes the payload to a handler, and writes back whatever frame the handler
 * returns. Handlers build replies with Frame and ReplyHeader. Each test builds a header, calls
 * PerformRequest on a transport, and then reads reply fields in the order the server wrote them.
 * The failing cases pin the client's errors for a timeout, a mismatched sequence, an oversized
 * reply, and a read past the end.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DortaTor.Hermes;
using DortaTor.Hermes.Transports;
using Xunit;

namespace DortaTor.Hermes.Tests
{
    public class HermesClientTests
    {
        /// <summary>
        /// Accepts one connection on 127.0.0.1 and answers each framed request with the frame that
        /// the handler returns (none when it returns null).
        /// </summary>
        private static (TcpListener, Task) Serve(Func<byte[], byte[]> answer)
        {
            // Port 0 lets the OS choose a free port; Connect reads it back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var task = Task.Run(() =>
            {
                using (var connection = listener.AcceptTcpClient())
                {
                    var stream = connection.GetStream();
                    var reader = new BinaryReader(stream);
                    while (true)
                    {
                        // The header holds the payload length in BitConverter byte order, followed
                        // by two bytes that Frame writes as zero. A short read means the client
                        // has closed, which ends the task.
                        byte[] header = reader.ReadBytes(6);
                        if (header.Length < 6) return;
                        byte[] reply = answer(reader.ReadBytes(BitConverter.ToInt32(header, 0)));
                        // A null reply sends nothing, which the timeout test relies on.
                        if (reply != null) stream.Write(reply, 0, reply.Length);
                    }
                }
            });
            return (listener, task);
        }

        /// <summary>
        /// For example, an 8-byte header plus a 4-byte int gives a length of 12, then two zero
        /// bytes, then 12 payload bytes: 18 bytes in all.
        /// </summary>
        private static byte[] Frame(params byte[][] parts)
        {
            var payload = new MemoryStream();
            foreach (var part in parts) payload.Write(part, 0, part.Length);
            var frame = new MemoryStream();
            frame.Write(BitConverter.GetBytes((int)payload.Length), 0, 4);
            frame.Write(new byte[2], 0, 2);
            payload.WriteTo(frame);
            return frame.ToArray();
        }

        /// <summary>
        /// Copies bytes 1 to 7 of the request and changes only the type byte, so the client matches
        /// the frame to its own request.
        /// </summary>
        private static byte[] ReplyHeader(byte[] request) =>
            new byte[] { (byte)ErpcMessageType.kReplyMessage, request[1], request[2], request[3], request[4], request[5], request[6], request[7] };

        /// <summary>
        /// The arguments are passed as they stand; the overrun test swaps in 64u for both sizes to
        /// shrink the limit.
        /// </summary>
        private static HermesClient NewClient() => new HermesClient(new HermesBufferManager(1024u, 1073741824u, 60));

        private static HermesTcpClientTransport Connect(TcpListener listener) =>
            new HermesTcpClientTransport(new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));

        [Fact]
        public void RequestIsFramedSentAndAnsweredOverTcp()
        {
            byte[] received = null;
            var (listener, server) = Serve(request =>
            {
                received = request;
                var text = Encoding.UTF8.GetBytes("board");
                // The reply body is an int length of 5, the UTF-8 bytes of "board", and an int of
                // -12; the reads below consume them in that order.
                return Frame(ReplyHeader(request), BitConverter.GetBytes(text.Length), text, BitConverter.GetBytes(-12));
            });
            var client = NewClient();
            using (var transport = Connect(listener))
            {
                client.BuildHeader(ErpcMessageType.kInvocationMessage, 3, 5);
                client.PerformRequest(transport, true);
                string name = null;
                int result = 0;
                client.Read<byte>(ref name);
                client.Read<int>(ref result);

                // The exact eight bytes BuildHeader produced; 5 comes before 3 in the bytes even
                // though 3 is passed first.
                Assert.Equal(new byte[] { 0, 5, 3, 1, 1, 0, 0, 0 }, received);
                Assert.Equal("board", name);
                Assert.Equal(-12, result);
            }
            listener.Stop();
        }

        [Fact]
        public void NullTransportAnswersWithEmptyValues()
        {
            var client = NewClient();
            // The null transport gets a client of its own and touches no socket.
            using (var transport = new HermesNullTransport(NewClient(), 60))
            {
                client.BuildHeader(ErpcMessageType.kInvocationMessage, 0, 2);
                client.PerformRequest(transport, true);
                string name = "unset";
                int result = 1;
                client.Read<byte>(ref name);
                client.Read<int>(ref result);

                // Both reads overwrite the preset values with empty ones rather than leaving them
                // untouched.
                Assert.Equal("", name);
                Assert.Equal(0, result);
            }
        }

        [Fact]
        public void ServerThatNeverAnswersTimesOut()
        {
            var (listener, server) = Serve(request => null);
            var client = NewClient();
            using (var transport = Connect(listener))
            {
                // A short timeout makes the unanswered request fail quickly instead of hanging the
                // test.
                transport.Timeout = 200;
                client.BuildHeader(ErpcMessageType.kInvocationMessage, 0, 1);
                var ex = Assert.Throws<HermesException>(() => client.PerformRequest(transport, true));
                Assert.StartsWith("Error during receive operation: ", ex.Message);
            }
            listener.Stop();
        }

        [Fact]
        public void ReplyToAnotherRequestRaisesErrorStatus()
        {
            var (listener, server) = Serve(request =>
            {
                var header = ReplyHeader(request);
                header[4]++; // another sequence number
                return Frame(header);
            });
            var client = NewClient();
            using (var transport = Connect(listener))
            {
                client.BuildHeader(ErpcMessageType.kInvocationMessage, 0, 1);
                var ex = Assert.Throws<HermesException>(() => client.PerformRequest(transport, true));
                Assert.Contains("kErpcStatus_ExpectedReply", ex.Message);
            }
            listener.Stop();
        }

        [Fact]
        public void ReplyLargerThanTheBufferLimitIsSkippedSoTheNextReplyIsRead()
        {
            var replies = 0;
            // The first reply carries 100 payload bytes after its 8-byte header, over the 64-byte
            // limit; the second carries 42.
            var (listener, server) = Serve(request => ++replies == 1
                ? Frame(ReplyHeader(request), new byte[100])
                : Frame(ReplyHeader(request), BitConverter.GetBytes(42)));
            var client = new HermesClient(new HermesBufferManager(64u, 64u, 60));
            using (var transport = Connect(listener))
            {
                transport.Timeout = 2000;
                client.BuildHeader(ErpcMessageType.kInvocationMessage, 0, 1);
                // The same transport is reused after the overrun. Reading 42 afterwards shows that
                // the oversized frame was consumed and not taken as the next reply.
                var ex = Assert.Throws<HermesException>(() => client.PerformRequest(transport, true));
                client.BuildHeader(ErpcMessageType.kInvocationMessage, 0, 1);
                client.PerformRequest(transport, true);
                int result = 0;
                client.Read<int>(ref result);

                Assert.Contains("kErpcStatus_BufferOverrun", ex.Message);
                Assert.Equal(42, result);
            }
            listener.Stop();
        }

        [Fact]
        public void ReadingPastTheReplyRaisesBufferOverrun()
        {
            var client = NewClient();
            // The reply holds one 4-byte int, so reading a long after it finds no bytes left.
            var (listener, server) = Serve(request => Frame(ReplyHeader(request), BitConverter.GetBytes(7)));
            using (var transport = Connect(listener))
            {
                client.BuildHeader(ErpcMessageType.kInvocationMessage, 0, 1);
                client.PerformRequest(transport, true);
                int first = 0;
                long second = 0;
                client.Read<int>(ref first);
                var ex = Assert.Throws<HermesException>(() => client.Read<long>(ref second));
                Assert.Equal(7, first);
                Assert.Contains("kErpcStatus_BufferOverrun", ex.Message);
            }
            listener.Stop();
        }
    }
}
