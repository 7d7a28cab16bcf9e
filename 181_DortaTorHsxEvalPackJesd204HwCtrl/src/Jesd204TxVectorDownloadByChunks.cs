using DortaTor.HsxEvalPack.HsxEvalPackCommon;
using DortaTor.HsxEvalPack.Jesd204Lib;
using DortaTor.Vector.Common;
using DortaTor.Vector.Common.VectorChunker;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DortaTor.HsxEvalPack.Jesd204HwCtrl
{
    // Use for data loaders that support downloading vectors in chunks so no need to allocate memory for the full vector
    public class Jesd204TxVectorDownloadByChunks : IJesd204TxVectorDownloadByChunks
    {
        /// <summary>
        /// Also supplies the link count and link parameters that decide how the vectors are split
        /// and checked.
        /// </summary>
        private IJesd204ChunkableVectorLoader jesd204Tx;

        // The minimum number of vector samples per dac that will be encoded and streamed per download sample.
        private uint targetNumDacSamplesPerDacPerChunk;
        public uint TargetNumDacSamplesPerDacPerChunk
        {
            get { return targetNumDacSamplesPerDacPerChunk; }
            set { targetNumDacSamplesPerDacPerChunk = value; }
        }

        public Jesd204TxVectorDownloadByChunks(IJesd204ChunkableVectorLoader jesd204Tx)
        {
            this.jesd204Tx = jesd204Tx;
            // Default is 128 * 128 = 16384 samples per channel per chunk, before rounding up to
            // the required length multiple.
            this.targetNumDacSamplesPerDacPerChunk = 128u * 128u;
        }

        public void DownloadVector(uint startAddress, IDataVector[] vectors, bool isComplex, IProgressReporter progressReporter, int startPct, double overallProcessPct)
        {
            // Divide the vectors by link and create a vector chunker to process each vector.
            DataVectorsToVectorChunkersConverter converter = new DataVectorsToVectorChunkersConverter(jesd204Tx.LinkParams0.M, isComplex, jesd204Tx.NumLinks > 1);
            // The converter returns a single entry when there is one link and two when there are
            // more, so the link count checked later must match.
            var vectorChunkersPerLink = converter.Convert(vectors);

            // Download the vector chunkers.
            DownloadVector(startAddress, vectorChunkersPerLink, progressReporter, startPct, overallProcessPct);
        }

        public void DownloadVector(uint startAddress, IList<IVectorChunker[]> vectorChunkers, IProgressReporter progressReporter, int startPct, double overallProcessPct)
        {
            var vectorChankersArray = ConvertToArray(vectorChunkers, jesd204Tx.NumLinks);
            DownloadDataToAllFramersInChunks(startAddress, vectorChankersArray, jesd204Tx, progressReporter, startPct, overallProcessPct);
        }

        private static IVectorChunker[] ConvertToArray(IList<IVectorChunker[]> vectorChunkers, uint numLinks)
        {
            // The flattened array is read back by link position, so the number of link entries
            // must match the hardware link count exactly.
            if (vectorChunkers.Count != numLinks)
            {
                throw new Exception("Vector dimension doesn't match the number of links");
            }

            List<IVectorChunker> chunkers = new List<IVectorChunker>();
            foreach (var chunkerLink in vectorChunkers)
            {
                foreach (var chunker in chunkerLink)
                {
                    chunkers.Add(chunker);
                }
            }

            return chunkers.ToArray();
        }

        /// <summary>
        /// Download to all the true and dummy channels all the input vectors defined in vectorChunkers.
        /// Note: Some still hard-coded to 2 link usage.
        /// </summary>
        /// <param name="startByteAddress"></param>
        /// <param name="vectorChunkers"></param>
        private void DownloadDataToAllFramersInChunks(uint startByteAddress, IVectorChunker[] vectorChunkers, IJesd204ChunkableVectorLoader jesd204Tx, IProgressReporter progressReporter, int startPct, double overallProcessPct)
        {
            // Note: Can't set too large of a number of sample per chunker.  The DMA may have size restriction.  If you need
            // more samples per download then break it up to smaller download chunks.  targetNumDacSamplesPerDacPerChunk is used
            // for the download chunk size.  Increase this for higher transfer speed.

            uint numDacSamplesPerDacPerChunk = targetNumDacSamplesPerDacPerChunk;

            int totalDacsAllLink = vectorChunkers.Length;
            uint numLinks = jesd204Tx.NumLinks;

            // Every link is assumed to have the same channel count, taken from link 0's M.
            long numDacsPerLink = totalDacsAllLink / numLinks;

            if (totalDacsAllLink != jesd204Tx.LinkParams0.M * numLinks)
            {
                throw new Exception("The number of vectors doesn't equal the sum of JESD Dacs (M) for all links.");
            }

            int downloadPct = startPct;
            if (progressReporter != null)
            {
                progressReporter.ReportProgress(downloadPct, "Downloading vector... " + downloadPct + "%");
            }

            // Every chunker is sized to the longest vector, so all channels send the same number
            // of samples in each chunk.
            uint actualLength = (uint)vectorChunkers.Max(t => t.NumSamples);

            // Get the required length granularity.
            uint sampleLengthMultiple = 0;
            uint minSamples = 0;
            GetRequiredSampleMultiple(jesd204Tx.LinkParams0, jesd204Tx.PatternBitLenMultiple, 64, out sampleLengthMultiple, out minSamples);

            // Vectors with a length that is not a multiple are refused rather than padded; for
            // example, with a multiple of 32 and a length of 100, the message suggests 128.
            if (actualLength % sampleLengthMultiple != 0)
            {
                uint higherMultiple = ((actualLength / sampleLengthMultiple) + 1) * sampleLengthMultiple;
                throw new Exception("The vector length must be a multiple of " + sampleLengthMultiple +
                    ".\nMin vector length is " + minSamples + ".\nConsider a vector length of " + higherMultiple + ".");
            }

            // Round up to the chunk size closest to the download chunk size.
            numDacSamplesPerDacPerChunk = (uint)Math.Ceiling((double)numDacSamplesPerDacPerChunk / sampleLengthMultiple) * sampleLengthMultiple;
            if (numDacSamplesPerDacPerChunk % sampleLengthMultiple != 0)
            {
                throw new Exception("The target sample chunk size of " + numDacSamplesPerDacPerChunk +
                    " must be  a multiple of " + sampleLengthMultiple + ".");
            }

            // The last chunk may be shorter than the rest; a length of 40000 with chunks of 16384
            // gives 3 chunks.
            long numChunks = (long)Math.Ceiling((double)actualLength / numDacSamplesPerDacPerChunk);

            // Initial download parameters to vector chunkers.
            foreach (var vectorChunker in vectorChunkers)
            {
                // Chunkers must be initialised before the first GetChunk call, and every one gets
                // the same chunk size and total length.
                vectorChunker.Init((int)numDacSamplesPerDacPerChunk, (int)actualLength);
            }

            try
            {

            // Convert to bytes per sample after initializing loader for each vector chunker.
            double targetBytesPerSample = jesd204Tx.LinkParams0.Np / (double)8;

            uint actualByteCount = 0;

            // Actual transfer data count with double marks and sends the last allocate memory data more than need also.
            // This number should be correct in computing ending address for next vector transfer.
            uint totalDoubles = (uint)(actualLength * targetBytesPerSample * totalDacsAllLink);
            // The hardware address range must be set up before any chunk is streamed.
            jesd204Tx.DownloadVectorInit(startByteAddress, totalDoubles);
            for (int chunkCntr = 0; chunkCntr < numChunks; chunkCntr++)
            {
                List<double[][]> alllocalBuffers = new List<double[][]>();

                for (int linkCnt = 0; linkCnt < numLinks; linkCnt++)
                {
                    long dacOffset = linkCnt * numDacsPerLink;
                    // Grab data for a link.  
                    double[][] linkBuffers = new double[numDacsPerLink][];
                    for (int dacNdx = 0; dacNdx < numDacsPerLink; dacNdx++)
                    {
                        // Chunkers are read link by link and channel by channel in the same order
                        // the converter produced them.
                        double[] currBuffer = vectorChunkers[dacOffset + dacNdx].GetChunk();
                        linkBuffers[dacNdx] = currBuffer;
                        actualByteCount += (uint)currBuffer.Length;
                    }

                    alllocalBuffers.Add(linkBuffers);
                }

                if (numLinks == 1)
                {
                    jesd204Tx.DownloadVector(alllocalBuffers[0], t => (ushort)Math.Round(t));
                }
                else
                {
                    // Beyond one link, only the first two link buffers are sent.
                    jesd204Tx.DownloadVector(alllocalBuffers[0], alllocalBuffers[1], t => (ushort)Math.Round(t));
                }


                // Update the progress only for progress > 1%.
                if (progressReporter != null)
                {
                    // The progress for this call is scaled by overallProcessPct and offset by
                    // startPct, so several downloads can share one progress bar.
                    var currPct = (double)(chunkCntr + 1) / numChunks * 100;
                    currPct = startPct +  currPct * overallProcessPct;
                    // A report is sent only when the whole-number percentage goes up, and it is
                    // capped at 100.
                    if ((int)currPct > downloadPct)
                    {
                        downloadPct = (int)Math.Min(currPct, 100);
                        progressReporter.ReportProgress(downloadPct, "Downloading vector... " + downloadPct + "%");
                    }
                }
            }

            }
            finally
            {
            // Close all data chunkers
            foreach (var vectorChunker in vectorChunkers)
            {
                // The chunkers are closed whether the download finishes normally or throws.
                vectorChunker.Close();
            }
            }
        }

        private static bool GetRequiredSampleMultiple(IJesd204LinkParams jesd204Params, uint patternBitLenMultiple, uint minSamplesPerDac, out uint sampleMultiple, out uint minSamples)
        {
            // The length in bits of one sample across all M channels, times S, must also line up
            // with the pattern bit multiple; dividing by Np*M turns that bit count into samples
            // per channel.
            uint requiredSizeBits = lcm(jesd204Params.M * jesd204Params.Np * jesd204Params.S, patternBitLenMultiple);
            sampleMultiple = requiredSizeBits / (jesd204Params.Np * jesd204Params.M);
            // minSamples is used only in the error message and is the smallest length that is both
            // a valid multiple and at least minSamplesPerDac.
            minSamples = lcm(sampleMultiple, minSamplesPerDac);

            return false;
        }

        private static uint lcm(uint a, uint b)
        {
            // The product a*b is computed in uint before dividing, so large inputs wrap around.
            return (a == 0 || b == 0) ? 0 : ((a * b) / gcd(a, b));
        }

        /// <summary>
        /// Iterative gcd algorithm. 
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private static uint gcd(uint a, uint b)
        {
            // A zero input throws; lcm avoids this by returning 0 first when either value is zero.
            if (a < 1 || b < 1)
            {
                throw new ArgumentException("a or b is less than 1");
            }
            uint remainder;
            remainder = a % b;
            while (remainder != 0)
            {
                a = b;
                b = remainder;
                remainder = a % b;
            }
            return b;

        }
    }
}
