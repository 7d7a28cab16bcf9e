using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing;
using System.IO;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Sequencing
{
    /// <summary>
    /// Class representing a single SpiFrameSequence, which is a collection of SpiFrames and their associated bytecode.
    /// </summary>
    public class SpiFrameSequence : ISpiFrameSequence<SpiFrameSequence>
    {
        /// <summary>
        /// Set once by the protected Dispose, after which the fields are null and the sequence can
        /// no longer produce a stream.
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// Instantiates a new SpiFrameSequence with a default configuration and formatter.
        /// </summary>
        public SpiFrameSequence()
            : this(new SpiSequenceConfiguration(), new SpiFrameFormatter())
        {
        }
        /// <summary>
        /// Frames are chained lazily with Concat, so the enumerables passed to AddFrames are only
        /// walked when a stream is read; changing them before then changes the bytecode.
        /// </summary>
        private IEnumerable<ISpiFrame> spiFrames = Enumerable.Empty<ISpiFrame>();
        /// <summary>
        /// Tracked separately because the lazy frame chain cannot be counted without enumerating
        /// it; it is only as accurate as the counts given to AddFrames.
        /// </summary>
        private long frameCount = 0L;

        /// <summary>
        /// Instantiates a new SpiFrameSequence.
        /// </summary>
        /// <param name="configuration">The configuration associated with this sequence (i.e. looping, timing, etc).</param>
        /// <param name="formatter">The formatter to use to construct the bytecode for the SPI frames.</param>
        public SpiFrameSequence(ISpiSequenceConfiguration configuration, ISpiFrameFormatter formatter)
        {
            // Both checks run before either property is set, so a failed check leaves no
            // half-built sequence.
            configuration.AssertNotNull(nameof(configuration));
            formatter.AssertNotNull(nameof(formatter));

            this.Configuration = configuration;
            this.FrameFormatter = formatter;
        }

        /// <summary>
        /// Gets the <see cref="ISpiSequenceConfiguration" /> of this sequence.
        /// </summary>
        public ISpiSequenceConfiguration Configuration { get; private set; }

        /// <summary>
        /// Gets the <see cref="ISpiFrameFormatter" /> used to create the bytecode for this sequence.
        /// </summary>
        public ISpiFrameFormatter FrameFormatter { get; private set; }

        /// <summary>
        /// Gets the number of bytes in the byte code sequence.
        /// </summary>
        public long ByteCount => frameCount * 16L;

        /// <summary>
        /// Adds the provided spi frames to the sequence.
        /// </summary>
        /// <param name="spiFrames">The spi frames to add to the sequence.</param>
        /// <param name="count">Thee count of the number of frames to add to the sequence.</param>
        public SpiFrameSequence AddFrames(IEnumerable<ISpiFrame> spiFrames, long count)
        {
            // The count is trusted as given, so a count that differs from the real number of
            // frames makes ByteCount and the stream length disagree with the frames.
            spiFrames.AssertNotNull(nameof(spiFrames));

            // Each call adds another Concat layer, so many small additions make a deep enumerator
            // chain.
            this.spiFrames = this.spiFrames.Concat(spiFrames);
            frameCount += count;
            return this;
        }

        /// <summary>
        /// Clears the spi frames from the sequence.
        /// </summary>
        public void Clear()
        {
            // Only the chain is dropped; the enumerables added earlier are not touched.
            this.spiFrames = Enumerable.Empty<ISpiFrame>();
            frameCount = 0L;
        }

        /// <summary>
        /// Copies the frame sequence data into the provided target buffer, starting at the specified offset from the beginning of the spi frame sequence.
        /// </summary>
        /// <param name="target">The destination buffer to contain the frame sequence data.</param>
        /// <param name="offset">The offset into the frame sequence data where data copying shall begin.</param>
        public void CopyTo(byte[] target, long offset)
        {
            target.AssertNotNull(nameof(target));
            offset.AssertGreaterThanOrEqualTo(0L, nameof(offset));
            // Offset is later cast to int for Stream.Read, so it must fit in Int32.
            offset.AssertLessThanOrEqualTo(Int32.MaxValue, nameof(offset));

            // For example, 3 frames need 48 bytes, so a 64-byte target accepts offsets 0 to 16
            // only.
            if (target.Length - offset < this.ByteCount)
            {
                throw new ArgumentException("The buffer target is not large enough!", nameof(target));
            }

            using (var stream = GetStream())
            {
                // Asks for the rest of the target rather than ByteCount, so how many bytes land
                // depends on how much the stream yields; the return value of Read is not checked.
                stream.Read(target, (int)offset, (int)Math.Max(0, target.Length - offset));
            }
        }

        /// <summary>
        /// Gets a stream containing the contents of the frame sequence.
        /// </summary>
        /// <returns>A stream containing the contents of the frame sequence.</returns>
        public Stream GetStream()
        {
            // A new stream is built on each call from the current frames, formatter and count, so
            // later AddFrames calls do not affect a stream already returned.
            return new FrameSequenceStream(this.spiFrames, this.FrameFormatter, this.frameCount);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes this object and all references.
        /// </summary>
        /// <param name="disposing">
        /// If <c>true</c>, the fields in this class have been cleaned up properly.
        /// Otherwise they still need to be cleaned.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    // References are nulled so the frames and formatter can be collected even if
                    // this object is still referenced.
                    this.Configuration = null;
                    this.FrameFormatter = null;
                    this.spiFrames = null;
                    this.frameCount = 0L;
                }

                this.isDisposed = true;
            }
        }
    }
}
