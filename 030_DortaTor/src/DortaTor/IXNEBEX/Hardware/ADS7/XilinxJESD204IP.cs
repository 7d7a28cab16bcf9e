/*
 * Represents one transmit framer of the ADS7 JESD204 block and turns per-converter sample vectors
 * into the byte stream the board downloads. Link parameters (L, F, K, N, Np, M, S, HD, CS, CF,
 * Scrambling, Subclass, MFRAMES) pass straight through to device.Jesd204Core.Tx, so every framer
 * instance reads and writes the same settings. The four download overloads without an address
 * funnel into the private DownloadData, which pads and shifts the samples, then either splits them
 * across parent.Framers and lays out lanes through ProcessTransportLayer, or interleaves raw
 * samples, and finally picks the SODIMM and hands the bytes to ADS7Device.
 */
using System;
using System.Collections.Generic;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    public class XilinxJESD204IP : JESD204Framer
    {
        /// <summary>
        /// Cast from IHardwareDevice in the constructor; a device of another type throws
        /// InvalidCastException there.
        /// </summary>
        private ADS7Device device;
        /// <summary>
        /// Supplies fmc_select for register addresses and the sibling framers DownloadData splits
        /// data across.
        /// </summary>
        private ADS7_JESD204Interface parent;

        public XilinxJESD204IP(IHardwareDevice device, ADS7_JESD204Interface parent, int index)
            : base(index)
        {
            this.device = (ADS7Device)device;
            this.parent = parent;
        }

        public bool Reset
        {
            get
            {
                // Always reports false without reading hardware.
                return false;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public enum eSyncSelect { Internal, External }
        public eSyncSelect SyncSelect
        {
            get
            {
                // Always reports External without reading hardware.
                return eSyncSelect.External;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool InternalSyncState
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override eJESD204Revision JESD204Revision
        {
            get
            {
                return eJESD204Revision.R05;
            }
            set
            {
                // R05 is the only accepted value; setting it changes nothing and anything else
                // throws.
                if (value != eJESD204Revision.R05)
                    throw new ArgumentOutOfRangeException("Only JESD204B is supported on ADS7");
            }
        }

        public override eSubclass Subclass
        {
            get
            {
                // Values go straight to the shared Tx core with no range check here. DownloadData
                // and ProcessTransportLayer add one to M, S, F and L before use, so those
                // properties hold count minus one.
                return this.device.Jesd204Core.Tx.Subclass;
            }
            set
            {
                this.device.Jesd204Core.Tx.Subclass = value;
            }
        }

        public int MFRAMES
        {
            get
            {
                return this.device.Jesd204Core.Tx.MFRAMES;
            }
            set
            {
                this.device.Jesd204Core.Tx.MFRAMES = value;
            }
        }

        public override int L
        {
            get
            {
                return this.device.Jesd204Core.Tx.L;
            }
            set
            {
                this.device.Jesd204Core.Tx.L = value;
            }
        }

        public override int F
        {
            get
            {
                return this.device.Jesd204Core.Tx.F;
            }
            set
            {
                this.device.Jesd204Core.Tx.F = value;
            }
        }

        public override int K
        {
            get
            {
                return this.device.Jesd204Core.Tx.K;
            }
            set
            {
                this.device.Jesd204Core.Tx.K = value;
            }
        }

        public override int N
        {
            get
            {
                return this.device.Jesd204Core.Tx.N;
            }
            set
            {
                this.device.Jesd204Core.Tx.N = value;
            }
        }

        public override int Np
        {
            get
            {
                return this.device.Jesd204Core.Tx.Np;
            }
            set
            {
                this.device.Jesd204Core.Tx.Np = value;
            }
        }

        public override int M
        {
            get
            {
                return this.device.Jesd204Core.Tx.M;
            }
            set
            {
                this.device.Jesd204Core.Tx.M = value;
            }
        }

        public override int S
        {
            get
            {
                return this.device.Jesd204Core.Tx.S;
            }
            set
            {
                this.device.Jesd204Core.Tx.S = value;
            }
        }

        public override bool HD
        {
            get
            {
                return this.device.Jesd204Core.Tx.HD;
            }
            set
            {
                this.device.Jesd204Core.Tx.HD = value;
            }
        }

        public int CS
        {
            get
            {
                return this.device.Jesd204Core.Tx.CS;
            }
            set
            {
                this.device.Jesd204Core.Tx.CS = value;
            }
        }

        public int CF
        {
            get
            {
                return this.device.Jesd204Core.Tx.CF;
            }
            set
            {
                this.device.Jesd204Core.Tx.CF = value;
            }
        }
        public override bool Scrambling
        {
            get
            {
                return this.device.Jesd204Core.Tx.Scrambling;
            }
            set
            {
                this.device.Jesd204Core.Tx.Scrambling = value;
            }
        }

        public override void DownloadDataAsync(ushort[][] DataVectors, bool ShowProgress)
        {
            // Same path as DownloadData, but ends with the device's asynchronous download.
            DownloadData(DataVectors, ShowProgress, true);
        }

        public override void DownloadData(ushort[][] DataVectors, bool ShowProgress)
        {
            DownloadData(DataVectors, ShowProgress, false);
        }

        public override void DownloadData(double[,] DataVectors, bool ShowProgress)
        {
            // Row i becomes converter vector i; each element is cast to ushort, which drops the
            // fractional part (1234.9 becomes 1234).
            ushort[][] converted = new ushort[DataVectors.GetLength(0)][];
            for (int i = 0; i < converted.Length; i++)
            {
                converted[i] = new ushort[DataVectors.GetLength(1)];
                for (int j = 0; j < converted[i].Length; j++)
                {
                    converted[i][j] = (ushort)DataVectors[i, j];
                }
            }
            DownloadData(converted, ShowProgress, false);
        }

        public override void DownloadData(ushort[,] DataVectors, bool ShowProgress)
        {
            // Copies the rectangular array row by row into the jagged form the private
            // DownloadData works on.
            ushort[][] converted = new ushort[DataVectors.GetLength(0)][];
            for (int i = 0; i < converted.Length; i++)
            {
                converted[i] = new ushort[DataVectors.GetLength(1)];
                for (int j = 0; j < converted[i].Length; j++)
                {
                    converted[i][j] = DataVectors[i, j];
                }
            }
            DownloadData(converted, ShowProgress, false);
        }

        private void DownloadData(ushort[][] DataVectors, bool ShowProgress, bool Async)
        {
            // Finds the longest vector so the next loop can zero-pad shorter ones to that length.
            int maxDataLen = 0;
            int M = this.M + 1;  // Must account for the M field in JESD204 which should be M-1.
            int S = this.S + 1;
            int dataLen;
            for (int i = 0; i < DataVectors.Length; i++)
            {
                dataLen = DataVectors[i].Length;
                if (dataLen > maxDataLen)
                    maxDataLen = dataLen;
            }

            ushort[] tmp;
            for (int i = 0; i < DataVectors.Length; i++)
            {
                // Short vectors are replaced in the caller's array by zero-padded copies: lengths
                // 3 and 5 give two vectors of 5, the first ending in two zeros. The caller's array
                // is changed in place here and by the shift below.
                if (DataVectors[i].Length < maxDataLen)
                {
                    tmp = new ushort[maxDataLen];
                    for (int j = 0; j < DataVectors[i].Length; j++)
                        tmp[j] = DataVectors[i][j];
                    DataVectors[i] = tmp;
                }
            }

            // When Np exceeds N, every sample is shifted left by Np - N: N 14 and Np 16 shift by
            // 2, turning 0x1FFF into 0x7FFC, and bits pushed past 16 are lost in the ushort cast.
            if (this.Np != this.N)
            {
                int offset = this.Np - this.N;
                for (int i = 0; i < DataVectors.GetLength(0); i++)
                {
                    for (int j = 0; j < DataVectors[i].Length; j++)
                    {
                        DataVectors[i][j] = ((ushort)(DataVectors[i][j] << offset));
                    }
                }
            }
            byte[] dataToDownload;

            // Bit 0 of ENB_TRANS clear selects the transport-layer path; set selects the raw
            // interleave in the else branch.
            if ((device.ReadRegister(parent.fmc_select | FPGARegisterMap.FMC_JESD204.ENB_TRANS.Address) & 0x01) == 0x00)
            {
                List<byte[][]> transportData = new List<byte[][]>();
                int numInstancesOfIP = 0;
                int currentArrayIndex = 0;

                int t_M;
                // Vectors are handed out in order, framer.M + 1 per framer: with two framers and
                // an M field of 1, vectors 0 and 1 go to the first and 2 and 3 to the second.
                // Since M reads the shared core, every framer takes the same count, and
                // DataVectors must hold that many per framer.
                foreach (JESD204Framer framer in parent.Framers)
                {
                    t_M = framer.M + 1;
                    ushort[][] subarray = new ushort[t_M][];
                    for (int i = 0; i < t_M; i++)
                    {
                        subarray[i] = DataVectors[currentArrayIndex++];
                    }
                    byte[][] ip_data = ProcessTransportLayer(ref subarray);
                    transportData.Add(ip_data);
                    numInstancesOfIP += 1;
                }
                DataVectors = null;

                int totalLength = 0;
                // Each entry holds L lanes of equal length, so lane count times first-lane length
                // sizes the output exactly.
                foreach (byte[][] ipdata in transportData)
                {
                    totalLength += ipdata.Length * ipdata[0].Length;
                }
                dataToDownload = new byte[totalLength];
                int dataToDownloadIndex = 0;

                // Lanes_t is the byte length of the first instance's first lane; Width_t sets a
                // 4-byte interleave step.
                int Lanes_t = transportData[0][0].Length;
                int Width_t = 4;
                // For each 4-byte step, every instance in framer order, and within it every lane,
                // adds up to 4 bytes: one instance with two 8-byte lanes gives lane0[0..3],
                // lane1[0..3], lane0[4..7], lane1[4..7].
                for (int index = 0; index < Lanes_t; index += Width_t)
                {
                    foreach (byte[][] instance in transportData)
                    {
                        for (int lane = 0; lane < instance.Length; lane++)
                        {
                            for (int i = 0; i < Width_t && index + i < Lanes_t; i++)
                            {
                                dataToDownload[dataToDownloadIndex] = instance[lane][index+i];
                                dataToDownloadIndex++;
                            }
                        }
                    }
                }
            }
            else
            {
                // Raw mode needs exactly M vectors (the M field plus one) and writes two bytes per
                // sample.
                if (DataVectors.Length != M)
                {
                    throw new ArgumentException("First dimension of Data should be M elements", "M");
                }
                dataToDownload = new byte[M * DataVectors[0].Length*2];

                int txByte = 0;
                int index = 0;
                // For each block of S samples, each converter in turn writes its S samples high
                // byte first: with two converters and S of 2 the order is c0[0], c0[1], c1[0],
                // c1[1], c0[2] and so on. The buffer size assumes all vectors match the first
                // one's length, which the padding above ensures.
                while (index < DataVectors[0].Length)
                {
                    for (int lane = 0; lane < M; lane++)
                    {
                        for (int i = 0; i < S && index + i < DataVectors[lane].Length; i++)
                        {
                            dataToDownload[txByte++] = (byte)(DataVectors[lane][index + i] >> 8);
                            dataToDownload[txByte++] = (byte)(DataVectors[lane][index + i] & 0xFF);
                        }
                    }
                    index += S;
                }
            }

            // RDMA_MEM_SELECT 0 picks DIMM1 and any other value DIMM2; this is set on the device
            // before the download call below.
            int theMemory = device.ReadRegister(parent.fmc_select | FPGARegisterMap.FMC_JESD204.RDMA_MEM_SELECT.Address);
            device.MemorySODIMM = theMemory == 0 ? ADS7Device.DIMM.DIMM1 : ADS7Device.DIMM.DIMM2;

            if (Async)
            {
                device.DownloadRawDataAsynchronously(dataToDownload, false);
            }
            else
            {
                device.DownloadRawData(dataToDownload, false);
            }
            dataToDownload = null;
        }

        /// <summary>
        /// Builds one byte array per lane from M equal-length vectors in three stages: interleave
        /// samples into a byte stream, cut it into F-byte frames, and deal frames to lanes in turn.
        /// Data is passed by ref and set to null at the end, clearing the caller's variable.
        /// </summary>
        private byte[][] ProcessTransportLayer(ref ushort[][] Data)
        {
            int M = this.M + 1;  // Must account for the M field in JESD204 which should be M-1.
            int S = this.S + 1;
            int F = this.F + 1;
            int L = this.L + 1;

            if (Data.Length != M)
            {
                throw new ArgumentException("First dimension of Data should be M elements", "M");
            }
            int numSamplesPerConverter = Data[0].Length; // number of samples ie. time sequence length
            int numConverters = Data.Length; // number of converters/channels ie. M of ADC

            int Width = S;
            // Sample count rounded up to a multiple of S: 5 samples with S of 2 give 6, so with 2
            // converters the buffer holds 2 × 6 × 2 = 24 bytes.
            int Lanes = Width * (int)Math.Ceiling((double)numSamplesPerConverter / Width);
            char[] adc_data = new char[numConverters* Lanes*2];
            int index = 0;

            int i = 0;
            // Per block of S samples, each converter writes S samples high byte first; positions
            // past a vector's end get zero bytes, so a last partial block is padded to full width.
            while (i < Data[0].Length)
            {
                for (int chan = 0; chan < numConverters; chan++)
                {
                    for (int lane = 0; lane < Width; lane++)
                    {
                        if (i + lane < Data[chan].Length)
                        {
                            adc_data[index++] = (char)(Data[chan][i + lane] >> 8);
                            adc_data[index++] = (char)(Data[chan][i + lane] & 0xFF);
                        }
                        else
                        {
                            adc_data[index++] = (char)0;
                            adc_data[index++] = (char)0;
                        }
                    }
                }
                i += Width;
            }
            Data = null;
            // Integer division cuts the stream into F-byte frames, so a remainder shorter than F
            // is not copied: 24 bytes with F of 2 give 12 frames.
            char[,] TLtx = new char[adc_data.Length / F, F];

            index = 0;
            for (int j = 0; j < TLtx.GetLength(0); j++)
            {
                for (int k = 0; k < F; k++)
                {
                    TLtx[j, k] = adc_data[index];
                    index += 1;
                }
            }
            adc_data = null;
            byte[][] value = new byte[L][];

            for (int lane = 0; lane < L; lane++)
            {
                // Each lane gets frames/L × F bytes. If the frame count is not a multiple of L,
                // the trailing frames that do not fill every lane are dropped.
                value[lane] = new byte[TLtx.GetLength(0)/L*F];

                int channel_index = 0;
                int j = lane;
                // Frame j goes to lane j mod L: 12 frames over 4 lanes give each lane 3 frames,
                // lane 0 taking frames 0, 4 and 8.
                while (j < TLtx.GetLength(0) / L * L)
                {
                    for (int k = 0; k < TLtx.GetLength(1); k++)
                    {
                        value[lane][channel_index++] = (byte)(TLtx[j,k]);
                    }
                    j += L;
                }
            }
            TLtx = null;
            GC.Collect();  // Explicitly collect.  We have some high memory-use functions to prep data for export.
            return value;
        }

        public override double LineRate
        {
            get
            {
                // Bit 4 of CSR_3 chooses which register's bit 4 is checked, CSR_1 when set and
                // CSR_2 when clear. A set bit there gives 40 × data_clock_freq, e.g. 250 becomes
                // 10000 in the device's units; a clear bit gives 0.
                bool spl0_active = (device.ReadRegister(parent.fmc_select | FPGARegisterMap.FMC_JESD204.CSR_3.Address)
                    & (1 << 4)) > 0;
                if (spl0_active)
                {
                    uint csr_4 = (byte)device.ReadRegister(parent.fmc_select | FPGARegisterMap.FMC_JESD204.CSR_1.Address);
                    if ((csr_4 & (1 << 4)) != 0)
                    {
                        // 40 * base clock frequency
                        return device.data_clock_freq * 40;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    uint csr_5 = (byte)device.ReadRegister(parent.fmc_select | FPGARegisterMap.FMC_JESD204.CSR_2.Address);
                    if ((csr_5 & (1 << 4)) != 0)
                    {
                        return device.data_clock_freq * 40;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        public override eSyncState SyncState
        {
            get
            {
                try
                {
                    // Reads the first framer of the device's Tx core whatever this framer's index;
                    // any exception, such as an empty framer list, reports Lost.
                    return this.device.Jesd204Core.Tx.Framers[0].SyncState;
                }
                catch (Exception)
                {
                    return eSyncState.Lost;
                }
            }
        }

        public uint SyncPinLocation
        {
            get
            {
                // Plain register access with no paging of its own; InitSyncAndSysrefLocations
                // writes this same SYNC_LOC address under two TX_PAGE values.
                return (uint)device.ReadRegister(parent.fmc_select | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address);
            }
            set
            {
                device.WriteRegister(parent.fmc_select | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address, value);
            }
        }

        public uint SysrefPinLocation
        {
            get
            {
                return (uint)device.ReadRegister(parent.fmc_select | FPGARegisterMap.FMC_JESD204.SREF_LOC.Address);
            }
            set
            {
                device.WriteRegister(parent.fmc_select | FPGARegisterMap.FMC_JESD204.SREF_LOC.Address, value);
            }
        }

        public override void DownloadData(uint address, ushort[][] DataVectors, bool ShowProgress)
        {
            throw new NotImplementedException();
        }
    }
}
