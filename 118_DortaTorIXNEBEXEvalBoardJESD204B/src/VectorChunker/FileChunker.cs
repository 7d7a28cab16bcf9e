/*
 * Streams a text file holding one number per line in fixed-size chunks. The constructor reads the
 * whole file once to count its lines into NumSamples. Init opens a separate reader that GetChunk
 * advances, parsing each line with the invariant culture so a dot is the decimal separator. Any
 * failure while reading closes the chunker and yields null. Close disposes the reader and zeroes
 * the counters.
 */
using System;
using System.IO;
using System.Globalization;

namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1.VectorChunker {

    public class FileChunker : IVectorChunker {
        private StreamReader streamReader;

        private double[] chunk;

        private string filePath;

        private bool isOK;

        public FileChunker(string filePath) {
            this.filePath = filePath;
            chunk = new double[0];
            // Every line is counted, blank ones included, but a blank line later fails parsing in
            // GetChunk.
            NumSamples = ReadLines(filePath);
            this.NumSamplesExtend = 0;
            this.NumSamplesRead = 0;
            isOK = false;
        }

        public void Init(int chunkSize, int numSamplesExtend) {
            // Each Init opens a fresh reader at the start of the file.
            streamReader = new System.IO.StreamReader(filePath);
            chunk = new double[chunkSize];
            this.NumSamplesExtend = numSamplesExtend;
            this.NumSamplesRead = 0;
            isOK = true;
        }

        /// <summary>
        /// Unlike DataChunker, this does not compare NumSamplesRead with NumSamplesExtend, so once
        /// the file is exhausted every further call returns an all-zero chunk.
        /// </summary>
        public double[] GetChunk() {
            if (!isOK) {
                throw new Exception("FileChunker must be initialized before requesting data.");
            }

            string line;
            try {
                for (int i = 0; i < ChunkSize; i++) {
                    // On end of file the slots past the last line are zero-filled
                    // and the chunk still counts toward NumSamplesRead.
                    if ((line = streamReader.ReadLine()) == null) {
                        Array.Clear(chunk, i, ChunkSize - i);
                        break;
                    }

                    chunk[i] = Convert.ToDouble(line, CultureInfo.InvariantCulture);
                }
                // With 5 lines and chunk size 4, the second call holds one value and three zeros,
                // and NumSamplesRead goes from 4 to 8.
                NumSamplesRead += ChunkSize;
            }
            catch {
                // A parse or read error resets all state, so callers must test for null and call
                // Init again to retry.
                Close();
                return null;
            }

            return chunk;
        }

        public int NumSamplesRead { get; private set; }

        public int ChunkSize { get { return chunk.Length; } }

        public void Close() {
            // The null check covers Close being called before any Init.
            if (streamReader != null) {
                streamReader.Close();
                streamReader.Dispose();
            }
            chunk = new double[0];
            NumSamples = 0;
            NumSamplesExtend = 0;
            NumSamplesRead = 0;
            isOK = false;
        }

        public int NumSamples { get; private set; }
        public int NumSamplesExtend { get; private set; }

        private int ReadLines(string filePath) {
            int counter = 0;
            using (StreamReader reader = File.OpenText(filePath)) {
                while (reader.ReadLine() != null) {
                    counter += 1;
                }
            }
            return counter;
        }
    }
}
