using System;
using System.Linq;
using System.ComponentModel;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Lvds
{
    public class LvdsTxController : DortaTor.IXNEBEX.Interfaces.ILvdsCoreTx
    {
        IAds7FpgaRegIo regIo;
        IAds7FpgaMemIo memIo;
        IAds7FpgaMemIo memIoDdr1;
        IAds7FpgaMemIo memIoDdr2;

        public LvdsTxController(IAds7FpgaRegIo regIo, IAds7FpgaMemIo memIoDdr1, IAds7FpgaMemIo memIoDdr2)
        {
            this.regIo = regIo;
            this.memIoDdr1 = memIoDdr1;
            this.memIoDdr2 = memIoDdr2;
            // DdrSelect 0 picks memIoDdr1; any other value picks memIoDdr2.
            DdrSelect = 0;
            StartOfVectorTriggerOutputEnable = true;
        }
        public int DataWidth { get; set; }
        public int DdrSelect {
            get
            {
                // Reports 1 whenever memIo is not memIoDdr1, including when both DDR interfaces
                // are the same object.
                return memIo == memIoDdr1 ? 0 : 1;               
            }
            set
            {
                memIo = value == 0 ? memIoDdr1 : memIoDdr2 ;
            }
        }
        public ulong PlayStartAddress
        {
            get { return regIo.ReadRegister32(FPGARegisterMap.FMC_LVDS.RDMA_ADDR3.Address); }
            set { regIo.WriteRegister32(FPGARegisterMap.FMC_LVDS.RDMA_ADDR3.Address, (UInt32)value); }
        }
        /// <summary>
        /// Playback length; the hardware register holds twice this value.
        /// </summary>
        public ulong PlayLength
        {
            get { return regIo.ReadRegister32(FPGARegisterMap.FMC_LVDS.RDMA_BC3.Address)/2; }
            // The register holds twice the length, so setting 1000 writes 2000, and the getter
            // halves the value back. The setter casts to UInt32 before doubling, so high bits of a
            // large value are lost.
            set { regIo.WriteRegister32(FPGARegisterMap.FMC_LVDS.RDMA_BC3.Address, (UInt32)value*2); }
        }

        public bool Enable
        {
            get { return (regIo.ReadRegister(FPGARegisterMap.FMC_LVDS.CSR_3.Address) & 0x01) != 0; }
            set { int data = regIo.ReadRegister(FPGARegisterMap.FMC_LVDS.CSR_3.Address); data = value ? data | 0x01 : data & ~0x01; regIo.WriteRegister(FPGARegisterMap.FMC_LVDS.CSR_3.Address, (byte)data); }
        }

        public bool StartOfVectorTriggerOutputEnable
        {
            get { return (regIo.ReadRegister(FPGARegisterMap.FMC_LVDS.SMA_CTRL.Address) & 0x01) != 0; }
            set { int data = regIo.ReadRegister(FPGARegisterMap.FMC_LVDS.SMA_CTRL.Address); data = value ? data | 0x01 : data & ~0x01; regIo.WriteRegister(FPGARegisterMap.FMC_LVDS.SMA_CTRL.Address, (byte)data); }
        }

        public bool DownloadDataVector<T>(T[,] data, BackgroundWorker bgw = null) where T : struct
        {
            // The sample count is twice the longer dimension of the array, so a 2 x 500 array
            // gives 1000 samples.
            return DownloadAnyVectorType<T>(data, (uint)(2 * Math.Max(data.GetLength(0), data.GetLength(1))), bgw);
        }

        public bool DownloadInterleavedDataVector<T>(T[] data, BackgroundWorker bgw = null) where T : struct
        {
            int sampleCount = data.Length;
            // Samples are split alternately across two lanes: even indexes go to row 0 and odd
            // indexes to row 1. With an odd count, the last slot of row 1 stays default(T).
            T[,] tempBuffer = new T[2, (int)Math.Ceiling((double)sampleCount / 2)];
            int tmpsampleCounter = 0;
            for (int i = 0; i < tempBuffer.GetLength(1); i++)
            {
                for (int j = 0; j < 2 && tmpsampleCounter < sampleCount; j++)
                {
                    tempBuffer[j, i] = data[tmpsampleCounter++];
                }
            }
            return DownloadAnyVectorType<T>(tempBuffer, (uint)data.Length, bgw);
        }

        private bool DownloadAnyVectorType<T>(T[,] data, UInt32 sampleCount, BackgroundWorker bgw) where T:struct
        {
            // We always need to pass data to the FPGA vector using 1 of 2 lanes. So we need to write data to the FPGA vector over 2 loops in the order in which the DACs will see the data.
            UInt32 dataBlocks = 1; // This controls how much data should be written to the FPGA at a time. For instance a 20x2 data block will create a 20 (consecutive samples) by 2 (# of lanes) data block.
            // Each loop step takes one value from each lane. For example, 1000 samples give 500
            // steps.
            UInt32 numDataBlockLoops = (sampleCount + 1) / 2 / dataBlocks; // This will organize data on a pet lane basis
            // Memory is written in 16 KiB chunks. Each step adds 4 bytes (2 lanes x 2 bytes), so a
            // chunk holds 4096 steps.
            UInt32 blockSize = 1024 * 16;
            eIndexOrdering indexOrdering = eIndexOrdering.ColumnFirst; // Set it for the data format in T[]
            
            // An array taller than it is wide is taken as samples by lanes, so it is indexed
            // [sample, lane]; otherwise it is indexed [lane, sample].
            if (data.GetLength(0) > data.GetLength(1) && data.GetLength(1) >= 2)
            {
                indexOrdering = eIndexOrdering.RowFirst;              
            }

            // Playback is disabled before the length and memory contents change.
            Enable = false;

            // Set the playback length
            PlayLength = sampleCount;
            UInt32 sampleLocCounter = 0;
            int progress=0;
            UInt32 dataBlockLoopCounter = 0;
            while (dataBlockLoopCounter < numDataBlockLoops)
            {
                // Set a data block size as the number of blocks we want to write to memory at once.
                Byte[] sample = new Byte[blockSize];

                // Create samples
                UInt32 samplePnt = 0;
                while (dataBlockLoopCounter < numDataBlockLoops && samplePnt < blockSize)
                {
                    for (int samplesPerWordLoop = 0; samplesPerWordLoop < 2; samplesPerWordLoop++)
                    {
                        for (UInt32 blockCounter = 0; blockCounter < dataBlocks; blockCounter++)
                        {
                            if (dataBlockLoopCounter + blockCounter >= numDataBlockLoops) break;
                            UInt16 val ;
                            if (indexOrdering == eIndexOrdering.ColumnFirst)
                            {
                                // Values pass through Int32 and are truncated to 16 bits, stored
                                // little-endian. Types that do not convert to Int32 throw here.
                                val = (UInt16)Convert.ToInt32(data[samplesPerWordLoop, dataBlockLoopCounter + blockCounter]);
                            }
                            else
                            {
                                val = (UInt16)Convert.ToInt32(data[dataBlockLoopCounter + blockCounter, samplesPerWordLoop]);
                            }
                            sample[samplePnt++] = (Byte)(val & 0xff); // Low order byte
                            sample[samplePnt++] = (Byte)(val >> 8); // High order byte
                        }
                    }
                    dataBlockLoopCounter += dataBlocks;
                }

                // Download a block of samples
                memIo.WriteMemory(sampleLocCounter, sample);
                if (bgw != null)
                {
                    // Progress is the share of samples packed so far, capped at 100, and is
                    // reported only when the whole percent rises.
                    double dProgress = dataBlockLoopCounter * 2 / (double)sampleCount * 100;
                    if ((int)dProgress > progress) { progress = (Int32)Math.Min(dProgress,100); bgw.ReportProgress(progress, "Downloading vector... " + progress + "%"); }
                }
                // The memory address advances by bytes, not samples.
                sampleLocCounter += (UInt32)(sample.Length);
                
                // Clean things up to prevent out-of-memory conditions
                sample = null;
                GC.Collect();
            }
            data = null;
            GC.Collect();

            return true;
        }

        private enum eIndexOrdering
        {
            ColumnFirst,
            RowFirst,
        }
    }
}
