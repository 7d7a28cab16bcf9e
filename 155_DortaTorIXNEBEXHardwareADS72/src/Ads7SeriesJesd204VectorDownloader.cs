/*
 * Turns per-DAC sample vectors into a single interleaved memory image and writes it to the
 * transmit subsystem's memory. There are two paths. Whole ushort arrays are padded to one length,
 * split into links of M DACs each, and formatted in one pass. Vector chunkers are instead read and
 * written a chunk at a time at consecutive addresses. In both paths each link's samples go through
 * the TypeFormatter, LinearMapping, Frames and Lanes chain, and ADS7MemoryFormatter merges the
 * links before the write. Afterwards, SetupDmaOnDownloadVector decides whether the written span is
 * registered for playback.
 */
namespace DortaTor.IXNEBEX.Hardware.ADS72
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using DortaTor.Csa;
    using DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters;
    using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
    using DortaTor.Vector.Common.VectorChunker;

    /// <summary>
    /// Holds no per-download state besides the controller and the DMA flag, so calls on one
    /// instance do not depend on each other.
    /// </summary>
    public class Ads7SeriesJesd204VectorDownloader
    {
        /// <summary>
        /// Supplies the JESD204 parameters and the link list, and receives the memory writes. It is
        /// also cast to IDownloadController for progress-aware writes and DMA setup.
        /// </summary>
        private ISubSystemController txSubSystemController;

        public Ads7SeriesJesd204VectorDownloader(ISubSystemController txSubSystemController)
        {
            this.txSubSystemController = txSubSystemController;
            // Playback setup runs after each download unless a caller turns it off.
            SetupDmaOnDownloadVector = true;
        }

        /// <summary>
        /// When true, a finished download calls SetupVectorToPlay with the start address and the
        /// number of bytes written.
        /// </summary>
        public bool SetupDmaOnDownloadVector { get; set; }

        /// <summary>
        /// Streams from chunkers using the controller's current JESD204 parameters and reports no
        /// progress.
        /// </summary>
        public void DownloadDataToAllFramers(uint address, IVectorChunker[] vectorChunkers)
        {
            var jesd204Params = txSubSystemController.GetJesd204Params();
            DownloadDataToAllFramersInChunks(address, vectorChunkers, jesd204Params, null, 0, 0d);
        }

        /// <summary>
        /// Progress variant of the chunked download. Progress starts at startPct, and
        /// overallProcessPct scales the 0–100 chunk progress.
        /// </summary>
        public void DownloadDataToAllFramers(
            uint address, IVectorChunker[] dataVectors, BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            if (bgw == null)
            {
                throw new ArgumentException("Calling async method 'DownloadDataToAllFramers' requires a valid BackgroundWorker.");
            }

            var jesd204Params = txSubSystemController.GetJesd204Params();
            DownloadDataToAllFramersInChunks(address, dataVectors, txSubSystemController.GetJesd204Params(), bgw, startPct, overallProcessPct);
        }

        /// <summary>
        /// Formats whole in-memory vectors in one pass using the controller's current JESD204
        /// parameters. vectorRes is passed along, but the shift step uses its own counter.
        /// </summary>
        public void DownloadDataToAllFramers(uint address, ushort[][] dataVectors, int vectorRes)
        {
            var jesd204Params = txSubSystemController.GetJesd204Params();
            DownloadDataToAllFramers(address, dataVectors, vectorRes, jesd204Params, null, 0, 0);
        }

        /// <summary>
        /// Lets the caller supply JESD204 parameters instead of reading them from the controller.
        /// </summary>
        public void DownloadDataToAllFramers(uint address, ushort[][] dataVectors, int vectorRes, IJesd204Params jesd204Params)
        {
            DownloadDataToAllFramers(address, dataVectors, vectorRes, jesd204Params, null, 0, 0);
        }

        /// <summary>
        /// Like the overload above, but reports progress through the worker, which must not be
        /// null.
        /// </summary>
        public void DownloadDataToAllFramers(uint address, ushort[][] dataVectors, int vectorRes, BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            if (bgw == null)
            {
                throw new ArgumentException("Calling async method 'DownloadDataToAllFramers' requires a valid BackgroundWorker.");
            }

            var jesd204Params = txSubSystemController.GetJesd204Params();
            DownloadDataToAllFramers(address, dataVectors, vectorRes, jesd204Params, bgw, startPct, overallProcessPct);
        }

        /// <summary>
        /// Works on the caller's array in place: empty or short entries are replaced, so the caller
        /// sees the padded arrays afterwards.
        /// </summary>
        private int DownloadDataToAllFramers(
            uint address, ushort[][] dataVectors, int vectorRes, IJesd204Params jesd204Params, BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            if (bgw != null)
            {
                bgw.ReportProgress(startPct, "Processing JESD204B transport link 1");
            }

            int priorProgress = startPct;

            // Finds the longest vector, because every DAC stream must have the same length before
            // formatting.
            int maxVectorLength = 0;
            for (int n = 0; n < dataVectors.Length; n++)
            {
                var vLen = dataVectors[n].Length;
                if (vLen > maxVectorLength)
                {
                    maxVectorLength = vLen;
                }
            }

            // All vectors are empty. Every entry gets the same zero array of 1024 samples per
            // lane, with at least one lane. For example, L = 4 gives 4096 zeros.
            if (maxVectorLength == 0)
            {
                var zeroVector = new ushort[1024 * Math.Max(1, (int)jesd204Params.L)];
                for (int n = 0; n < dataVectors.Length; n++)
                {
                    dataVectors[n] = zeroVector;
                }

                maxVectorLength = zeroVector.Length;
            }

            // Shorter vectors are copied into new zero-filled arrays of the maximum length, so the
            // tail plays as zeros.
            for (int i = 0; i < dataVectors.Length; i++)
            {
                if (dataVectors[i].Length < maxVectorLength)
                {
                    var extendedVector = new ushort[maxVectorLength];
                    for (int n = 0; n < dataVectors[i].Length; n++)
                    {
                        extendedVector[n] = dataVectors[i][n];
                    }

                    dataVectors[i] = extendedVector;
                }
            }

            // Runs across all links, so link k takes vectors k*M through k*M+M-1. The array must
            // hold at least M times the link count.
            int wfmIndex = 0;
            int vectorResWrongBits = 0;

            var perLinkData = new List<byte[][]>();
            foreach (var link in txSubSystemController.Links)
            {
                var numDacsPerLink = jesd204Params.M;
                //// an array to hold the Transport Layer view of this link (pre-Data Formatter)
                var transportViewPerDac = new ushort[numDacsPerLink][];

                for (int logicalDacIndex = 0; logicalDacIndex < numDacsPerLink; logicalDacIndex++)
                {
                    // select the wavformIndex in the parametrized order
                    transportViewPerDac[logicalDacIndex] = dataVectors[wfmIndex++];

                    // shift in one place
                    if (vectorResWrongBits > 0)
                    {
                        for (int index = 0; index < transportViewPerDac[logicalDacIndex].Length; index++)
                        {
                            transportViewPerDac[logicalDacIndex][index] = (ushort)(transportViewPerDac[logicalDacIndex][index] << vectorResWrongBits);
                        }
                    }
                }

                //// this one will format for linear mapping
                var laneData = new Lanes(new Frames(new LinearMapping(new TypeFormatter(jesd204Params, transportViewPerDac)))).FormatData();
                // The lane bytes for each link are collected in link order, which is the order
                // ADS7MemoryFormatter receives them.
                perLinkData.Add(laneData);

                if (bgw != null)
                {
                    // Formatting takes the first half of the caller's share. Example: two links,
                    // link 0 done, startPct 10, overallProcessPct 0.5 gives 10 + 50*0.5/2 = 22.5.
                    // A report is sent only when this passes the last reported value by more than
                    // 5.
                    var progress = (double)(link.LinkNumber + 1) / txSubSystemController.Links.Count * 100;
                    progress = startPct + (progress * overallProcessPct / 2);
                    if ((int)progress > priorProgress + 5)
                    {
                        priorProgress = (int)Math.Min(progress, 100);
                        bgw.ReportProgress(priorProgress, "Processing JESD204B transport link " + (link.LinkNumber + 1));
                    }
                }
            }           

            // Format the data into the correct order for all connected FmcFramers
            var allLinkData = new ADS7MemoryFormatter(perLinkData).FormatData();

            // Once we have the data, write it out
            var downloadController = txSubSystemController as IDownloadController;
            // The progress-aware write takes the remaining half of the share. Without a worker, or
            // if the controller is not an IDownloadController, a plain write is used.
            if (bgw != null && downloadController != null)
            {
                downloadController.WriteMemory(address, allLinkData, bgw, priorProgress, overallProcessPct / 2);
            }
            else
            {
                this.txSubSystemController.WriteMemory(address, allLinkData);
            }

            if (SetupDmaOnDownloadVector && downloadController != null)
            {
                // The playback length is the byte length of the formatted image, not the sample
                // count.
                downloadController.SetupVectorToPlay(address, (uint)allLinkData.Length);
            }

            return 0;
        }

        /// <summary>
        /// Streams the vectors in chunks of at most about 16384 samples per DAC, writing each
        /// chunk's interleaved memory image right after the previous one. Calls Init on every
        /// chunker before reading and Close after the last write or when an exception is thrown.
        /// </summary>
        private int DownloadDataToAllFramersInChunks(
            uint startAddress, 
            IVectorChunker[] vectorChunkers,
            IJesd204Params jesd204Params,
            BackgroundWorker bgw,
            int startPct,
            double overallProcessPct)
        {
            // This is the target chunk size per DAC before it is rounded to the JESD204 sample
            // multiple.
            int maxSamplesPerChunk = 16384;
            int numDacs = vectorChunkers.Length;
            int numLinks = txSubSystemController.Links.Count();
            // The check below requires exactly M vectors per link, so this division has no
            // remainder.
            int dacsPerLink = numDacs / numLinks;
            if (numDacs != jesd204Params.M * numLinks)
            {
                throw new Exception("The number of vectors doesn't equal the sum of JESD Dacs (M) for all links.");
            }                                 

            int priorProgress = startPct;
            if (bgw != null)
            {
                bgw.ReportProgress(priorProgress, "Downloading vector... " + priorProgress + "%");
            }

            // Get the total number of samples
            int numSamples = vectorChunkers.Max(t => t.NumSamples);

            // Check that the numSamples is correct
            int samplesMultiple, minSamples;
            // Gets the length multiple that the current JESD204 mode needs, and the minimum
            // length.
            Jesd204DataValidatorTx.GetRequiredSampleMultipile(jesd204Params, out samplesMultiple, out minSamples);
            if (numSamples % (samplesMultiple) != 0)
            {
                // Suggests the next multiple up. Example: 1000 samples with multiple 64 gives (1 +
                // 15) * 64 = 1024.
                var correctedLength = (1 + numSamples / samplesMultiple) * samplesMultiple;
                throw new Exception("The vector length must be a multiple of " + samplesMultiple + ".\nMin vector length is " + minSamples + ".\nConsider a vector length of " + correctedLength + ".");
            }

            // Rounds the chunk size up to a multiple. Example: multiple 24 gives ceil(16384/24) =
            // 683, and 683*24 = 16392.
            maxSamplesPerChunk = (int)(Math.Ceiling((double)maxSamplesPerChunk / (double)samplesMultiple) * samplesMultiple);
            if (maxSamplesPerChunk % (samplesMultiple) != 0)
            {
                throw new Exception("The target sample chunk size of " + maxSamplesPerChunk + " must be  a multiple of " + samplesMultiple + ".");
            }                        

            // Example: 40000 samples with 16384-sample chunks gives 3 chunks, and the last one is
            // shorter.
            int numSampleChunks = (int)Math.Ceiling((double)numSamples / maxSamplesPerChunk);

            //// Init all the vectors
            foreach (var vc in vectorChunkers)
            {
                // Init is called outside the try block. The Close calls in finally therefore only
                // run once every chunker has been initialised.
                vc.Init(maxSamplesPerChunk, numSamples);
            }

            try
            {

            // Holds one link's raw chunk per DAC. It is refilled for each link and each chunk.
            var vectorChunkSamples = new double[dacsPerLink][];
            // Buffers are reused for every link and chunk; a buffer is reallocated when a chunk's
            // length differs from it.
            var formattedSamples = new ushort[dacsPerLink][];
            for (int i = 0; i < dacsPerLink; i++)
            {
                // Preallocated at full chunk size. A short final chunk causes the reallocation
                // below.
                formattedSamples[i] = new ushort[maxSamplesPerChunk];
            }

            // Bytes per sample. Example: Np = 16 gives 2.
            var byteToSampleRatio = jesd204Params.Np / 8.0;          

            // We will need at least one memory write per chunk.  However, we may need more plus an extra for one chunk alone.
            var currentWriteAddress = startAddress;            
            uint currentSampleCount = 0;
            for (int sampleChunk = 0; sampleChunk < numSampleChunks; sampleChunk++)
            {
                var perLinkData = new List<byte[][]>();
                for (int linkIndex = 0; linkIndex < numLinks; linkIndex++)
                {
                    var currentVectorStart = linkIndex * dacsPerLink;
                    //// read a specific number of samples from the block chunkers and format
                    for (int currentDac = 0; currentDac < dacsPerLink; currentDac++)
                    {
                        // Chunkers are read in link-major order, so each chunker's GetChunk is
                        // called once per chunk.
                        vectorChunkSamples[currentDac] = vectorChunkers[currentVectorStart + currentDac].GetChunk();
                        if (formattedSamples[currentDac].Length != vectorChunkSamples[currentDac].Length)
                        {
                            formattedSamples[currentDac] = new ushort[vectorChunkSamples[currentDac].Length];
                        }
                        var vectorResWrongBits = 0;
                        for (int index = 0; index < vectorChunkSamples[currentDac].Length; index++)
                        {
                            // Math.Round rounds halves to even by default (2.5 becomes 2) before
                            // the value is cast to ushort.
                            formattedSamples[currentDac][index] = (ushort)Math.Round(vectorChunkSamples[currentDac][index]);
                            formattedSamples[currentDac][index] = (ushort)(formattedSamples[currentDac][index] << vectorResWrongBits);
                        }

                        // Counts samples across every DAC of every link. The next write address is
                        // derived from this total.
                        currentSampleCount += (uint)vectorChunkSamples[currentDac].Length;
                    }

                    var linkData = new Lanes(new Frames(new LinearMapping(new TypeFormatter(jesd204Params, formattedSamples)))).FormatData();
                    perLinkData.Add(linkData);
                }

                // Format the data into the correct order for all connected FmcFramers
                var allLinkData = new ADS7MemoryFormatter(perLinkData).FormatData();

                // Once we have the data, write it out
                var downloadController = txSubSystemController as IDownloadController;
                if (bgw != null && downloadController != null)
                {
                    // A null worker is passed so that WriteMemory reports nothing itself. Progress
                    // is reported here once per chunk instead. Example: 3 chunks, startPct 0,
                    // overallProcessPct 0.9 gives 30 after the first chunk.
                    downloadController.WriteMemory(currentWriteAddress, allLinkData, null, priorProgress, overallProcessPct);
                    var progress = (double)(sampleChunk + 1) / numSampleChunks * 100;
                    progress = startPct + (progress * overallProcessPct);
                    if ((int)progress > priorProgress)
                    {
                        priorProgress = (int)Math.Min(progress, 100);
                        bgw.ReportProgress(priorProgress, "Downloading vector... " + priorProgress + "%");
                    }
                }
                else
                {
                    this.txSubSystemController.WriteMemory(currentWriteAddress, allLinkData);
                }

                // The next address is recomputed from the running sample total rather than from
                // the image length. Example: 4 DACs × 16384 samples × 2 bytes gives startAddress +
                // 131072.
                currentWriteAddress = startAddress + (uint)(currentSampleCount * byteToSampleRatio);
            }

            if (SetupDmaOnDownloadVector)
            {
                // The span covers every chunk written, from startAddress to the address after the
                // last chunk.
                uint totalBytes = currentWriteAddress - startAddress;
                txSubSystemController.RunIfType<IDownloadController>(c => c.SetupVectorToPlay(startAddress, totalBytes));
            }

            }
            finally
            {
                // Close the vectors
                foreach (var vc in vectorChunkers)
                {
                    // Runs whether the loop finishes or throws, so each chunker is always closed.
                    vc.Close();
                }
            }

            return 0;
        }
    }
}
