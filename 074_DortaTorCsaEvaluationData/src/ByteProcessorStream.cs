using System;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Numerics;
using DortaTor.Csa;

namespace DortaTor.Csa.Evaluation.Data
{
    /// <summary>
    /// This is a general stream implementation to take a stream of bytes and send them off to an IByteProcessor
    /// </summary>
    public class ByteProcessorStream : System.IO.Stream
    {
        private IByteProcessor byteProcessor;
        /// <summary>
        /// Checked on every Write so a long transfer can be stopped between blocks.
        /// </summary>
        private Func<bool> isCanceled;
        private long length;

        /// <summary>
        /// Constructor for the class
        /// </summary>
        /// <param name="byteProcessor"><see cref="IByteProcessor"/> that can accept bytes from a streaming operation </param>
        /// <param name="isCanceled">Cancellation token</param>
        public ByteProcessorStream(IByteProcessor byteProcessor, Func<bool> isCanceled)
        {
            byteProcessor.AssertNotNull("byteProcessor");
            isCanceled.AssertNotNull("isCanceled");
            this.byteProcessor = byteProcessor;
            this.isCanceled = isCanceled;
        }

        /// <summary>
        /// Denotes whether this <code>Stream</code> can be written - this should be <code>true</code> for 
        /// any usable object.
        /// </summary>
        public override bool CanWrite { get; } = true;

        /// <summary>
        /// Denotes whether this <code>Stream</code> can be read - this should be <code>false</code> for 
        /// reasonable implementations.
        /// </summary>
        public override bool CanRead { get; }

        /// <summary>
        /// Denotes whether this <code>Stream</code> suppots seeking - this should be <code>false</code> for 
        /// reasonable implementations.
        /// </summary>
        public override bool CanSeek { get; }

        /// <summary>
        /// The number of bytes that have passed through the stream to this point - this is not something that
        /// is usually important to know, but why not?
        /// </summary>
        public override long Length { get { return this.length; } }

        /// <summary>
        /// Get or set the position in the stream - in this implementation, it is always the length, and you
        /// can't seek or set.  If attempted, it throws a <see cref="NotSupportedException"/>.
        /// </summary>
        public override long Position 
        {
            // Position mirrors Length because the stream only ever appends.
            get { return this.Length; }
            set { throw new NotSupportedException("ByteProcessorStream does not support seeking!");  }
        }

        /// <summary>
        /// Does not do anything.
        /// </summary>
        public override void Flush()
        {
            // no-op
        }

        /// <summary>
        /// Not supported - write only!
        /// </summary>
        /// <param name="buffer">don't care</param>
        /// <param name="offset">don't care</param>
        /// <param name="count">don't care</param>
        /// <returns>Number of bytes read - in this class, it is never anything</returns>
        /// <exception cref="NotSupportedException">thrown if you call it with an excuse</exception>
        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("ByteProcessorStream does not support reading!");
        }

        /// <summary>
        /// Not supported!
        /// </summary>
        /// <param name="offset">don't care</param>
        /// <param name="origin">don't care</param>
        /// <returns>The position of the stream - not implemented (never returns)</returns>
        /// <exception cref="NotSupportedException">Thrown if you call it with an excuse</exception>
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new NotSupportedException("ByteProcessorStream does not support seeking!");
        }

        /// <summary>
        /// Not supported!
        /// </summary>
        /// <param name="value">don't care</param>
        /// <exception cref="NotSupportedException">Thrown if you call it with an excuse</exception>
        public override void SetLength(long value)
        {
            throw new NotSupportedException("ByteProcessorStream cannot alter its length!");
        }

        /// <summary>
        /// This is the live method - it writes the byte stream to the <see cref="IByteProcessor"/>
        /// </summary>
        /// <param name="buffer">Byte array write</param>
        /// <param name="offset">Position to start at...</param>
        /// <param name="count">... and the number to transfer</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            buffer.AssertNotNull("buffer");
            offset.AssertGreaterThanOrEqualTo(0, "offset");
            count.AssertGreaterThanOrEqualTo(0, "count");

            // Cancellation is reported as an IOException so that stream copy loops stop and pass
            // it on like any write error.
            if (this.isCanceled())
            {
                throw new System.IO.IOException("The streaming operation was cancelled!");
            }

            if (count == 0)
            {
                return;
            }

            // The processor takes whole arrays, so any slice is copied into an exactly sized array
            // first; for example offset 4 and count 10 on a 64-byte buffer gives a new 10-byte
            // array.
            if (offset != 0 || buffer.Length != count)
            {
                var newBuffer = ArrayExtensions.AllocateLargeArray<byte>(count);
                Array.Copy(buffer, offset, newBuffer, 0, count);
                buffer = newBuffer;
            }

            // When no copy is needed the caller's own array is handed over, so the caller should
            // not reuse it while the processor may still hold it.
            this.byteProcessor.ProcessData(buffer);

            // Counted only after the processor accepts the data, so a throwing processor leaves
            // Length unchanged.
            this.length += count;
        }

        /// <summary>
        /// Dispose the stream, releasing unmanaged resources.  We have neither managed nor unmanaged,
        /// but why not?
        /// </summary>
        /// <param name="disposing">Indicates whether we're being called from dispose</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // References are dropped, so a Write after Dispose fails with a null reference.
            this.byteProcessor = null;
            this.isCanceled = null;
        }
    }
}
