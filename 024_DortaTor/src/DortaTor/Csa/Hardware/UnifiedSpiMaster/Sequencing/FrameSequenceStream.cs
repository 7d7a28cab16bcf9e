/*
 * Presents a sequence of SPI frames as a read-only, forward-only byte stream of 16 bytes per
 * frame, asking the formatter to render each frame as it is read. Read writes whole frames
 * straight into the caller's buffer. When the requested count ends inside a frame, it renders that
 * frame into a private remainder buffer and keeps the unread tail for the next call. Length comes
 * from the frameCount given to the constructor, not from counting the enumerated frames, and
 * Position grows by the bytes each Read returns. Seeking, writing and changing the length all
 * throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Sequencing
{
    internal class FrameSequenceStream : Stream
    {
        public override bool CanRead { get; } = true;

        public FrameSequenceStream(IEnumerable<ISpiFrame> spiFrames, ISpiFrameFormatter formatter, long frameCount)
        {
            spiFrames.AssertNotNull(nameof(spiFrames));
            formatter.AssertNotNull(nameof(formatter));
            frameCount.AssertGreaterThanOrEqualTo(0L, nameof(frameCount));

            this.spiFramesIterator = spiFrames.GetEnumerator();
            this.formatter = formatter;
            // e.g. 3 frames give a Length of 48 bytes.
            this.length = frameCount * SpiFrameBase.FrameByteCount;
        }

        /// <summary>
        /// CanSeek and CanWrite have no initializer and so are always false.
        /// </summary>
        public override bool CanSeek { get; }

        public override bool CanWrite { get; }

        public override long Length => this.length;

        public override long Position
        {
            get { return this.position; }
            set { throw new NotSupportedException($"{nameof(FrameSequenceStream)} does not support seeking!"); }
        }

        public override void Flush() {}

        /// <summary>
        /// Trace with count 40 and no remainder: two frames are written whole (32 bytes), and the
        /// last 8 bytes come from a third frame rendered into remainder. remainderOffset becomes 8
        /// and 40 is returned. A following Read of 5 copies remainder bytes 8..12 and returns at
        /// the first end condition.
        /// </summary>
        public override int Read(Byte[] buffer, int offset, int count)
        {
            buffer.AssertNotNull(nameof(buffer));
            offset.AssertGreaterThanOrEqualTo(0, nameof(offset));
            count.AssertGreaterThanOrEqualTo(0, nameof(count));

            int totalRead = 0;

            // Any remaining bytes from a previous read? Process them first...
            if (this.remainder != null)
            {
                // Fill remainder into target buffer...
                int remLength = Math.Min(this.remainder.Length - this.remainderOffset, count);
                Array.Copy(this.remainder, this.remainderOffset, buffer, offset, remLength);

                this.remainderOffset += remLength;
                offset += remLength; count -= remLength;
                totalRead = remLength;

                // Remainder finished?
                this.remainder = this.remainderOffset == this.remainder.Length ? null : this.remainder;
            }

            // End condition 1: Target buffer full...
            if (count == 0)
            {
                this.position += totalRead;
                return totalRead;
            }

            // Only whole frames are rendered into the caller's buffer, so the formatter, which
            // writes all 16 bytes of a frame, never writes past offset + count.
            int framesToProcess = count / SpiFrameBase.FrameByteCount;
            for (int i = 0; i < framesToProcess; i++)
            {
                // End condition 2: No frames left for processing...
                if (!this.spiFramesIterator.MoveNext())
                {
                    // i counts the frames already written in this loop. Returning fewer bytes than
                    // asked, and 0 once everything is consumed, is how the stream signals its end.
                    totalRead += i * SpiFrameBase.FrameByteCount;
                    this.position += totalRead;
                    return totalRead;
                }

                ISpiFrame frame = this.spiFramesIterator.Current;
                this.formatter.ToBytes(frame, buffer, offset, out int _);
                offset += SpiFrameBase.FrameByteCount;
            }

            // What is left after the whole frames is under 16 bytes and must come from a partly
            // read frame.
            count %= SpiFrameBase.FrameByteCount;
            totalRead += framesToProcess * SpiFrameBase.FrameByteCount;

            // Remaining bytes to be processed from frame?
            if (count > 0 && this.spiFramesIterator.MoveNext())
            {
                // Write frame to separate buffer and copy extracted bytes to target buffer...
                this.remainder = new Byte[SpiFrameBase.FrameByteCount];

                ISpiFrame frame = this.spiFramesIterator.Current;
                this.formatter.ToBytes(frame, this.remainder, 0, out int _);
                Array.Copy(this.remainder, 0, buffer, offset, count);

                totalRead += count;
                // The next Read resumes copying from this offset into remainder.
                this.remainderOffset = count;
            }

            // End condition 3: Remainder (if any) is stored in internal buffer...
            this.position += totalRead;
            return totalRead;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException($"{nameof(FrameSequenceStream)} does not support seeking!");
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException($"{nameof(FrameSequenceStream)} cannot alter its length!");
        }

        public override void Write(Byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException($"{nameof(FrameSequenceStream)} does not support reading!");
        }

        /// <summary>
        /// The base dispose runs first, then the frame enumerator is disposed and the references
        /// are dropped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            this.spiFramesIterator?.Dispose();
            this.spiFramesIterator = null;
            this.formatter = null;
        }

        private IEnumerator<ISpiFrame> spiFramesIterator;
        private ISpiFrameFormatter formatter;
        private Byte[] remainder;
        private int remainderOffset;
        private long length, position;
    }
}
