/*
 * Serves an in-memory sample array in fixed-size chunks, padding with zeros after the data runs
 * out until NumSamplesExtend samples have been handed out. Init must precede GetChunk. Close
 * leaves GetChunk throwing until Init runs again. The same chunk array is refilled and returned on
 * every call.
 */
using System;
using System.Linq;

namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1.VectorChunker {
    public class DataChunker : IVectorChunker {
        private double[] sourceData;

        private double[] chunk;

        private bool isOK;

        public DataChunker(double[] data) {
            this.sourceData = data;
            chunk = new double[0];
            NumSamples = data.Length;
            this.NumSamplesExtend = 0;
            this.NumSamplesRead = 0;
            isOK = false;
        }

        public void Init(int chunkSize, int numSamplesExtend) {
            chunk = new double[chunkSize];
            this.NumSamplesExtend = numSamplesExtend;
            this.NumSamplesRead = 0;
            isOK = true;
        }

        public double[] GetChunk() {
            if (!isOK) {
                throw new Exception("DataChunker must be initialized before requesting data.");
            }

            // Throws once the padded length is reached, so a NumSamplesExtend of 0 makes the first
            // call throw.
            if (NumSamplesRead >= NumSamplesExtend) {
                throw new Exception("Attempting to read a chunk of data outside of range.");
            }

            // With 10 samples, chunk size 4 and extend 12, the calls give 4 and 4 samples, then 2
            // data values plus 2 zeros reaching 12. A fourth call throws.
            int readCount = Math.Max(0, Math.Min(NumSamples - this.NumSamplesRead, this.ChunkSize));
            if (readCount > 0) {
                Array.Copy(sourceData, this.NumSamplesRead, chunk, 0, readCount);
                NumSamplesRead += readCount;
            }

            if (readCount < ChunkSize) {

                int extendCount = Math.Max(0, Math.Min(NumSamplesExtend - NumSamplesRead, ChunkSize - readCount));
                for (int ii = 0; ii < extendCount; ii++) {
                    chunk[readCount + ii] = 0;
                }
                NumSamplesRead += extendCount;

            }

            // The caller receives the internal buffer, so it must copy the data before the next
            // call if it needs to keep it.
            return chunk;
        }

        public int NumSamplesRead { get; private set; }


        public int ChunkSize { get { return chunk.Length; } }


        public void Close() {
            chunk = new double[0];
            NumSamples = 0;
            NumSamplesExtend = 0;
            NumSamplesRead = 0;
            isOK = false;
        }

        public int NumSamples { get; private set; }
        public int NumSamplesExtend { get; private set; }
    }
}
