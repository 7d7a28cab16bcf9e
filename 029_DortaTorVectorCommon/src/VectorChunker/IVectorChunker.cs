/*
 * Declares a reader that is set up with a chunk size and an optional number of extension samples,
 * and that returns double arrays from GetChunk and has a Close method. SampleModifier maps an int
 * and a double to a double.
 */
using System;

namespace DortaTor.Vector.Common.VectorChunker
{
    public interface IVectorChunker
    {
        void Init(int chunkSize);
        void Init(int chunkSize, int numSamplesExtend);
        void Close();

        double[] GetChunk();

        // Class Properties
        double PadValue { get; set; }
        int ChunkSize   { get; }
        int NumSamples  { get; }
        int NumSamplesRead { get; }
        int NumSamplesExtended { get; }
        int SampleResolution   { get; }

        Func<int, double, double> SampleModifier { get; set; }
    }
}
