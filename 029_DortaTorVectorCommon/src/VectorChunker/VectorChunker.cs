/*
 * Base for chunked readers that turn a source into doubles, ChunkSize samples per GetChunk call.
 * Subclasses call ClassInit to set the source and length. Init sets the chunk size and an extended
 * length that may not be below it. GetChunk then fills each chunk with converted samples and, past
 * the end of the source, with PadValue until the extended length is reached, applying
 * SampleModifier to every value when it is set. Close resets the counters, and Init must be called
 * again before the next GetChunk.
 */
using DortaTor.Csa.Numerics;
using System;
using System.Linq;

namespace DortaTor.Vector.Common.VectorChunker
{
    public abstract class VectorChunker
    {
        protected object sourceData;
        protected double[] chunk;
        protected bool isOK;
        protected Func<int, double> sampleTypeConverter;

        protected VectorChunker()
        {
            PadValue = 0;
        }

        public void Init(int chunkSize)
        {
            Init(chunkSize, NumSamples);
        }

        public virtual void Init(int chunkSize, int numSamplesExtend)
        {
            // The extended length must cover the source, and any samples between NumSamples and it
            // are padding.
            if (numSamplesExtend < NumSamples)
                throw new ArgumentException("Attempting to set the extend size (" + numSamplesExtend + ") to something less than the source size (" + NumSamples + ")");

            chunk = new double[chunkSize];
            this.NumSamplesExtended = numSamplesExtend;
            this.NumSamplesRead = 0;
            isOK = true;
        }

        public double[] GetChunk()
        {
            if (!isOK)
                throw new InvalidOperationException("DataChunker must be initialized before requesting data.");
            // Reading past the extended length throws, so callers stop once NumSamplesRead reaches
            // NumSamplesExtended.
            if (NumSamplesRead >= NumSamplesExtended)
                throw new InvalidOperationException("Attempting to read a chunk of data outside of range.");

            //Calculate the size of the chunk to read first
            //IE this chunk may be full or partial;
            int chunkRead = Math.Max(0, Math.Min((NumSamples - NumSamplesRead), ChunkSize));

            if ((chunkRead > 0))
            {
                if (this.SampleModifier == null)
                {
                    for (int ix = 0; ix < chunkRead; ix++)
                        chunk[ix] = this.sampleTypeConverter(ix + this.NumSamplesRead);
                }
                else
                {
                    for (int ix = 0; ix < chunkRead; ix++)
                        chunk[ix] = SampleModifier(ix + NumSamplesRead, sampleTypeConverter(ix + NumSamplesRead));
                }
                NumSamplesRead += chunkRead;                
            }

            if (chunkRead < ChunkSize) //PAD THE REST WITH ZEROS OR EXTENDED VALUES
            {
                // Example with NumSamples 10, extended length 12 and chunk size 4: the calls give
                // 4, 4, then 2 source samples plus 2 pad values.
                int chunkPad = Math.Max(0, Math.Min(NumSamplesExtended - NumSamplesRead, ChunkSize - chunkRead));
                if (this.SampleModifier == null)
                {
                    for (int i = 0; i < chunkPad; i++)
                        this.chunk[chunkRead + i] = this.PadValue;
                }
                else
                {
                    for (int ix = 0; ix < chunkPad; ix++)
                        chunk[chunkRead + ix] = SampleModifier(ix + NumSamplesRead, PadValue);
                }
                NumSamplesRead += chunkPad;
            }

            // The returned length is NumSamplesRead mod ChunkSize, so a short final chunk is
            // trimmed. With 10 samples, extended length 10 and chunk size 4, the last call returns
            // 2 values. When the count is an exact multiple, the internal chunk array itself is
            // returned, and the next call overwrites it.
            int remainder = NumSamplesRead % ChunkSize;
            if (remainder != 0)
                return chunk.Take(remainder).ToArray(remainder);
            else
                return chunk;
        }

        public virtual void Close()
        {
            chunk = new double[0];
            NumSamples = 0;
            NumSamplesExtended = 0;
            NumSamplesRead = 0;
            isOK = false;
        }

        public int NumSamplesRead { get; private set; }
        public int ChunkSize { get { return this.chunk.Length; } }
        public int NumSamples { get; private set; }
        public int NumSamplesExtended { get; private set; }
        // PROPERTIES //
        public Func<int, double, double> SampleModifier { get; set; }
        public double PadValue { get; set; }

        protected virtual void ClassInit(object data, int length)
        {
            this.sourceData = data;
            this.NumSamples = length;
            this.NumSamplesExtended = 0;
            this.NumSamplesRead = 0;
            this.chunk = new double[0];
            isOK = false;
        }
    }
}
