/*
 * Wraps another formatter whose FormatData returns a flat octet array and splits that array into
 * consecutive frames of F octets each. F comes from the JESD204 parameters of the wrapped
 * formatter.
 */
using System;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
// ReSharper disable once CheckNamespace

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{
    public class Frames : IJesd204DataFormatter
    {
        private IJesd204DataFormatter jesd204DataFormatter;
        public Frames(IJesd204DataFormatter jesd204DataFormatter)
        {
            this.jesd204DataFormatter = jesd204DataFormatter;
            // The parameter object is fetched from the wrapped formatter once, here. Later
            // FormatData calls use this stored reference.
            this.Jesd204Params = jesd204DataFormatter.Jesd204Params;
        }

        public string Description { get { return jesd204DataFormatter.Description + ", I'm a Frames"; } }

        public IJesd204Params Jesd204Params { get; private set; }

        public object FormatData()
        {
            byte[] input = (byte[])jesd204DataFormatter.FormatData();
            byte sampleSize = Jesd204Params.F;
            // The input length must divide evenly by F. For example, 10 octets with F = 4 leave a
            // remainder of 2, so the message reports that 2 octets of padding are needed.
            if ((input.Length % sampleSize) != 0)
            {
                throw new ArgumentException("Octet array length must be a multiple of F. Requires padding of "+(sampleSize-(input.Length % sampleSize)).ToString()+" octets");
            }

            int numFrames = input.Length / sampleSize;
            int inputIndex = 0; // index into input array
            byte[][] output = new byte[numFrames][]; 
            for (int f = 0; f < numFrames; f++)
            {
                output[f] = new byte[sampleSize];
                for (int s = 0; s < sampleSize; s++)
                {
                    output[f][s] = input[inputIndex];
                    inputIndex++;
                }
            }

            return output;
        }
    }
}
