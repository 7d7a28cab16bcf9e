/*
 * Implements the JESD204 transmit interface on top of an ISubSystemController. Most properties
 * forward to its JESD parameter, mode, trigger, PLL and link sub-controllers. Only
 * SetupDmaOnDownloadVector and VectorSampleResolution are stored here, and both the constructor
 * and Reset set them to their defaults. A download checks the vector count and length, then reads
 * the vectors chunk by chunk. Each chunk is rounded to ushort samples, formatted per framer,
 * merged for memory and written at an advancing address. At the end the whole region can
 * optionally be set up for playback.
 */
using DortaTor.Csa;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using DortaTor.IXNEBEX.Interfaces;
using MemoryPriority = DortaTor.IXNEBEX.Interfaces.MemoryPriority;
using DortaTor.Vector.Common.VectorChunker;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.Jesd204
{
    public class Ads7SeriesJesd204Tx : IJESD204CoreInterfaceTx
    {
        private ISubSystemController txSubSystemController;

        public Ads7SeriesJesd204Tx(ISubSystemController txSubSystemController)
        {
            this.txSubSystemController = txSubSystemController;
            this.SetupDmaOnDownloadVector = true;
            this.VectorSampleResolution = 16;
        }

        #region IJESD204CoreInterfaceTx interface methods
        public int FramerCount
        {
            get { return txSubSystemController.Links.Count; }
            // Only 1 or 2 framers are accepted. The setter reconfigures with the current JESD
            // parameters, so those parameters carry over. The getter reads Links.Count, which
            // reflects what Configure produced.
            set
            {
                if (value < 1 || value > 2)
                {
                    throw new ArgumentException("Only 1 or 2 framers is supported.");
                }

                IJesd204Params oldJesd204Params = txSubSystemController.GetJesd204Params();

                txSubSystemController.Configure(value, oldJesd204Params);
            }
        }

        public IJESD204CoreFramer[] Framers
        {
            get { return txSubSystemController.Links.ToArray(); }
        }

        public int LaneCount
        {
            // Counts only the active lanes, summed over every link.
            get { return txSubSystemController.Links.SelectMany(l => l.ActiveLanes).Count(); }
        }

        public IJESD204CoreLane[] Lanes
        {
            get { return txSubSystemController.Links.SelectMany(l => l.ActiveLanes).ToArray(); }
        }

        public DDRMemorySelect DDRMemory
        {
            // Any DdrSelect value other than 0 reads back as DDR2.
            get { return (txSubSystemController.DdrSelect == 0)?DDRMemorySelect.DDR1:DDRMemorySelect.DDR2; }
            // DDR1 is stored as 0 and anything else as 1.
            set { txSubSystemController.DdrSelect = (value == DDRMemorySelect.DDR1)?0:1; }
        }

        public bool EnableSysRefSourcing
        {
            get { return txSubSystemController.Jesd204ModeController.EnableSysRefSourcing; }
            set { txSubSystemController.Jesd204ModeController.EnableSysRefSourcing = value; }
        }


        public bool Enable
        {
            get { return txSubSystemController.Enable; }
            set { txSubSystemController.Enable = value; }
        }

        // Starts with "M" because M is already used for M Converters.
        public int MFRAMES
        {
            get { return txSubSystemController.Jesd204ParamsController.MFrames; }
            // These setters cast to byte, so values above 255 wrap around. For example, 300
            // becomes 44.
            set { txSubSystemController.Jesd204ParamsController.MFrames = (byte)value; }
        }

        public int L
        {
            get { return txSubSystemController.Jesd204ParamsController.L; }
            set { txSubSystemController.Jesd204ParamsController.L = (byte)value; }
        }

        public int F
        {
            get { return txSubSystemController.Jesd204ParamsController.F; }
            set { txSubSystemController.Jesd204ParamsController.F = (byte)value; }
        }

        public int K
        {
            get { return txSubSystemController.Jesd204ParamsController.K; }
            set { txSubSystemController.Jesd204ParamsController.K = (byte)value; }
        }

        public int N
        {
            get { return txSubSystemController.Jesd204ParamsController.N; }
            set { txSubSystemController.Jesd204ParamsController.N = (byte)value; }
        }

        public int Np
        {
            get { return txSubSystemController.Jesd204ParamsController.Np; }
            set { txSubSystemController.Jesd204ParamsController.Np = (byte)value; }
        }

        public int M
        {
            get { return txSubSystemController.Jesd204ParamsController.M; }
            set { txSubSystemController.Jesd204ParamsController.M = (byte)value; }
        }

        public int S
        {
            get { return txSubSystemController.Jesd204ParamsController.S; }
            set { txSubSystemController.Jesd204ParamsController.S = (byte)value; }
        }

        public bool HD
        {
            get { return txSubSystemController.Jesd204ParamsController.HD; }
            set { txSubSystemController.Jesd204ParamsController.HD = value; }
        }

        public bool Scrambling
        {
            get { return txSubSystemController.Jesd204ParamsController.Scrambling; }
            set { txSubSystemController.Jesd204ParamsController.Scrambling = value; }
        }

        public int CF
        {
            get { return txSubSystemController.Jesd204ParamsController.CF; }
            set { txSubSystemController.Jesd204ParamsController.CF = (byte)value; }
        }

        public int CS
        {
            get { return txSubSystemController.Jesd204ParamsController.CS; }
            set { txSubSystemController.Jesd204ParamsController.CS = (byte)value; }
        }

        public SubclassMode Subclass
        {
            get { return txSubSystemController.Jesd204ParamsController.SubClass; }
            set { txSubSystemController.Jesd204ParamsController.SubClass = value; }
        }
        public double LineRate
        {
            get { return txSubSystemController.LineRate; }
        }

        public MemoryPriority MemoryPriority
        {
            // If the controller is not an IDownloadController, the getter reports Playback and the
            // setter does nothing. Converting between the two MemoryPriority enums goes by
            // underlying value.
            get { return (MemoryPriority)((txSubSystemController as IDownloadController)?.MemoryPriority ?? Ads7SeriesCommon.MemoryPriority.Playback); }
            set { txSubSystemController.RunIfType<IDownloadController>(c => { c.MemoryPriority = (Ads7SeriesCommon.MemoryPriority)value; }); }
        }

        public bool SetupDmaOnDownloadVector
        {
            // Read at the end of each download to decide whether playback of the written region is
            // set up.
            get; set;
        }

        public int VectorSampleResolution
        {
            get; set;
        }

        public TriggerOutMode TriggerOutMode
        {
            get { return txSubSystemController.Jesd204TriggerController.TriggerOutMode; }
            set { txSubSystemController.Jesd204TriggerController.TriggerOutMode = value; }
        }

        public TriggerInMode TriggerInMode
        {
            get { return txSubSystemController.Jesd204TriggerController.TriggerInMode; }
            set { txSubSystemController.Jesd204TriggerController.TriggerInMode = value; }
        }

        public TriggerInPolarity TriggerInPolarity
        {
            get { return txSubSystemController.Jesd204TriggerController.TriggerInPolarity; }
            set { txSubSystemController.Jesd204TriggerController.TriggerInPolarity = value; }
        }

        public TriggerInStatus TriggerInStatus
        {
            get { return txSubSystemController.Jesd204TriggerController.TriggerInStatus; }
        }

        public bool TriggerInIsTriggered
        {
            get { return txSubSystemController.Jesd204TriggerController.TriggerInIsTriggered; }
        }

        public void DownloadVector(IVectorChunker[] dataVectorsLink1, BackgroundWorker bgw = null, int startPct = 0, double overallProcessPct = 0.0, uint address=0)
        {
            // The vector count must equal M times the number of links, or the download throws.
            DownloadDataToAllFramersInChunks(address, dataVectorsLink1, txSubSystemController.GetJesd204Params(), bgw, startPct, overallProcessPct);
        }

        public void DownloadVector(IVectorChunker[] dataVectorsLink1, IVectorChunker[] dataVectorsLink2, BackgroundWorker bgw, int startPct, double overallProcessPct, uint address = 0)
        {
            // Link 1 vectors come first, then link 2. The order matters because framer f takes
            // vectors f*dacPerFramerCount onward.
            IVectorChunker[] dataVectorCount = new IVectorChunker[dataVectorsLink1.GetLength(0) + dataVectorsLink2.GetLength(0)];
            int k = 0;

            foreach (IVectorChunker data in dataVectorsLink1)
            {
                dataVectorCount[k] = data; k++;
            }

            foreach (IVectorChunker data in dataVectorsLink2)
            {
                dataVectorCount[k] = data; k++;
            }

            DownloadDataToAllFramersInChunks(address, dataVectorCount, txSubSystemController.GetJesd204Params(), bgw, startPct, overallProcessPct);
        }

        public void Reset()
        {
            txSubSystemController.Reset();

            // Runs after the controller reset, so the reconfiguration uses the JESD parameters as
            // they stand after that reset.
            this.FramerCount = 1;
            this.SetupDmaOnDownloadVector = true;
            this.VectorSampleResolution = 16;
        }

        public void SetSignalLAPort(string signal, int location)
        {
            txSubSystemController.SignalLocationMapController.SetSignalMapping(signal, location);
        }

        public int GetSignalLAPort(string signal)
        {
            return txSubSystemController.SignalLocationMapController.GetSignalMapping(signal);
        }

        public bool SyncClocks(bool forceReset)
        {
            // Selects a PLL first, then reports the lock state of whichever PLL is now active.
            txSubSystemController.AutoSelectPll(forceReset);

            return txSubSystemController.ActivePll.IsLocked;
        }

        public string GetStatus()
        {
            StringBuilder jesd204Status = new StringBuilder();

            jesd204Status.AppendFormat("Tx: {0} framers", this.FramerCount);
            jesd204Status.AppendLine();

            // The PLL type is taken from its Name. Any name not containing "QPllController" is
            // reported as Cpll.
            bool isQpll = this.txSubSystemController.ActivePll.Name.Contains("QPllController");
            bool isLocked = this.txSubSystemController.ActivePll.IsLocked;
            jesd204Status.AppendFormat("  Pll: " + ((isQpll) ? "Qpll" : "Cpll") + (isLocked ? " Locked" : " Not-Locked"));
            jesd204Status.AppendLine();

            int numLinks = this.txSubSystemController.Links.Count;
            // A link index at or beyond the link count reports disabled and NoSignal, so both link
            // lines always appear.
            bool txEnabled0 = (numLinks > 0) ? this.txSubSystemController.Links[0].IsEnabled : false;
            bool txEnabled1 = (numLinks > 1) ? this.txSubSystemController.Links[1].IsEnabled : false;

            jesd204Status.AppendFormat("  TxEnabled_0: " + ((txEnabled0 == true) ? "enabled" : "disabled") +
                                               "  TxEnabled_1: " + ((txEnabled1 == true) ? "enabled" : "disabled"));
            jesd204Status.AppendLine();

            SyncState sync0 = (numLinks > 0) ? this.txSubSystemController.Links[0].SyncState : SyncState.NoSignal;
            SyncState sync1 = (numLinks > 1) ? this.txSubSystemController.Links[1].SyncState : SyncState.NoSignal;
            jesd204Status.AppendFormat("  Sync0: " + sync0.ToString());
            jesd204Status.AppendLine();
            jesd204Status.AppendFormat("  Sync1: " + sync1.ToString());
            jesd204Status.AppendLine();

            return jesd204Status.ToString();
        }
        
        public bool VectorIsValid<T>(T[][] vector, out string msg)
        {
            return VectorIsValid<T>(this.M, this.L, this.S, this.F, this.Np, vector, out msg);
        }      

        public bool VectorIsValid<T>(int m, int l, int s, int f, int np, T[][] vector, out string msg)
        {
            Jesd204DataValidatorTx txValidator = new Jesd204DataValidatorTx();
            // Only M, L, S, F and Np are copied into the parameters checked, and any failure
            // message is returned through msg.
            bool jesdParamCheck = txValidator.IsValid<T>(vector, new Jesd204Params() { M=(byte)m, L=(byte)l, S=(byte)s, F=(byte)f, Np=(byte)np }, 64);

            msg = txValidator.Message;

            return jesdParamCheck;
        }

        public void GetVectorSamplesPerDac(out int sampleMultiple, out int minSamples)
        {
            GetVectorSamplesPerDac(this.M, this.L, this.S, this.F, this.Np, out sampleMultiple, out minSamples);
        }

        public void GetVectorSamplesPerDac(int m, int l, int s, int f, int np, out int sampleMultiple, out int minSamples)
        {
            // Builds the same five-field parameter set as VectorIsValid and returns the
            // validator's required sample multiple and minimum sample count.
            Jesd204DataValidatorTx.GetRequiredSampleMultipile(new Jesd204Params() { M = (byte)m, L = (byte)l, S = (byte)s, F = (byte)f, Np = (byte)np }, 
                                                              out sampleMultiple, 
                                                              out minSamples);
        }
        #endregion

        private int DownloadDataToAllFramersInChunks(
            uint startAddress,
            IVectorChunker[] vectorChunkers, 
            IJesd204Params jesd204Params, 
            BackgroundWorker bgw = null, 
            int startPct = 0, 
            double overallProcessPct = 0.0)
        {
            const int CHUNK_SIZE = 16384;
            int dacCount = vectorChunkers.Length;
            int numFramers = txSubSystemController.Links.Count;
            // Integer division. The check below makes it exact; for example, 4 vectors over 2
            // links gives 2 per framer.
            int dacPerFramerCount = dacCount / numFramers;
            int pct = startPct;

            if (dacCount != jesd204Params.M * numFramers)
            {
                throw new Exception("The number of vectors doesn't equal the sum of JESD Dacs (M) for all links.");
            }

            if (bgw != null)
            {
                bgw.ReportProgress(pct, "Downloading vector... " + pct.ToString() + "%");
            }

            // The download length is that of the longest vector.
            int sampleCount = vectorChunkers.Max(t => t.NumSamples);

            // currently we will download the max number of samples required by all dacs.

            // So that too-small vector portions aren't burst-copied to the FPGA
            int sampleMultiple = 0;
            int minSamples = 0;
            Jesd204DataValidatorTx.GetRequiredSampleMultipile(jesd204Params, out sampleMultiple, out minSamples);

            // For example, with a multiple of 8 and 100 samples, the remainder is 4 and the
            // suggested length is (12 + 1) * 8 = 104. This throws before any vector is opened.
            if (sampleCount % sampleMultiple != 0)
            {
                int correctLength = ((sampleCount / sampleMultiple) + 1) * sampleMultiple;

                throw new Exception("The vector length must be a multiple of " + sampleMultiple.ToString() + "." +
                                     "\nMin vector length is " + minSamples.ToString() + "." +
                                     "\nConsider a vector length of " + correctLength.ToString() + ".");
            }

            // Need to increase the chunk size if it is too small because otherwise the first burst to the FPGA will contain invalid data.
            int samplesPerChunk = CHUNK_SIZE;
            // Rounds the chunk up to a multiple of sampleMultiple. For example, a multiple of 24
            // gives ceil(682.67) * 24 = 16392.
            samplesPerChunk = (int)Math.Ceiling(samplesPerChunk / (double)sampleMultiple) * sampleMultiple;

            // enforce it one more time to make sure
            if ((samplesPerChunk % sampleMultiple) != 0)
            {
                throw new Exception("The target sample chunk size of " + samplesPerChunk.ToString() + " must be  a multiple of " + sampleMultiple.ToString() + ".");
            }

            // For example, 40000 samples with 16384-sample chunks gives 3 chunks, and the last one
            // holds 7232 samples.
            int chunkCount = (int)Math.Ceiling(sampleCount / (double)samplesPerChunk);


            // Open Vector Files
            foreach (IVectorChunker vector in vectorChunkers)
            {
                // Every vector must be initialised with the chunk size and total length before
                // GetChunk is called.
                vector.Init(samplesPerChunk, sampleCount);
            }

            try
            {

            // These buffers are reused for each framer and chunk; a buffer is reallocated when a
            // chunk's length differs from it, as the shorter final chunk does.
            double[][] dataChunk = new double[dacPerFramerCount][];
            ushort[][] usDataChunk = new ushort[dacPerFramerCount][];
            for (int i = 0; i < dacPerFramerCount; i++)
            {
                usDataChunk[i] = new ushort[samplesPerChunk];
            }

            // Np / 8 turns a sample count into bytes, so Np 16 gives 2 bytes per sample.
            // bytesDownloaded adds up samples across all DACs, not bytes.
            double counterFactor = jesd204Params.Np / 8.0;
            uint counter = startAddress;
            uint bytesDownloaded = 0;

            for (int j = 0; j < chunkCount; j++)
            {
                List<byte[][]> formattedDataList = new List<byte[][]>();

                for (int fmrCount = 0; fmrCount < numFramers; fmrCount++)
                {
                    int fmrChOffset = fmrCount * dacPerFramerCount;

                    for (int dacCount2 = 0; dacCount2 < dacPerFramerCount; dacCount2++)
                    {
                        // Framer fmrCount takes a consecutive block of vectors starting at
                        // fmrChOffset.
                        dataChunk[dacCount2] = vectorChunkers[fmrChOffset + dacCount2].GetChunk();
                        if (usDataChunk[dacCount2].Length != dataChunk[dacCount2].Length)
                        {
                            usDataChunk[dacCount2] = new ushort[dataChunk[dacCount2].Length];
                        }

                        // With shiftAmount at 0 the shift leaves each rounded sample unchanged.
                        int shiftAmount = 0;

                        for (int k = 0; k < dataChunk[dacCount2].Length; k++)
                        {
                            usDataChunk[dacCount2][k] = (ushort)Math.Round(dataChunk[dacCount2][k]);
                            usDataChunk[dacCount2][k] = (ushort)(usDataChunk[dacCount2][k] << shiftAmount);
                        }
                        bytesDownloaded = bytesDownloaded + (uint)dataChunk[dacCount2].Length;
                    }

                    // The ushort samples for one framer pass through TypeFormatter, LinearMapping,
                    // Frames and Lanes. The result is one byte[][] per framer.
                    byte[][] formattedData =
                        (byte[][])new Lanes(new Frames(new LinearMapping(
                            new TypeFormatter(jesd204Params, usDataChunk))))
                            .FormatData();

                    formattedDataList.Add(formattedData);
                }

                // The per-framer results are merged into a single byte array, written at the
                // current address.
                byte[] formattedDataMem = new ADS7MemoryFormatter(formattedDataList).FormatData();

                txSubSystemController.WriteMemory(counter, formattedDataMem);

                if (bgw != null)
                {
                    // For example, chunk 2 of 4 gives 50%. With startPct 10 and overallProcessPct
                    // 0.5 that is 10 + 25 = 35. Progress is reported only when the whole percent
                    // rises, and it is capped at 100.
                    double percentage = ((j + 1) / (double)chunkCount * 100.0);
                    percentage = startPct + (percentage * overallProcessPct);
                    if ((int)percentage > pct)
                    {
                        pct = (int)Math.Min(percentage, 100);
                        bgw.ReportProgress(pct, "Downloading vector... " + pct.ToString() + "%");
                    }
                }

                // increment the address for the next iteration
                counter = startAddress + (uint)(bytesDownloaded * counterFactor);
            }

            if (this.SetupDmaOnDownloadVector == true)
            {
                // counter has advanced by all samples times Np/8. For example, 2 framers of 2 DACs
                // with 16384 samples each at Np 16 give 131072 bytes.
                uint totalBytes = counter - startAddress;
                txSubSystemController.RunIfType<IDownloadController>((c) => { c.SetupVectorToPlay(startAddress, totalBytes); });
            }

            }
            finally
            {
                // The vectors are closed whether the download succeeds or throws.
                foreach (IVectorChunker vector2 in vectorChunkers)
                {
                    // Runs on success and on any exception inside the try, so every opened vector
                    // is closed.
                    vector2.Close();
                }
            }

            // Always 0, and both DownloadVector overloads discard it.
            return 0;
        }
    }
}
