/*
 * Presents a slice of a shared byte array, given by offset and count, as demuxed data. The slice
 * is either written to a stream or copied to the start of a destination array. ByteCount reports
 * the slice length, not the array length.
 */
using System;
using System.IO;

using DortaTor.Csa.Remoting;

namespace DortaTor.Csa.Evaluation.Data
{
    public class Splitter : IDemuxer
    {
        private readonly long offset;
        private readonly long count;
        private readonly byte[] muxed;

        public Splitter(long offset, long count, byte[] muxed)
        {
            this.offset = offset;
            this.count = count;
            this.muxed = muxed;
            // Equals count, so callers can size a destination array before calling GetData.
            ByteCount = count;
        }

        public long ByteCount { get; private set; }

        public void GetData(Stream demuxed)
        {
            demuxed.AssertNotNull("demuxed");

            // Below int.MaxValue elements, offset and count can be cast to int for the int-based
            // Stream.Write overload. Larger arrays take a long-indexed path through a 64 KiB
            // buffer.
            if (muxed.Length < int.MaxValue)
            {
                demuxed.Write(muxed, (int)offset, (int)count);
            } 
            else 
            {
                byte[] buffer = new byte[65536];
                int bytesToWrite = 0;
                long totalBytesWritten = 0;

                while (totalBytesWritten < count) 
                {
                    bytesToWrite = (int)Math.Min(buffer.Length,
                        count - (totalBytesWritten + buffer.Length));

                    Array.Copy(muxed,
                        offset + totalBytesWritten, buffer, 0L,
                        bytesToWrite);
                    
                    demuxed.Write(buffer, 0, bytesToWrite);
                    totalBytesWritten += buffer.Length;
                }
            }
        }

        /// <summary>
        /// Gets all data from the muxed array and copies that to
        /// the demuxed array.
        /// </summary>
        public void GetData(byte[] demuxed)
        {
            demuxed.AssertNotNull("demuxed");
            
            if (muxed.Length < int.MaxValue)
            {
                // The destination must hold at least count bytes from index 0. BlockCopy throws
                // otherwise.
                Buffer.BlockCopy(muxed, (int)offset, demuxed, 0, (int)count);
            } 
            else 
            {
                Array.Copy(muxed, offset, demuxed, 0L, count);
            }
        }
    }
}
