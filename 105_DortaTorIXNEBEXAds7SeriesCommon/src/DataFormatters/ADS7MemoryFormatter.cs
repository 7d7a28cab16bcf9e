/*
 * Packs the byte arrays of one or more framers, each holding several lanes, into one flat buffer.
 * The packing interleaves 4-byte groups: for each group offset it walks every framer in list order
 * and every lane within that framer, taking four bytes from each before moving to the next offset.
 * Lanes shorter than the aligned length are padded with zeros.
 */
using System;
using System.Collections.Generic;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{
    public class ADS7MemoryFormatter
    {
        private List<byte[][]> framerLaneArrays;

        public ADS7MemoryFormatter(List<byte[][]> framerLaneArrays)
        {
            this.framerLaneArrays = framerLaneArrays;
        }

        /// <summary>
        /// The first lane of the first framer sets the length used for every lane, so an empty list
        /// throws from the list indexer. A first lane of 6 bytes gives an aligned length of 8.
        /// </summary>
        public byte[] FormatData()
        {
            // sample length rounded up to the next multiple of 4.
            int alignmentLength = (int)Math.Ceiling((double)(framerLaneArrays[0][0].Length) / 4.0f) * 4;

            Int32 totalAddressOffset = 0;
            foreach (byte[][] framerLaneArray in framerLaneArrays)
            {
                // The output size is lane count times aligned length, summed over framers. For
                // example, two framers of two lanes each with an aligned length of 8 give 16 + 16
                // = 32 bytes.
                totalAddressOffset += (framerLaneArray.Length * alignmentLength);
            }

            byte[] output = new byte[totalAddressOffset];
            Int32 localOutputIndex = 0;
            for (int sampleIndex = 0; sampleIndex < alignmentLength; sampleIndex += 4)
            {
                // first get adjacent samples from framer0 LaneLinkIndex 0 thru n
                foreach (byte[][] framerLaneArray in framerLaneArrays)
                {
                    for (int laneIndex = 0; laneIndex < framerLaneArray.Length; laneIndex++)
                    {
                        for (int i = 0; i < 4 && sampleIndex + i < alignmentLength; ++i)
                        {
                            // Offsets past a lane's own length are written as 0x00, and offsets at
                            // or beyond the aligned length are never read, so a longer lane is cut
                            // to the aligned length.
                            if (sampleIndex + i < framerLaneArray[laneIndex].Length)
                            {
                                output[localOutputIndex] = framerLaneArray[laneIndex][sampleIndex + i];
                            }
                            else
                            {
                                output[localOutputIndex] = 0x00;
                            }
                            localOutputIndex++;
                        }
                    }
                }
            }
            return output;
        }
    }
}
