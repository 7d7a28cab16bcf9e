/*
 * Defines what a data series exposes: labels, its values as a double array with a count, format
 * details, a settable sample rate, resolution and number format, and events for format changes,
 * resolution changes and count-update requests.
 */
using System;

namespace DortaTor.Vector.Common
{
    public interface DataVector
    {
        string DisplayName { get; }
        int DisplayIndex { get; }
        string SubIndex { get; }
        Double[] Data { get; }
        Double[] DataChunk(int start, int length);
        Int32 Count();
        string DataFormat { get; }
        Double SampleRate { get; set; }
        Int32 Resolution { get; set; }
        DataVectorNumberFormat NumberFormat { get; set; }
        event dDataVectorEvent NumberFormatChanged;
        event dDataVectorEvent ResolutionChanged;
        event dCountUpdateRequested CountUpdateRequested;
    }
}
