/*
 * Splits a raw capture buffer into L lane arrays by dealing out 4-byte groups in turn. Bytes 0 to
 * 3 go to lane 0, the next four go to lane 1, and after the last lane the next group returns to
 * lane 0 at the following offset.
 */
using System;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{
    public class LaneConverterRx : IJesd204DataFormatter
    {
        private byte[] rawCaptureData;

        public LaneConverterRx(IJesd204Params jesd204Params, byte[] rawCaptureData)
        {
            this.Jesd204Params = jesd204Params;
            this.rawCaptureData = rawCaptureData;
        }

        public string Description { get { return GetInfo(); } }

        public IJesd204Params Jesd204Params { get; private set; }

        private string GetInfo()
        {
            return "I'm a LaneConverterRx";
        }

        public object FormatData()
        {
            byte numLanes = Jesd204Params.L;

            // Each lane gets the raw length divided by 4L, rounded up, times 4 bytes. For example,
            // 20 raw bytes over 2 lanes give 12 bytes per lane: lane 0 receives three data groups,
            // and lane 1 receives two data groups plus one zero group.
            var outputArraySize = (uint)(Math.Ceiling((double)rawCaptureData.Length / 4 / numLanes) * 4);
            byte[][] outputArray = new byte[numLanes][];
            for (int i = 0; i < numLanes; ++i) outputArray[i] = new byte[outputArraySize];

            int outputArraySubIndex = 0;
            for (int rawSampleGroupIndex = 0; rawSampleGroupIndex < rawCaptureData.Length; )
            {
                for (int laneIndex = 0; laneIndex < numLanes; ++laneIndex)
                {
                    // When the raw data runs out partway through a pass, the rest of that pass is
                    // filled with 0x00, which keeps all lanes the same length. An empty buffer
                    // yields L empty arrays because the loop never runs.
                    outputArray[laneIndex][outputArraySubIndex] = (rawSampleGroupIndex < rawCaptureData.Length) ? rawCaptureData[rawSampleGroupIndex++] : (byte)0x00;
                    outputArray[laneIndex][outputArraySubIndex + 1] = (rawSampleGroupIndex < rawCaptureData.Length) ? rawCaptureData[rawSampleGroupIndex++] : (byte)0x00;
                    outputArray[laneIndex][outputArraySubIndex + 2] = (rawSampleGroupIndex < rawCaptureData.Length) ? rawCaptureData[rawSampleGroupIndex++] : (byte)0x00;
                    outputArray[laneIndex][outputArraySubIndex + 3] = (rawSampleGroupIndex < rawCaptureData.Length) ? rawCaptureData[rawSampleGroupIndex++] : (byte)0x00;
                }
                outputArraySubIndex += 4;
            }
            return outputArray;
        }
    }
}
