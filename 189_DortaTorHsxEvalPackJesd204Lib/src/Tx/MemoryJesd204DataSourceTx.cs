/*
 * Serves transmit data already held in memory as a list of links, each holding one octet array per
 * lane. Every lane has its own read cursor in linkLaneOffset. Read and the GetLaneOctets helpers
 * copy from a lane starting at its cursor and then advance it, so each call continues where the
 * last one stopped. Link count, lanes per link and the maximum block size come from the first link
 * and its first lane. The layout setters accept only matching values, except the block size, which
 * may shrink.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.HsxEvalPack.Jesd204Lib.Tx
{
    public class MemoryJesd204DataSourceTx : IJesd204DataSourceTx
    {
        /// <summary>
        /// Indexed as [link][lane], where each inner array is one lane's whole octet stream.
        /// </summary>
        List<byte[][]> linkLaneOctets;
        /// <summary>
        /// Holds the next octet to read for each lane, in the same [link][lane] shape, and starts
        /// at 0.
        /// </summary>
        List<uint[]> linkLaneOffset;
        int defaultReadSize;

        int outRecNumLinks;
        int outRecNumLanesPerLink;
        int outRecLaneBlockSize;
        int minOutRecLaneBlockSize;
        int maxOutRecLaneBlockSize;

        public MemoryJesd204DataSourceTx(List<byte[][]> linkLaneOctets)
        {
            this.linkLaneOctets = linkLaneOctets;

            linkLaneOffset = new List<uint[]>();
            for (int i = 0; i < linkLaneOctets.Count; i++)
            {
                // Every link gets as many cursors as the first link has lanes.
                linkLaneOffset.Add(new uint[linkLaneOctets[0].Length]);
            }

            defaultReadSize = 1;

            outRecNumLinks = this.linkLaneOctets.Count();
            outRecNumLanesPerLink = this.linkLaneOctets[0].Length;
            // The block size defaults to the full length of the first lane.
            outRecLaneBlockSize = this.linkLaneOctets[0][0].Length;

            minOutRecLaneBlockSize = 1;
            maxOutRecLaneBlockSize = this.linkLaneOctets[0][0].Length;
        }

        public int NumLinks
        {
            get
            {
                return outRecNumLinks;
            }
            set
            {
                // The setter only validates: a different value throws, and a matching value
                // changes nothing.
                if (value != outRecNumLinks)
                {
                    throw new ArgumentException("Input and output link count must be equal for this data source");
                }
            }
        }

        public int NumLanesPerLink
        {
            get
            {
                return outRecNumLanesPerLink;
            }
            set
            {

                if (value != outRecNumLanesPerLink)
                {
                    throw new ArgumentException("Input and output lane count must be equal for this data source");
                }
            }
        }

        public int LaneBlkSize
        {
            get
            {
                return outRecLaneBlockSize;
            }

            // Accepts values from 1 up to the first lane's length, giving the number of octets
            // each lane adds to every record.
            set
            {
                if (value < minOutRecLaneBlockSize)
                {
                    throw new ArgumentException(String.Format("Output lane block size must be >= the min size of {0}bytes.", minOutRecLaneBlockSize));
                }

                if (value > maxOutRecLaneBlockSize)
                {
                    throw new ArgumentException(String.Format("Output lane block size must be <= the max size of {0}bytes.", maxOutRecLaneBlockSize));
                }

                outRecLaneBlockSize = value;
            }
        }

        public int RecordByteLen
        {
            // The number of octets one record fills: 2 links, 4 lanes and a block of 256 give
            // 2048.
            get { return NumLinks * NumLanesPerLink * LaneBlkSize; }
        }

        public uint TotalOctets
        {
            get
            {
                // Sums the full lane lengths, whatever the cursors' positions.
                uint numOctets = 0;
                foreach (byte[][] link in linkLaneOctets)
                {
                    foreach (byte[] lane in link)
                    {
                        numOctets += (uint)lane.Length;
                    }
                }
                return numOctets;
            }
        }

        /// <summary>
        /// Copies count records into buffer and returns the octets written, which is count times
        /// RecordByteLen. Each record holds one block per lane in link-major order: with 2 links, 2
        /// lanes and a block of 4, a record is link0lane0, link0lane1, link1lane0, link1lane1,
        /// which is 16 octets.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (count < 1) throw new ArgumentException("Read record count must be > 0");

            // bufWriteInc is the block size. offset is counted in blocks, so offset 3 with a block
            // of 4 starts writing at byte 12.
            int bufWriteInc = outRecLaneBlockSize;
            int bytesRead = 0;
            // Writes per the following format:
            // buffer: [[link0lane0block][link0lane1block][link1lane0block][link1lane1block],[link0lane0block]...]
            // lane byteSize: [[reclane0][link0lane1]],[link0lane0]..]
            int bufStartOffset = offset * outRecLaneBlockSize; // buffer start offset in bytes

            // Counts the blocks written across all records, so each block lands right after the
            // previous one.
            int blockNumPerLane = 0;
            for (int rec = 0; rec < count; rec++)
            {
                for (int link = 0; link < outRecNumLinks; link++)
                {
                    for (int lane = 0; lane < outRecNumLanesPerLink; lane++)
                    {
                        // Throws when a lane has less than a full block left past its cursor.
                        // Blocks copied earlier in the same call stay in the buffer, and their
                        // cursors stay advanced.
                        if (bufWriteInc + linkLaneOffset[link][lane] > GetLaneLength(link, lane))
                        {
                            throw new Exception("Trying to read beyond end of buffer.");
                        }
                        Array.Copy(
                            GetLaneOctets(
                                link,
                                lane,
                                bufWriteInc), //bufWriteInc # of bytes bufWriteInc # of times 
                            0,
                            buffer,
                            bufStartOffset + (blockNumPerLane * bufWriteInc),
                            bufWriteInc);
                        bytesRead += bufWriteInc;
                        blockNumPerLane++;
                    }
                }
            }

            return bytesRead;
        }

        internal IEnumerable<byte[][]> Links { get { return linkLaneOctets; } }

        /// <summary>
        /// Flattens all lanes into one list, with link 0's lanes first.
        /// </summary>
        internal IEnumerable<byte[]> Lanes
        {
            get
            {
                List<byte[]> lanes = new List<byte[]>();

                foreach (byte[][] link in linkLaneOctets)
                {
                    lanes.AddRange(link);
                }
                return lanes;
            }
        }

        internal uint GetLaneLength(int link, int lane)
        {
            return (uint)linkLaneOctets[link][lane].Length;
        }

        internal byte[] GetLaneOctets(int link, int lane)
        {
           // Reads defaultReadSize octets, which is 1.
           return GetLaneOctets(link, lane, defaultReadSize);
        }

        internal byte[] GetLaneOctets(int link, int lane, int numOctets)
        {
            uint offset = linkLaneOffset[link][lane];
            byte[] octets = new byte[numOctets];
            // Array.Copy throws if fewer than numOctets remain past the cursor, and the cursor is
            // not advanced in that case.
            Array.Copy(linkLaneOctets[link][lane], offset, octets, 0, numOctets);
            linkLaneOffset[link][lane] += (uint)octets.Length;
            return octets;
        }

        internal byte[] GetLaneOctets(int link, int lane, int offset, int numOctets)
        {
            // Moves the cursor to offset first, so later reads continue from offset + numOctets.
            linkLaneOffset[link][lane] = (uint)offset;
            return GetLaneOctets(link, lane, numOctets);
        }
    }
}
