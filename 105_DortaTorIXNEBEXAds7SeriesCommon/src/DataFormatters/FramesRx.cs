/*
 * Wraps a formatter that returns one byte array per lane and builds frames of F times L octets.
 * Each frame holds F consecutive octets from lane 0, then the octets at the same offsets from lane
 * 1, and so on for every lane. The parameters are read from the wrapped formatter on every access.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
// ReSharper disable once CheckNamespace

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{
    public class FramesRx : IJesd204DataFormatter
    {
        private IJesd204DataFormatter jesd204DataFormatterRx;
        public FramesRx(IJesd204DataFormatter jesd204DataFormatterRx)
        {
            this.jesd204DataFormatterRx = jesd204DataFormatterRx;
        }

        public string Description { get { return jesd204DataFormatterRx.Description + ", I'm a FramesRx"; } }

        public IJesd204Params Jesd204Params
        {
            get
            {
                return jesd204DataFormatterRx.Jesd204Params;
            }
        }

        public object FormatData()
        {
            byte[][] input = (byte[][])jesd204DataFormatterRx.FormatData();
            byte sampleSize = Jesd204Params.F;
            byte numLanes = Jesd204Params.L;            // L
            // Every lane is indexed as if it had the same length as lane 0.
            int numSamples = input[0].Length;
            // The L factors cancel, so this is lane length divided by F with any remainder
            // dropped. For example, 8-byte lanes with F = 2 and L = 2 give 4 frames of 4 octets,
            // the first being lane0[0..1] followed by lane1[0..1].
            int numOutputFrames = numSamples * numLanes / (sampleSize * numLanes);

            byte[][] output = new byte[numOutputFrames][];
            int inputIndex = 0; // index into input array
            for (int outputFrameIndex = 0; outputFrameIndex < numOutputFrames; outputFrameIndex++)
            {
                output[outputFrameIndex] = new byte[sampleSize * numLanes];
                int outputLaneIndex = 0;
                for (int l = 0; l < numLanes; l++)
                {
                    for (int s = 0; s < sampleSize; s++)
                    {
                        output[outputFrameIndex][outputLaneIndex] = input[l][inputIndex + s];
                        outputLaneIndex++;
                    }
                }
                inputIndex += sampleSize;
            }

            return output;
        }
    }
}
