/*
 * Drives one JESD204 framer through device registers and turns per-converter sample vectors into
 * lane data for download. Every register-backed property except Reset calls SetPaging before its
 * access, and SetPaging selects this framer, or both framers, in the low four bits of the control
 * register. The link parameters L, F, K, N, Np, M and S are stored minus one. DownloadData pads
 * the vectors, shifts samples by Np − N, packs them into frames and lanes in
 * ProcessTransportLayer, groups the lanes into one or two blocks in FormatDataForLanes, and sends
 * each block through the device's converter interface.
 */
using System;
using System.Collections.Generic;

using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.IXNEBEX3
{
    /// <summary>
    /// Internal is the sync-select bit set and External is the bit clear, as the SyncSelect
    /// property reads and writes it.
    /// </summary>
    public enum SyncSelect
    {
        Internal,
        External
    }

    public class QBF : IJESD204Framer
    {
        const uint QBFCTRL = 17;
        const uint LinkConfigrationControl = 20;
        const uint TransportLayerSamplingConfiguration = 22;
        const uint ILASDelayValue = 25;
        const uint IRPG_InitialILASMultiFrameCounterPhaseOffsetValue = 26;
        const uint KF_ILAS_Configuration = 28;
        const uint ExtendedNumberOfLanesPerLinkValue = 32;
        const uint NumberOfOctetsPerFrameAssignedToTheLink = 33;
        const uint NumberOfFramesPerMultiFrame = 34;
        const uint NumberOfConverterBitsPerSample = 35;
        const uint NumberOfTotalBitsPerSample = 36;
        const uint NumberOfConvertersPerLink = 37;
        const uint NumberOfSamplesPerConverterPerFrameCycle = 38;
        const uint NumberOfControlBitsPerSample = 39;
        const uint ScramblingControl = 40;

        /// <summary>
        /// CTRLPAGESEL and DOWNLOADL0L3ENABLE are the same bit 0. Both the download writes and
        /// SetPaging replace the low four bits of the control register.
        /// </summary>
        const uint QBFCTRL_CTRLPAGESEL = 0x1;
        const uint QBFCTRL_DOWNLOADL0L3ENABLE = 0x1;
        const uint QBFCTRL_DOWNLOADL4L7ENABLE = 0x2;
        const uint QBFCTRL_FRAMER0RESET = 0x10;
        const uint QBFCTRL_FRAMER1RESET = 0x20;
        const uint QBFCTRL_CTRLFRAMERRDSEL = 0x8000;
        const uint LCCSYNCSEL = 0x1;
        const uint LCCSRSTEN = 0x10;
        const uint TLSCSBRES = 0x10;
        const uint TLSCSBRESMASK = 0xF0;
        const uint NCBPSHD = 0x1;
        const uint SCRAMBLINGCONTROL = 0x1;

        IXNEBEX3Device device;

        public QBF(IControllerDevice device, int index)
        {
            this.FramerIndex = index;
            // An explicit cast, so a device that is not an IXNEBEX3Device makes construction throw
            // InvalidCastException.
            this.device = (IXNEBEX3Device)device;
        }
        
        /// <summary>
        /// Reset uses bit 4 for framer 0 and bit 5 for framer 1, without paging. Any other
        /// FramerIndex throws NotSupportedException on read and ArgumentOutOfRangeException on
        /// write.
        /// </summary>
        public bool Reset
        {
            get
            {
                uint val = this.device.ReadRegister(QBFCTRL);
                if (this.FramerIndex == 0)
                {
                    return (val & QBFCTRL_FRAMER0RESET) != 0;
                }
                else if (this.FramerIndex == 1)
                {
                    return (val & QBFCTRL_FRAMER1RESET) != 0;
                }
                else
                    throw new NotSupportedException("Only up to two framers are supported");
            }
            set
            {
                uint val = this.device.ReadRegister(QBFCTRL);
                if (this.FramerIndex == 0)
                {
                    // The other framer's reset bit and all other bits are kept. For example,
                    // control 0x21 with value true for framer 0 writes 0x31.
                    this.device.WriteRegister(QBFCTRL, 
                        (val & ~QBFCTRL_FRAMER0RESET) |                            
                            (value ? QBFCTRL_FRAMER0RESET : 0u));
                }
                else if (this.FramerIndex == 1)
                {
                    this.device.WriteRegister(QBFCTRL, 
                        (val & ~QBFCTRL_FRAMER1RESET) |
                        (value ? QBFCTRL_FRAMER1RESET : 0u));
                }
                else
                    throw new ArgumentOutOfRangeException();
            }
        }

        public SyncSelect SyncSelect
        {
            get 
            {
                this.SetPaging();
                uint val = this.device.ReadRegister(LinkConfigrationControl);
                // A set bit reads as Internal. The setter writes 1 for any value other than
                // External.
                if ((val & LCCSYNCSEL) > 0)
                {
                    return SyncSelect.Internal;
                }
                else
                {
                    return SyncSelect.External;
                }
            }
            set
            {
                this.SetPaging();
                uint val = this.device.ReadRegister(LinkConfigrationControl);
                this.device.WriteRegister(LinkConfigrationControl, (val & ~LCCSYNCSEL)
                    | (uint)(value == SyncSelect.External ? 0 : 1));
            }
        }

        public bool InternalSyncState
        {
            get 
            {
                this.SetPaging();
                uint val = this.device.ReadRegister(LinkConfigrationControl);
                return (val & LCCSRSTEN) != 0;
            }
            set
            {
                this.SetPaging();
                uint val = this.device.ReadRegister(LinkConfigrationControl);
                this.device.WriteRegister(LinkConfigrationControl, (val & ~LCCSRSTEN)
                    | (uint)(value ? LCCSRSTEN : 0));
            }
        }

        public JESD204Revision JESD204Revision 
        {
            get 
            {
                this.SetPaging();
                var val = this.device.ReadRegister(TransportLayerSamplingConfiguration);
                // Only bit 4 is tested, but the setter clears the whole 0xF0 nibble first, so bits
                // 5–7 become zero for either revision. The low subclass bits are kept, so setting
                // Revision1 on 0x31 writes 0x01.
                return (val & TLSCSBRES) == 0 ? JESD204Revision.Revision1 : JESD204Revision.Revision2;
            }
            set
            {
                this.SetPaging();
                var val = this.device.ReadRegister(TransportLayerSamplingConfiguration);
                if (value == JESD204Revision.Revision1)
                {
                    this.device.WriteRegister(TransportLayerSamplingConfiguration, val & ~TLSCSBRESMASK);
                }
                else if (value == JESD204Revision.Revision2)
                {
                    this.device.WriteRegister(TransportLayerSamplingConfiguration, (val & ~TLSCSBRESMASK) | TLSCSBRES);
                }
                else
                    throw new ArgumentOutOfRangeException("Value not supported");
                
            }
        }

        public SubclassMode Subclass
        {
            get
            {
                this.SetPaging();
                uint val = this.device.ReadRegister(TransportLayerSamplingConfiguration);
                // The low three bits hold the subclass: 0 is Disabled, 1 is SubclassOne and 2 is
                // SubclassZero. Codes 3–7 throw. The setter keeps every bit above bit 2, so the
                // revision bit survives.
                if ((val & 7u) == 0) return SubclassMode.Disabled;
                else if ((val & 7u) == 1) return SubclassMode.SubclassOne;
                else if ((val & 7u) == 2) return SubclassMode.SubclassZero;
                else
                    throw new InvalidOperationException("Unknown Subclass");
            }
            set
            {
                this.SetPaging();
                uint val = this.device.ReadRegister(TransportLayerSamplingConfiguration);
                if (value == SubclassMode.Disabled)
                {
                    this.device.WriteRegister(TransportLayerSamplingConfiguration, (val & ~7u));
                }
                else if (value == SubclassMode.SubclassOne)
                {
                    this.device.WriteRegister(TransportLayerSamplingConfiguration, ((val & ~7u) | 1));
                }
                else if (value == SubclassMode.SubclassZero)
                {
                    this.device.WriteRegister(TransportLayerSamplingConfiguration, ((val & ~7u) | 2));
                }
                else
                    throw new ArgumentOutOfRangeException("Value not supported");                
            }
        }

        /// <summary>
        /// ILASDelay, MultiFrameCounterOffset and KF_ILAS_CFG pass the whole register through with
        /// no masking or range check.
        /// </summary>
        public uint ILASDelay
        {
            get
            {
                this.SetPaging();
                return this.device.ReadRegister(ILASDelayValue);
            }
            set
            {
                this.SetPaging();
                this.device.WriteRegister(ILASDelayValue, value);
            }
        }

        public uint MultiFrameCounterOffset
        {
            get
            {
                this.SetPaging();
                return this.device.ReadRegister(IRPG_InitialILASMultiFrameCounterPhaseOffsetValue);
            }
            set
            {
                this.SetPaging();
                this.device.WriteRegister(IRPG_InitialILASMultiFrameCounterPhaseOffsetValue, value);
            }
        }

        public uint KF_ILAS_CFG
        {
            get
            {
                this.SetPaging();
                return this.device.ReadRegister(KF_ILAS_Configuration);
            }
            set
            {
                this.SetPaging();
                this.device.WriteRegister(KF_ILAS_Configuration, value);
            }
        }
        
        /// <summary>
        /// Stored minus one: a register value of 3 reads as L = 4, and setting 4 writes 3. In an
        /// unchecked context, setting 0 wraps to 0xFFFFFFFF.
        /// </summary>
        public uint L { 
            get
            {
                this.SetPaging();
                return this.device.ReadRegister(ExtendedNumberOfLanesPerLinkValue) + 1;
            }
            set
            {
                this.SetPaging();
                this.device.WriteRegister(ExtendedNumberOfLanesPerLinkValue, value - 1);
            }
        }

        public uint F { 
            get
            {
                this.SetPaging();
                return this.device.ReadRegister(NumberOfOctetsPerFrameAssignedToTheLink) + 1;
            }
            set
            {
                this.SetPaging();
                this.device.WriteRegister(NumberOfOctetsPerFrameAssignedToTheLink, value - 1);
            }
        }

        public uint K { 
            get
            {
                this.SetPaging();
                return this.device.ReadRegister(NumberOfFramesPerMultiFrame) + 1;
            }
            set
            {
                this.SetPaging();
                this.device.WriteRegister(NumberOfFramesPerMultiFrame, value - 1);
            }
        }

        /// <summary>
        /// N and Np use the same minus-one encoding. DownloadData shifts every sample left by their
        /// difference.
        /// </summary>
        public uint N {
            get
            {
                this.SetPaging();
                return this.device.ReadRegister(NumberOfConverterBitsPerSample) + 1;
            }
            set
            {
                this.SetPaging();
                this.device.WriteRegister(NumberOfConverterBitsPerSample, value - 1);
            }         
        }

        public uint Np
        {
            get
            {
                this.SetPaging();
                return this.device.ReadRegister(NumberOfTotalBitsPerSample) + 1;
            }
            set
            {
                this.SetPaging();
                this.device.WriteRegister(NumberOfTotalBitsPerSample, value - 1);
            }
        }

        public uint M {
            get
            {
                this.SetPaging();
                return this.device.ReadRegister(NumberOfConvertersPerLink) + 1;
            }
            set
            {
                this.SetPaging();
                this.device.WriteRegister(NumberOfConvertersPerLink, value - 1);
            }
        }

        public uint S
        {
            get
            {
                this.SetPaging();
                return this.device.ReadRegister(NumberOfSamplesPerConverterPerFrameCycle) + 1;
            }
            set
            {
                this.SetPaging();
                this.device.WriteRegister(NumberOfSamplesPerConverterPerFrameCycle, value - 1);
            }
        }

        public bool HD
        {
            get
            {
                this.SetPaging();
                return (this.device.ReadRegister(NumberOfControlBitsPerSample) & NCBPSHD) != 0;
            }
            // The write replaces the whole register with 0 or 1, so any other bits are cleared.
            // The Scrambling setter does the same.
            set
            {
                this.SetPaging();
                this.device.WriteRegister(NumberOfControlBitsPerSample, value ? 1u : 0u);
            }
        }

        public bool Scrambling
        {
            get
            {
                this.SetPaging();
                return (this.device.ReadRegister(ScramblingControl) & SCRAMBLINGCONTROL) != 0;
            }
            set
            {
                this.SetPaging();
                this.device.WriteRegister(ScramblingControl, value ? 1u : 0u);
            }
        }

        public double LineRate
        {
            get
            {
                // Twenty times the converter interface's data clock frequency, with no register
                // access. For example, a clock of 250 gives 5000 in the same units.
                return this.device.ConverterInterface.DataClockFrequency * 20;
            }
        }

        public int FramerIndex { get; }

        /// <summary>
        /// Calls DownloadData directly on the caller's thread. The caller's dataVectors array is
        /// changed in place, because entries are replaced by padded copies and samples are shifted.
        /// </summary>
        public void DownloadDataAsync(UInt16[][] dataVectors)
        {
            this.DownloadData(dataVectors);
        }

        void DownloadData(UInt16[][] dataVectors)
        {
            // The longest length is taken over only the first M vectors, so fewer than M vectors
            // throws IndexOutOfRangeException. M and L are read once because each read performs a
            // paging sequence.
            int maxVectorLength = 0;
            uint M = this.M;
            uint L = this.L;

            for (int i = 0; i < M; i++)
            {
                int len = dataVectors[i].Length;
                if (len > maxVectorLength)
                    maxVectorLength = len;
            }

            for (int i = 0; i < dataVectors.Length; i++)
            {
                // Shorter vectors are replaced by zero-padded copies. For example, lengths 4 and 6
                // both become 6, with two trailing zeros added to the first.
                if (dataVectors[i].Length < maxVectorLength)
                {
                    UInt16[] newData = new UInt16[maxVectorLength];
                    for (int j = 0; j < dataVectors[i].Length; j++)
                    {
                        newData[j] = dataVectors[i][j];
                    }
                    dataVectors[i] = newData;
                }
            }

            //If N != Np
            if (this.Np != this.N)
            {
                //We need to pad out a bit
                int shift = (int)(this.Np - this.N);
                // Samples are left-justified into Np bits. With N = 14 and Np = 16 the shift is 2,
                // so 0x1FFF becomes 0x7FFC. Bits pushed past bit 15 are lost in the ushort cast.
                for (int i = 0; i < dataVectors.GetLength(0); i++)
                {
                    for (int j = 0; j < dataVectors[i].Length; j++)
                    {
                        dataVectors[i][j] = (ushort)(dataVectors[i][j] << shift);
                    }
                }
            }

            byte[][] laneData = this.ProcessTransportLayer(dataVectors);

            //Now calculate the data add to each lane, as a double.

            var lane = new double[L][];
            // Each lane's bytes are paired big-endian into 16-bit words held as doubles; for
            // example, bytes 0x12 and 0x34 give 4660. Integer division drops an odd trailing byte.
            for (int i = 0; i < L; i++)
            {
                lane[i] = new double[laneData[i].Length / 2];
                int k = 0;
                for (int j = 0; j < lane[i].Length; j++)
                {
                    lane[i][j] = ((laneData[i][k] << 8) | laneData[i][k + 1]);
                    k += 2;
                }
            }

            List<double[,]> dataToWrite = this.FormatDataForLanes(lane);

            // One block goes straight to DownloadDataVectorAsync. With two blocks, the control
            // register is written with bit 0 set for the first block and bit 1 for the second,
            // both built from the single earlier read. The 0xFFF0 mask also clears every bit above
            // bit 15.
            if (dataToWrite.Count == 1)
            {
                (this.device.ConverterInterface as IJESD204Interface).DownloadDataVectorAsync(dataToWrite[0]);
            }
            else if (dataToWrite.Count == 2)
            {
                var v = this.device.ReadRegister(QBFCTRL);
                this.device.WriteRegister(QBFCTRL,
                    (v & 0xFFF0) | QBFCTRL_DOWNLOADL0L3ENABLE);
                (this.device.ConverterInterface as IJESD204Interface).DownloadDataVectorDouble2D(dataToWrite[0]);

                this.device.WriteRegister(QBFCTRL,
                    (v & 0xFFF0) | QBFCTRL_DOWNLOADL4L7ENABLE);
                (this.device.ConverterInterface as IJESD204Interface).DownloadDataVectorAsync(dataToWrite[1]);
            }
        }

        /// <summary>
        /// Uses 8 lanes per link. It's assumed that the data in transport layer has resulted in 8 lanes of
        /// 16-bit data.
        /// </summary>
        List<double[,]> FormatDataForLanes(double[][] lane)
        {
            ulong depth = 0;

            for (int i = 0; i < lane.Length; i++)
            {
                if ((ulong)lane[i].Length > depth)
                    depth = (ulong)lane[i].Length;
            }

            // Doubled because two lanes share each column, and each lane adds its full length. For
            // example, lanes of 4 words give 8 rows.
            depth *= 2;

            var data1 = new double[depth, 2];
            var data2 = new double[depth, 2];

            for (int i = 0; i < lane.Length; i++)
            {
                //Convert onto one of two arrays
                int idx = 0;
                // Even lanes start at row 0 and odd lanes at row 2. Lanes 0 and 1 (or 4 and 5)
                // fill column 0, and lanes 2 and 3 (or 6 and 7) fill column 1.
                switch (i)
                {
                    case 1:
                    case 3:
                    case 5:
                    case 7:
                        idx = 2;
                        break;
                }
                for (int j = 0; j < lane[i].Length; j++)
                {
                    // Each step writes two words and idx jumps by 4. With lane 0 = a0..a3 and lane
                    // 1 = b0..b3, column 0 becomes a0 a1 b0 b1 a2 a3 b2 b3.
                    if (i < 4)
                    {
                        data1[idx, i == 0 || i == 1 ? 0 : 1] = lane[i][j++];
                        data1[idx + 1, i == 0 || i == 1 ? 0 : 1] = lane[i][j];
                        idx += 4;
                    }
                    else
                    {
                        data2[idx, i == 4 || i == 5 ? 0 : 1] = lane[i][j++];
                        data2[idx + 1, i == 4 || i == 5 ? 0 : 1] = lane[i][j];
                        idx += 4;
                    }
                }
            }

            // Lanes 0–3 always fill the first block. The second block is returned only when there
            // are more than four lanes, which sends DownloadData down its two-step path.
            if (lane.Length > 4)
                return new List<double[,]>() { data1, data2 };
            else
                return new List<double[,]>() { data1 };
        }

        /// <summary>
        /// Writes the control value with bit 0 set, reads the lane-count register, then rewrites
        /// the low four bits with the framer selection. The selection is 3 when bit 15 is set and 1
        /// &lt;&lt; FramerIndex otherwise. For example, control 0x8000 is written as 0x8001 and
        /// then 0x8003. Bits above 15 are cleared.
        /// </summary>
        void SetPaging()
        {
            var val = this.device.ReadRegister(QBFCTRL);
            
            //We mask out the framer numbers and turn on paging.
            this.device.WriteRegister(QBFCTRL, (val | QBFCTRL_CTRLPAGESEL));
            this.device.ReadRegister(ExtendedNumberOfLanesPerLinkValue);
            if ((val & QBFCTRL_CTRLFRAMERRDSEL) != 0)
            {
                val = (val & 0xFFF0u) | 3u; //Framer both
            }
            else
            {
                val = (val & 0xFFF0u) | (1u << this.FramerIndex); //Framer just us
            }
            this.device.WriteRegister(QBFCTRL, val);           
        }

        /// <summary>
        /// Serializes samples big-endian, taking S consecutive samples from each converter in turn
        /// for every frame cycle. It then cuts the byte stream into F-byte frames and deals the
        /// frames round-robin to the L lanes.
        /// </summary>
        private byte[][] ProcessTransportLayer(UInt16[][] data)
        {
            uint M = this.M, S = this.S, F = this.F, L = this.L;
            // Every vector is expected to be as long as data[0], which DownloadData's padding
            // provides.
            if (data.Length != M)
                throw new ArgumentException("First dimension of Data should be M elements", "M");

            //Create one big byte array
            var inBytes = new byte[M * data[0].Length * 2];
            int idx = 0;
            // With M = 2 and S = 1 the bytes run c0[0] high, c0[0] low, c1[0] high, c1[0] low,
            // c0[1] high, and so on. The vector length must be a multiple of S, or ks + s indexes
            // past the end.
            for (uint ks = 0; ks < data[0].Length; ks += S)
            {

                for (int m = 0; m < M; m++)
                {
                    for (uint s = 0; s < S; s++)
                    {
                        inBytes[idx++] = (byte)(data[m][ks + s] >> 8);
                        inBytes[idx++] = (byte)(data[m][ks + s] & 0xFF);
                    }
                }
            }

            //Split into array of F byte frames
            var framesPerConverter = new byte[inBytes.Length / F][];
            idx = 0;
            for (int i = 0; i < framesPerConverter.Length; i++)
            {
                framesPerConverter[i] = new byte[F];
                for (uint j = 0; j < F; j++)
                {
                    framesPerConverter[i][j] = inBytes[idx];
                    idx++;
                }
            }

            //Split data in to each lane 
            var lane = new byte[L][];

            for (uint i = 0; i < L; i++)
            {
                //Determine lane depth
                lane[i] = new byte[((framesPerConverter.Length + L - 1 - i) / L) * (uint)F];
                int index = 0;
                for (uint j = i; j < framesPerConverter.Length; j += L)
                {
                    for (int k = 0; k < framesPerConverter[j].Length; k++)
                    {
                        lane[i][index++] = framesPerConverter[j][k];
                    }
                }
            }

            return lane;
        }
    }
}
