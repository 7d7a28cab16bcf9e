/*
 * Frames messages over a stream supplied by a subclass, which also reports readiness through
 * IsReady. Send and Receive lock the buffer wrapper, fetch the stream and run DoSend or DoReceive
 * only when IsReady is true; otherwise they report ConnectionFailure. They turn invalid-operation,
 * I/O and timeout exceptions into HermesException with the matching header text, and pass the
 * resulting status to AssertSuccess. Each frame has a six-byte header whose first four bytes hold
 * the payload length, lowest byte first. Timeout sets both stream timeouts and also bounds the
 * read loop in ReadFromStream.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace DortaTor.Hermes
{
    /// <summary>
    /// Abstract implementation handling high level send/receive operations and
    /// encapsulating transport-specific operations.
    /// </summary>
    /// <remarks>
    /// HermesTransport is a partial implementation and any subclass cannot
    /// be instantiated.  Hermes transport implementations must derive from
    /// HermesTransport.
    /// </remarks>
    public abstract class HermesTransport : IHermesTransport, IDisposable
    {
        #region send/receive methods
        public void Send(IHermesBufferWrapper bufferWrapper)
        {
            ErpcStatus sendStatus;
            // Locking the wrapper means a Send and a Receive that share one wrapper cannot
            // interleave their use of its buffer and cursor.
            lock (bufferWrapper)
            {
                try
                {
                    var stream = GetStream();
                    // When the transport is not ready, no I/O happens and the ConnectionFailure
                    // status goes on to AssertSuccess below.
                    sendStatus = IsReady ? DoSend(bufferWrapper, stream) : ErpcStatus.kErpcStatus_ConnectionFailure;
                }
                catch (ObjectDisposedException)
                {
                    // ObjectDisposedException derives from InvalidOperationException, so this
                    // clause must come first for a disposed stream to escape unwrapped.
                    throw;
                }
                catch (InvalidOperationException ex)
                {
                    throw new HermesException(
                        $"{HermesException.SendExceptionMessageHeader}{HermesException.TransportOpenExceptionMessage}",
                        ex
                    );
                }
                catch (IOException ex)
                {
                    throw new HermesException(
                        $"{HermesException.SendExceptionMessageHeader}{HermesException.IOExceptionMessage}",
                        ex
                    );
                }
                catch (TimeoutException ex)
                {
                    throw new HermesException(
                        $"{HermesException.SendExceptionMessageHeader}{HermesException.TimeoutExceptionMessage}",
                        ex
                    );
                }
            }

            // The status is checked only after the lock is released.
            sendStatus.AssertSuccess();
        }

        public void Receive(IHermesBufferWrapper bufferWrapper)
        {
            ErpcStatus receiveStatus;
            lock (bufferWrapper)
            {
                try
                {
                    var stream = GetStream();
                    receiveStatus = IsReady ? DoReceive(bufferWrapper, stream) : ErpcStatus.kErpcStatus_ConnectionFailure;
                }
                catch (ObjectDisposedException)
                {
                    throw;
                }
                catch (InvalidOperationException ex)
                {
                    throw new HermesException(
                        $"{HermesException.ReceiveExceptionMessageHeader}{HermesException.TransportOpenExceptionMessage}",
                        ex
                    );
                }
                catch (IOException ex)
                {
                    throw new HermesException(
                        $"{HermesException.ReceiveExceptionMessageHeader}{HermesException.IOExceptionMessage}",
                        ex
                    );
                }
                catch (TimeoutException ex)
                {
                    throw new HermesException(
                        $"{HermesException.ReceiveExceptionMessageHeader}{HermesException.TimeoutExceptionMessage}",
                        ex
                    );
                }
            }

            receiveStatus.AssertSuccess();
        }
        #endregion

        /// <summary>
        /// Instantiates a new concrete instance.
        /// </summary>
        protected HermesTransport() { }

        /// <summary>
        /// Disposes resources allocated during construction and cleans up
        /// internal resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the transport, optionally disposing of managed resources.
        /// </summary>
        /// <param name="disposing">If true, managed resources should be cleaned
        /// up.  Otherwise, only native resources should be released.</param>
        protected virtual void Dispose(bool disposing) { }

        /// <summary>
        /// Only the first four header bytes are written by DoSend; the last two stay zero, and
        /// DoReceive reads all six but ignores them.
        /// </summary>
        const int headerBufferSize = 6;

        protected abstract bool IsReady
        {
            get;
        }

        protected int HeaderBufferSize => headerBufferSize;

        public virtual int Timeout
        {
            get
            {
                return GetStream().ReadTimeout;
            }
            set
            {
                var stream = GetStream();
                // One value governs both directions, while the getter reports only the read
                // timeout.
                stream.ReadTimeout = value;
                stream.WriteTimeout = value;
            }
        }

        protected abstract Stream GetStream();

        protected virtual ErpcStatus DoSend(IHermesBufferWrapper bufferWrapper, Stream stream)
        {
            ErpcStatus sendStatus;
            if (stream.CanWrite)
            {
                var headerBuffer = new byte[headerBufferSize];
                // The cursor counts the payload bytes, which are taken from the start of Buffer.
                var messageSize = bufferWrapper.Cursor;
                if (0 < messageSize)
                {
                    // For example, a cursor of 300 (0x12C) gives header bytes 2C 01 00 00 00 00.
                    headerBuffer[0] = (byte)(messageSize);
                    headerBuffer[1] = (byte)(messageSize >> 8);
                    headerBuffer[2] = (byte)(messageSize >> 16);
                    headerBuffer[3] = (byte)(messageSize >> 24);

                    // Header and payload are copied into one array so the frame goes out in a
                    // single Write call.
                    var buffer = new byte[headerBuffer.Length + (int)bufferWrapper.Cursor];
                    Array.Copy(headerBuffer, buffer, headerBuffer.Length);
                    Array.Copy(bufferWrapper.Buffer, 0, buffer, headerBuffer.Length, (int)bufferWrapper.Cursor);
                    stream.Write(buffer, 0, buffer.Length);
                    sendStatus = ErpcStatus.kErpcStatus_Success;
                }
                else
                {
                    // An empty message is refused with InvalidArgument and nothing is written.
                    sendStatus = ErpcStatus.kErpcStatus_InvalidArgument;
                }
            }
            else
            {
                sendStatus = ErpcStatus.kErpcStatus_SendFailed;
            }
            return sendStatus;
        }

        protected virtual ErpcStatus DoReceive(IHermesBufferWrapper bufferWrapper, Stream stream)
        {
            ErpcStatus receiveStatus;
            if (stream.CanRead)
            {
                var headerBuffer = new byte[headerBufferSize];
                ReadFromStream(stream, headerBuffer, headerBuffer.Length);

                // BitConverter uses the machine's byte order, which matches the sender's
                // lowest-byte-first layout only on little-endian hosts.
                uint messageSize = BitConverter.ToUInt32(headerBuffer, 0);
                if (0 < messageSize)
                {
                    // The wrapper is cleared before the size check, so its old contents are lost
                    // even when the payload is rejected.
                    bufferWrapper.Clear();

                    // When the size is rejected, the payload is read and discarded and
                    // BufferOverrun is returned.
                    if (bufferWrapper.SafeToAdvance(messageSize))
                    {
                        ReadFromStream(stream, bufferWrapper.Buffer, (int)messageSize);
                        receiveStatus = ErpcStatus.kErpcStatus_Success;
                    }
                    else
                    {
                        // The oversized payload is drained in chunks so that the stream stays
                        // positioned at the next frame. The scratch array is at least one byte
                        // long, even for an empty buffer. For example, with a 256-byte buffer and
                        // a 1000-byte message, the loop reads 256, 256, 256 and then 232 bytes.
                        var scratch = new byte[Math.Max(1, Math.Min(bufferWrapper.Buffer.Length, messageSize))];
                        for (long remaining = messageSize; remaining > 0; )
                        {
                            int chunk = (int)Math.Min(remaining, scratch.Length);
                            ReadFromStream(stream, scratch, chunk);
                            remaining -= chunk;
                        }
                        receiveStatus = ErpcStatus.kErpcStatus_BufferOverrun;
                    }
                }
                else
                {
                    // A header that announces zero bytes is reported as ExpectedReply, and the
                    // wrapper is left as it was.
                    receiveStatus = ErpcStatus.kErpcStatus_ExpectedReply;
                }
            }
            else
            {
                receiveStatus = ErpcStatus.kErpcStatus_ReceiveFailed;
            }
            return receiveStatus;
        }

        private void ReadFromStream(Stream stream, byte[] buffer, int count)
        {
            // Reading the property here calls GetStream again and picks up the stream's current
            // ReadTimeout on each call.
            int timeout = Timeout;

            if (timeout > 0)
            {
                // One stopwatch covers the whole read. Reads that return zero bytes do not end the
                // loop; only the deadline does. For example, with count 10 and only 4 bytes
                // arrived when the time runs out, a TimeoutException is thrown, and Receive wraps
                // it in a HermesException.
                var watch = Stopwatch.StartNew();
                int totalBytesRead = stream.Read(buffer, 0, count);
                while (totalBytesRead < count && watch.ElapsedMilliseconds < timeout)
                {
                    totalBytesRead += stream.Read(buffer, totalBytesRead, count - totalBytesRead);
                }
                if (totalBytesRead < count)
                {
                    throw new TimeoutException("The read operation timed out.");
                }
            }
            else
            {
                // With no positive timeout the loop has no time limit. It stops only when the
                // count is reached or a read returns zero bytes.
                int totalBytesRead = stream.Read(buffer, 0, count);
                while (totalBytesRead < count)
                {
                    int bytesRead = stream.Read(buffer, totalBytesRead, count - totalBytesRead);
                    if (bytesRead == 0 && totalBytesRead < count)
                    {
                        // EndOfStreamException derives from IOException, so Receive reports it
                        // with the I/O message.
                        throw new EndOfStreamException("The end of the stream was reached.");
                    }
                    totalBytesRead += bytesRead;
                }
            }
        }
    }
}
