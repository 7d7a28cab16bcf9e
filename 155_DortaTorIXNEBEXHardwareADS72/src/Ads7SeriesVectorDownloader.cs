using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DortaTor.Vector.Common.VectorChunker;


namespace DortaTor.IXNEBEX.Hardware.ADS72
{
    public class Ads7SeriesVectorDownloader
    {
        private ITxSubSystemController txSubSystemController;
        private object lockObject = new object();
        /// <summary>
        /// Enable or disable automatic game setup when downloading vector.
        /// The game API has changed since earlier software releases.  The newer
        /// software use a simpler method for playing the DMA from DDR.  This
        /// method will not support playing a game.  The older method will play
        /// a game from DDR but must be used carefully because it has no safeguards.
        /// 
        /// True by default.
        /// </summary>
        public bool SetupDmaOnDownloadVector { get; set; }
        /// <summary>
        /// TxSubsystemController must have a method for downloading vectors.
        /// </summary>
        /// <param name="txSubSystemController"></param>
        public Ads7SeriesVectorDownloader(ITxSubSystemController txSubSystemController)
        {
            this.txSubSystemController = txSubSystemController;
            this.SetupDmaOnDownloadVector = true;
        }
        /// <summary>
        /// Obtains data from a VectorSource, formats it and downloads it all JESD framers.
        /// </summary>
        /// <param name="address"></param>
        public void DownloadDataToAllFramers(uint address, IVectorChunker[] vectorChunkers)
        {
            // Runs without progress reporting; the chunked path takes null for the worker.
            DownloadDataToAllFramersInChunks(address, vectorChunkers, txSubSystemController.GetJesd204Params(), null, 0, 0);
        }
        /// <summary>
        /// Obtains data from a VectorSource, formats it and downloads it all JESD framers.
        /// </summary>
        /// <param name="address">The address in DDR to download the data</param>
        /// /// <param name="dataVectors">
        /// The vectors to be loaded into DDR.
        /// Dimensions: jesd-link, vector, vector index
        /// The number of vectors must equal the sum of JESD Dacs for all links: vectors[n].length ==
        /// sum(DacController.JESD_M) for DacControllers belonging to Link n.</param>
        /// <param name="bgw">
        /// Optional BackgroundWorker.  If a value is provided, then download progress is reported.  Set to
        /// null if not used.</param>
        /// <param name="startPct">
        /// The status reported to the BackgroundWorker goes from startPct to 100.  This should be zero for
        /// this function as its the first step in the process.  The tweak board test process calls this
        /// with a different value.</param>
        public void DownloadDataToAllFramers(uint address, IVectorChunker[] dataVectors, BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            // The async overloads require a worker, while the private implementations accept null.
            if (bgw == null)
            {
                throw new ArgumentException(
                    "Calling async method 'DownloadDataToAllFramers' requires a valid BackgroundWorker.");
            }
            Jesd204Params jesd204Params = txSubSystemController.GetJesd204Params();
            DownloadDataToAllFramersInChunks(address, dataVectors, txSubSystemController.GetJesd204Params(),
                bgw, startPct, overallProcessPct);
        }
        /// <summary>
        /// Obtains data from a VectorSource, formats it and downloads it all JESD framers.
        /// </summary>
        /// <param name="address"></param>
        public void DownloadDataToAllFramers(uint address, ushort[][] dataVectors)
        {
            DownloadDataToAllFramers(address, dataVectors, txSubSystemController.GetJesd204Params());
        }
        /// <summary>
        /// Obtains data from a VectorSource, formats it and downloads it all JESD framers.
        /// </summary>
        /// <param name="address">The address in DDR to download the data</param>
        /// <param name="dataVectors">
        /// The vectors to be loaded into DDR.
        /// Dimensions: jesd-link, vector, vector index
        /// The number of vectors must equal the sum of JESD Dacs for all links: vectors[n].length ==
        /// sum(DacController.JESD_M) for DacControllers belonging to Link n.</param>
        public void DownloadDataToAllFramers(uint address, ushort[][] dataVectors, 
            Jesd204Params jesd204Params)
        {
            DownloadDataToAllFramers(address, dataVectors, jesd204Params, null, 0, 0);
        }
        /// <summary>
        /// Obtains data from a VectorSource, formats it and downloads it all JESD framers.
        /// </summary>
        /// <param name="address">The address in DDR to download the data</param>
        /// <param name="dataVectors">
        /// The vectors to be loaded into DDR.
        /// Dimensions: jesd-link, vector, vector index
        /// The number of vectors must equal the sum of JESD Dacs for all links: vectors[n].length ==
        /// sum(DacController.JESD_M) for DacControllers belonging to Link n.</param>
        /// <param name="bgw">
        /// Optional BackgroundWorker.  If a value is provided, then download progress is reported.  Set to
        /// null if not used.</param>
        /// <param name="startPct">
        /// The status reported to the BackgroundWorker goes from startPct to 100.  This should be zero for
        /// this function as its the first step in the process.  The tweak board test process calls this
        /// with a different value.</param>
        public void DownloadDataToAllFramers(uint address, ushort[][] dataVectors,
            BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            if (bgw == null)
            {
                throw new ArgumentException(
                    "Calling async method 'DownloadDataToAllFramers' requires a valid BackgroundWorker.");
            }
            Jesd204Params jesd204Params = txSubSystemController.GetJesd204Params();
            DownloadDataToAllFramers(address, dataVectors, jesd204Params, bgw, startPct, overallProcessPct);
        }
        /// <summary>
        /// Obtains data from a VectorSource, formats it and downloads it all JESD framers.
        /// </summary>
        /// <param name="address">The address in DDR to download the data</param>
        /// <param name="dataVectors">
        /// The vectors to be loaded into DDR.
        /// Dimensions: jesd-link, vector, vector index
        /// The number of vectors must equal the sum of JESD Dacs for all links: vectors[n].length ==
        /// sum(DacController.JESD_M) for DacControllers belonging to Link n.</param>
        /// <param name="bgw">
        /// Optional BackgroundWorker.  If a value is provided, then download progress is reported.  Set to
        /// null if not used.</param>
        /// <param name="startPct">
        /// The status reported to the BackgroundWorker goes from startPct to 100.  This should be zero for
        /// this function as its the first step in the process.  The tweak board test process calls this
        /// with a different value.</param>
        /// <returns>0 on success...any other value is an error code.</returns>
        private int DownloadDataToAllFramers(uint address, ushort[][] dataVectors, 
            Jesd204Params jesd204Params, BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            if (bgw != null)
            {
                bgw.ReportProgress(startPct, "Processing JESD204B transport link 1");
            }
            int iCasedStartPct = startPct;
            int maxVectorLength = 0;
            for (int i = 0; i < dataVectors.Length; i++)
            {
                int len = dataVectors[i].Length;
                if (len > maxVectorLength)
                {
                    maxVectorLength = len;
                }

            }
            if (maxVectorLength == 0)
            {
                // When every vector is empty, a zero-filled vector of 1024 samples per lane is
                // shared by all entries, so at least one block of data is always written.
                ushort[] dataVec = new ushort[1024 * Math.Max(1, jesd204Params.L)];
                for (int i = 0; i < dataVectors.Length; i++)
                {
                    // All entries point at the same array, which is safe here only because it is
                    // never written afterwards.
                    dataVectors[i] = dataVec;
                }
                maxVectorLength = dataVec.Length;
            }
            for (int i = 0; i < dataVectors.Length; i++)
            {
                // Shorter vectors are zero-padded to the longest length, replacing the caller's
                // array entries in place.
                if (dataVectors[i].Length < maxVectorLength)
                {
                    ushort[] tmpvec = new ushort[maxVectorLength];
                    for (int j = 0; j < dataVectors[i].Length; j++)
                    {
                        tmpvec[j] = dataVectors[i][j];
                    }
                    dataVectors[i] = tmpvec;
                }
            }
            int vectorNum = 0;
            List<byte[][]> framersData = new List<byte[][]>();
            foreach (var link in txSubSystemController.Links)
            {
                // Every link takes M vectors in order, so dataVectors must hold at least M times
                // the link count; there is no check here, and too few vectors throws an index
                // exception.
                byte numDacs = jesd204Params.M;
                ushort[][] dataOfLink = new ushort[numDacs][];
                for (int i = 0; i < numDacs; i++)
                {
                    dataOfLink[i] = dataVectors[vectorNum++];
                }
                Jesd204DataFormatter formatter = new TypeFormatter(jesd204Params, dataOfLink);
                formatter = new LinearMapping(formatter);
                formatter = new Frames(formatter);
                formatter = new Lanes(formatter);
                byte[][] output = (byte[][])formatter.FormatData();
                framersData.Add(output);
                if (bgw != null)
                {
                    double newVal = ((double)(link.LinkNumber + 1) / txSubSystemController.Links.Count * 100.0);
                    // Formatting covers the first half of this step's share; the memory write is
                    // given the other half.
                    newVal = startPct + newVal * overallProcessPct / 2.0;
                    // Reports only after a gain of more than five points, to limit progress
                    // events.
                    if ((int)newVal > iCasedStartPct + 5)
                    {
                        iCasedStartPct = (int)Math.Min(newVal, 100);
                        bgw.ReportProgress(iCasedStartPct, "Processing JESD204B transport link " + (link.LinkNumber + 1));
                    }
                }


            }
            // Now add each link's worth of data to the ADS7MemoryFormatter to obtain
            // the data to download to the ADS7's memory.
            ADS7MemoryFormatter memoryFormatter = new ADS7MemoryFormatter(framersData);
            
            byte[] memoryDump = memoryFormatter.FormatData();
            if (bgw != null)
            {
                txSubSystemController.WriteMemory(address, memoryDump, bgw, iCasedStartPct, overallProcessPct/2.0); // Third param
                // is reserved to control reporting of progress.
            }
            else
            {
                txSubSystemController.WriteMemory(address, memoryDump);
            }
            if (SetupDmaOnDownloadVector)
            {
                // The playback length is the size of the whole formatted memory image.
                txSubSystemController.SetupVectorToPlay(address, (uint)memoryDump.Length);
            }
            // Always returns 0; failures surface only as exceptions.
            return 0;
        }
        /// <summary>
        /// Obtains data from a VectorSource, formats it and downloads it all JESD framers.
        /// </summary>
        /// <param name="startAddress">The address in DDR to download the data</param>
        /// <param name="vectorChunkers">
        /// The vectors to be loaded into DDR.
        /// Dimensions: jesd-link, vector, vector index
        /// The number of vectors must equal the sum of JESD Dacs for all links: vectors[n].length ==
        /// sum(DacController.JESD_M) for DacControllers belonging to Link n.</param>
        /// <param name="bgw">
        /// Optional BackgroundWorker.  If a value is provided, then download progress is reported.  Set to
        /// null if not used.</param>
        /// 
        /// <returns>0 on success...any other value is an error code.</returns>
        private int DownloadDataToAllFramersInChunks(uint startAddress, IVectorChunker[] vectorChunkers, Jesd204Params jesd204Params, BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            // Starting chunk size in samples per vector; it is rounded up below to the sample
            // multiple the JESD204 settings require, so 16384 with a multiple of 3 becomes 16386.
            int chunkSize = 16 * 1024; // elements (ushort)
            int numVectors = vectorChunkers.Length;
            int numLinks = txSubSystemController.Links.Count();
            // Integer division; the check below rejects any count other than M vectors per link,
            // so each link always receives exactly M consecutive vectors.
            int iVectorsPerLink = numVectors / numLinks;
            if (numVectors != jesd204Params.M * numLinks)
            {
                throw new System.Exception("The number of vectors doesn't equal the sum of JESD Dacs (M) for all links.");
            }
            int iCasedStartPct = startPct;
            if (bgw != null)
            {
                bgw.ReportProgress(iCasedStartPct, "Downloading vector... " + iCasedStartPct + "%");
            }
            // Find the 'Count' of the longest vector.  Each vector must be the
            // same length, but the longest vector determines how much memory
            // is being processed and downloaded.
            int maxVectorElemLength = vectorChunkers.Max(t => t.NumSamples);
            int reqUshortMultiple = 0;
            int minUshortLength = 0;
            Jesd204DataValidatorTx.GetRequiredSampleMultipile(jesd204Params, out reqUshortMultiple, out minUshortLength);
            if ((maxVectorElemLength % reqUshortMultiple) != 0)
            {
                // Suggests the next multiple up, so a length of 1000 with a required multiple of
                // 64 suggests 1024.
                int adjVectorLength = ((maxVectorElemLength / reqUshortMultiple) + 1) * reqUshortMultiple;
                throw new System.Exception("The vector length must be a multiple of " + reqUshortMultiple + ".\n" +
                     "Min vector length is " + minUshortLength + ".\nConsider a vector length of " + adjVectorLength + ".");
            }

            // After this rounding the remainder check that follows can never trigger.
            chunkSize = (int)Math.Ceiling((double)(chunkSize) / reqUshortMultiple) * reqUshortMultiple;
            if ((chunkSize % reqUshortMultiple) != 0)
            {
                throw new System.Exception("The target sample chunk size of " + chunkSize + " must be " +
                    " a multiple of " + reqUshortMultiple + ".");
            }
            // Rounds up so a partial last chunk is still sent, so 40000 samples in chunks of 16384
            // gives 3 chunks.
            int maxNumChunks = (int)Math.Ceiling((double)maxVectorElemLength/chunkSize);
            foreach (var t in vectorChunkers)
            {
                // Every chunker is told the longest length, so shorter sources are expected to be
                // handled by the chunker rather than here.
                t.Init(chunkSize, maxVectorElemLength);
            }
            try
            {
            double[][] chunkSamples = new double[iVectorsPerLink][];
            // These buffers are reused for every link and chunk; a buffer is reallocated when a
            // chunk's length differs from it.
            ushort[][] chunkSamplesUshort = new ushort[iVectorsPerLink][];
            for (int i = 0; i < iVectorsPerLink; i++)
            {
                chunkSamplesUshort[i] = new ushort[chunkSize];
            }
            double jesdNpBytes = jesd204Params.Np / 8.0;
            uint nextAddress = startAddress;
            uint sampleCount = 0;
            // Download one chunk at a time
            for (int i = 0; i < maxNumChunks; i++)
            {
                List<byte[][]> framersData = new List<byte[][]>();
                for (int j = 0; j < numLinks; j++)
                {
                    int vectorIndexOffset = j * iVectorsPerLink;
                    for (int k = 0; k < iVectorsPerLink; k++)
                    {
                        chunkSamples[k] = vectorChunkers[vectorIndexOffset + k].GetChunk();
                        if (chunkSamplesUshort[k].Length != chunkSamples[k].Length)
                        {
                            chunkSamplesUshort[k] = new ushort[chunkSamples[k].Length];
                        }
                        for (int l = 0; l < chunkSamples[k].Length; l++)
                        {
                            // Samples are rounded to the nearest integer before the cast, and
                            // values outside 0 to 65535 do not saturate.
                            chunkSamplesUshort[k][l] = (ushort)(Math.Round(chunkSamples[k][l]));
                        }
                        // Counts samples across all vectors and links, which drives the address of
                        // the next chunk.
                        sampleCount += (uint)chunkSamples[k].Length;
                    }
                    // The formatter chain must stay in this order: type conversion, linear
                    // mapping, framing, then lane split.
                    Jesd204DataFormatter formatter = new TypeFormatter(jesd204Params, chunkSamplesUshort);
                    formatter = new LinearMapping(formatter);
                    formatter = new Frames(formatter);
                    formatter = new Lanes(formatter);
                    byte[][] output = (byte[][])formatter.FormatData();
                    framersData.Add(output);
                }
                ADS7MemoryFormatter memoryFormatter = new ADS7MemoryFormatter(framersData);

                byte[] memoryDump = (byte[])memoryFormatter.FormatData();
                if (bgw != null)
                {
                    // Progress is not forwarded to the write itself; this loop reports per chunk
                    // instead.
                    txSubSystemController.WriteMemory(nextAddress, memoryDump, null, iCasedStartPct,
                        overallProcessPct); // Third param
                    // is reserved to control reporting of progress.
                    double newVal = ((double)(i + 1) / maxNumChunks * 100.0);
                    // Scaled by overallProcessPct, so with startPct 0 and a factor of 0.5, the
                    // second of four chunks reports 25.
                    newVal = startPct + newVal * overallProcessPct;
                    // Reports only when the integer percentage advances, which limits the number
                    // of progress events.
                    if ((int)newVal > iCasedStartPct)
                    {
                        iCasedStartPct = (int)Math.Min(newVal, 100);
                        bgw.ReportProgress(iCasedStartPct, "Downloading vector... " + iCasedStartPct + "%");
                    }
                }
                else
                {
                    txSubSystemController.WriteMemory(nextAddress, memoryDump);
                }
                // Derived from the running total rather than the dump length, so with Np of 16 (2
                // bytes per sample) and 32768 samples written, the next chunk starts 65536 bytes
                // past the start.
                nextAddress = (uint)(startAddress + sampleCount * jesdNpBytes);
            }
            if (SetupDmaOnDownloadVector)
            {
                // The playback length is the byte span covered by all chunks, computed from the
                // same sample count as the addresses.
                uint vectorSizeInBytes = (nextAddress - startAddress);
                txSubSystemController.SetupVectorToPlay(startAddress, vectorSizeInBytes);
            }
            }
            finally
            {
            foreach (var t in vectorChunkers)
            {
                // Chunkers are closed whether the download succeeds or throws.
                t.Close();
            }
            }
            return 0;
        }        
    }
}
