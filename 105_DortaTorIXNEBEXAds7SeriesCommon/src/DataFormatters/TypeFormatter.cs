/*
 * Starts a formatter chain. The constructor copies a channel-by-sample matrix into a new
 * ushort[][], and FormatData hands back that same array on every call for the next formatter to
 * consume.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using System;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{
    public class TypeFormatter : IJesd204DataFormatter
    {
        private ushort[][] typedData;

        public TypeFormatter(IJesd204Params jesd204Params, double[][] vector)
        {
            this.Jesd204Params = jesd204Params;
            var numberOfChannels = vector.GetLength(0);
            // Each copied row takes the first row's length.
            var framesPerChannel = vector[0].Length;
            this.typedData = new ushort[numberOfChannels][];

            for (int i = 0; i < numberOfChannels; i++)
            {
                typedData[i] = new ushort[framesPerChannel];
                for (int j = 0; j < framesPerChannel; j++)
                {
                    // Math.Round sends midpoints to the even neighbour, so 2.5 becomes 2 and 3.5
                    // becomes 4 before the cast to ushort.
                    typedData[i][j] = (UInt16)Math.Round(vector[i][j]);
                }
            }
        }

        public TypeFormatter(IJesd204Params jesd204Params, UInt16[][] vector)
        {
            this.Jesd204Params = jesd204Params;
            var numberOfChannels = vector.GetLength(0);
            var framesPerChannel = vector[0].Length;
            this.typedData = new ushort[numberOfChannels][];

            for (int i = 0; i < numberOfChannels; i++)
            {
                typedData[i] = new ushort[framesPerChannel];
                for (int j = 0; j < framesPerChannel; j++)
                {
                    typedData[i][j] = vector[i][j];
                }
            }
        }

        public string Description
        {
            get
            {
                // There is no inner formatter, so unlike the wrapping formatters this does not
                // prefix another description.
                return "I'm a TypeFormatter";
            }
        }

        public IJesd204Params Jesd204Params { get; }

        public object FormatData()
        {
            // Returns the stored array itself, so changes a caller makes to it are seen by later
            // calls.
            return typedData;
        }
    }
}
