using System;
using System.Text;

namespace DortaTor.Hermes
{
    /// <summary>
    /// Builds a request in its buffer, sends it over a transport and reads the reply from the same
    /// buffer. A message starts with two little-endian words: the header
    /// (version &lt;&lt; 24 | service &lt;&lt; 16 | method &lt;&lt; 8 | message type) and the sequence number.
    /// Numbers follow in little-endian order, strings as a 32-bit byte count and their UTF-8
    /// bytes. Callers lock the client for the whole of a call.
    /// </summary>
    public class HermesClient
    {
        private const uint CodecVersion = 1;
        private const uint HeaderSize = 8;

        private readonly HermesBuffer buffer;
        private uint sequence;
        private uint requestHeader;

        public HermesClient(HermesBufferManager bufferManager)
        {
            buffer = bufferManager.CreateBuffer();
        }

        internal HermesBuffer Buffer => buffer;

        /// <summary>
        /// Starts a new message in the buffer.
        /// </summary>
        public void BuildHeader(ErpcMessageType messageType, uint serviceId, uint methodId)
        {
            buffer.Clear();
            requestHeader = MakeHeader(messageType, serviceId, methodId);
            WriteWord(requestHeader);
            WriteWord(++sequence);
        }

        /// <summary>
        /// Sends the message; when a reply is expected, receives it and checks that it answers
        /// this request, leaving the cursor on its first value.
        /// </summary>
        public void PerformRequest(IHermesTransport transport, bool isReplyExpected)
        {
            transport.Send(buffer);
            if (isReplyExpected)
            {
                transport.Receive(buffer);
                uint replyHeader = default, replySequence = default;
                Read<uint>(ref replyHeader);
                Read<uint>(ref replySequence);
                if (replyHeader != ((requestHeader & ~0xFFu) | (uint)ErpcMessageType.kReplyMessage) || replySequence != sequence)
                {
                    ErpcStatus.kErpcStatus_ExpectedReply.AssertSuccess();
                }
            }
        }

        public void Read<T>(ref T value) where T : struct
        {
            Type type = typeof(T).IsEnum ? Enum.GetUnderlyingType(typeof(T)) : typeof(T);
            object result;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: result = Take(1)[0] != 0; break;
                case TypeCode.Byte: result = Take(1)[0]; break;
                case TypeCode.SByte: result = (sbyte)Take(1)[0]; break;
                case TypeCode.Int16: result = BitConverter.ToInt16(Take(2), 0); break;
                case TypeCode.UInt16: result = BitConverter.ToUInt16(Take(2), 0); break;
                case TypeCode.Int32: result = BitConverter.ToInt32(Take(4), 0); break;
                case TypeCode.UInt32: result = BitConverter.ToUInt32(Take(4), 0); break;
                case TypeCode.Int64: result = BitConverter.ToInt64(Take(8), 0); break;
                case TypeCode.UInt64: result = BitConverter.ToUInt64(Take(8), 0); break;
                case TypeCode.Single: result = BitConverter.ToSingle(Take(4), 0); break;
                case TypeCode.Double: result = BitConverter.ToDouble(Take(8), 0); break;
                default: throw new NotSupportedException($"Values of type {typeof(T)} cannot be read.");
            }
            value = typeof(T).IsEnum ? (T)Enum.ToObject(typeof(T), result) : (T)result;
        }

        /// <summary>
        /// Reads a string whose characters are sent as T (byte: UTF-8).
        /// </summary>
        public void Read<T>(ref string value)
        {
            uint length = default;
            Read<uint>(ref length);
            value = Encoding.UTF8.GetString(Take(length));
        }

        internal static uint MakeHeader(ErpcMessageType messageType, uint serviceId, uint methodId) =>
            (CodecVersion << 24) | ((serviceId & 0xFF) << 16) | ((methodId & 0xFF) << 8) | (uint)messageType;

        /// <summary>
        /// The null transport's answer to the request in the given buffer: the request's header
        /// marked as a reply, then zeros up to this client's buffer size, so every value reads as
        /// zero or empty.
        /// </summary>
        internal void BuildEmptyReply(IHermesBufferWrapper request)
        {
            buffer.Clear();
            var size = (uint)buffer.Buffer.Length;
            buffer.SafeToAdvance(size);
            Array.Clear(buffer.Buffer, 0, (int)size);
            Array.Copy(request.Buffer, buffer.Buffer, (int)Math.Min(HeaderSize, request.Cursor));
            buffer.Buffer[0] = (byte)ErpcMessageType.kReplyMessage;
            buffer.Advance(size);
        }

        private void WriteWord(uint word)
        {
            if (!buffer.SafeToAdvance(4))
            {
                ErpcStatus.kErpcStatus_BufferOverrun.AssertSuccess();
            }
            Array.Copy(BitConverter.GetBytes(word), 0, buffer.Buffer, buffer.Cursor, 4);
            buffer.Advance(4);
        }

        private byte[] Take(uint count)
        {
            if ((ulong)buffer.Cursor + count > buffer.Length)
            {
                ErpcStatus.kErpcStatus_BufferOverrun.AssertSuccess();
            }
            var bytes = new byte[count];
            Array.Copy(buffer.Buffer, buffer.Cursor, bytes, 0, count);
            buffer.Advance(count);
            return bytes;
        }
    }
}
