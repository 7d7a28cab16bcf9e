using System;
using System.IO;
using System.Linq;

using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Numerics;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Data
{
    /// <summary>
    /// Class to deinterleave blocks of muxed data into a consolidated stream of
    /// contiguous bytes.
    /// </summary>
    public class Deinterleaver : IDemuxer
    {
        // Parameters
        private readonly int offset;
        /// <summary>
        /// Each stride is the distance in bytes from one read to the next. The list is cycled, and
        /// count bytes are copied at every step.
        /// </summary>
        private readonly int[] strides;
        private readonly int count;
        private readonly byte[] muxed;

        /// <summary>
        /// Assumptions: muxed and (4D_PT_CNT) are 0-based offsets in "countable" AD7768 item sizes, i.e. 3 bytes, 4 bytes
        /// 
        /// From AN-1399, et al:
        /// - The 4D_PT_CNT represents the count of 4-words (16 bytes) from the start of the current Event Block to where the
        ///   first word of the spill is for that Event block.
        ///   
        ///     - Example for SPI: A 0-based offset into the INTL_MUXED data when 4kSPS was being streamed was MISO_DATA_L1[1286:1284],
        ///       where the SAMPLE_CNT = 105140, and the first word of the spill ready to be pulled was MISO_DATA_H1[1364:1357].
        ///       Therefore the first pull would have to start at index 1286/4 = 321 since we're dealing with 4-word blocks and ignore
        ///       the remainder.  Since the first "good" data starts at MISO_DATA_H1[1364:1357], we need an additional offset of 
        ///       1364 - 1286 = 78 to skip the junk data.
        /// </summary>
        public Deinterleaver(int offset, IEnumerable<int> strides, int count, byte[] muxed)
        {
            offset.AssertGreaterThanOrEqualTo(0, nameof(offset));
            strides.AssertNotNull(nameof(strides));
            count.AssertGreaterThan(0, nameof(count));
            // strides is materialised once so that the sums and loops below do not enumerate the
            // caller's sequence again.
            muxed.AssertNotNull("interleaved");

            this.offset = offset;
            this.strides = strides.ToArray();
            this.count = count;
            this.muxed = muxed;

            // Make sure all strides are greater than 0.
            this.strides.ForEach(s =>
                {
                    if (s <= 0)
                    {
                        throw new ArgumentOutOfRangeException(nameof(strides), "All strides must be greater than 0!");
                    }
                });

            // Calculate the byte count.
            var numSamples = this.count * this.strides.Length;
            // Each whole cycle over all strides covers sumStride bytes of input and yields count
            // times the number of strides bytes of output. For example offset 0, strides {8, 8},
            // count 4 and 20 input bytes give 1 full cycle, which is 8 bytes.
            var sumStride = strides.Sum(s => s);
            ByteCount = ((muxed.Length - (long)offset) / sumStride) * numSamples;
            // Bytes left after the whole cycles can still hold partial reads, one stride at a
            // time, while count bytes remain. In the example above, the 4 leftover bytes add one
            // more read, so the total is 12.
            var leftOverBytes = (muxed.Length - offset) % sumStride;
            foreach (var stride in strides)
            {
                if (leftOverBytes < count)
                {
                    break;
                }

                ByteCount += count;
                leftOverBytes -= stride;
            }
        }

        /// <summary>
        /// Gets the number of bytes or units to write to the provided buffers.
        /// </summary>
        public long ByteCount { get; private set; }

        /// <summary>
        /// Writes demultiplexed data to an output stream.
        /// </summary>
        public void GetData(Stream demuxed)
        {
            var i = offset;

            if (strides.Length > 1)
            {
                // Demultiplex data interleaved in various strides.
                var count = 0;
                // The output is limited by ByteCount, not by the length of the input, so reads
                // beyond the last whole or partial cycle never happen.
                while (count < ByteCount)
                {
                    foreach (var stride in strides)
                    {
                        // This check inside the loop stops partway through a cycle when the total
                        // falls within that cycle.
                        if (count >= ByteCount)
                        {
                            break;
                        }

                        demuxed.Write(muxed, i, this.count);
                        i += stride;
                        count += this.count;
                    }
                }
            }
            else
            {
                // Demultiplex data interleaved in a single stride.
                var stride = strides[0];
                var count = 0;
                while (count < ByteCount)
                {
                    demuxed.Write(muxed, i, this.count);
                    count += this.count;
                    i += stride;
                }
            }
        }

        /// <summary>
        /// Writes demultiplexed data to a destination byte array.
        /// </summary>
        public void GetData(byte[] demuxed)
        {
            // The stream writes in place into the caller's array, so the array must hold at least
            // ByteCount bytes or the write throws.
            GetData(new MemoryStream(demuxed, writable: true));
        }
    }
}
