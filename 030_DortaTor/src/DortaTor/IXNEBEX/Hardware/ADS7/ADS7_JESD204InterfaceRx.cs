/*
 * Drives the receive side of a JESD204B link on an ADS7 board by reading and writing registers
 * offset by an FMC base address (fmcSelect). Link parameters, the enable bit and the sourcing bits
 * go through JESDCorePagedRegIO, which receives the current framer count and a framer index on
 * each access. Capture counters, DMA address and byte-count registers go straight to the device. A
 * capture runs as SetupCapture, then StartCapture, then ReadCapture, which polls CaptureStatus and
 * decodes the raw memory through a chain of lane, frame and sample formatters. Link parameters are
 * stored one below their counts, and ReadCapture adds one to each before decoding.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    /// <summary>
    /// Holds one framer and ten lanes; the framer objects reach this object's paged register
    /// accessor and FMC base through their parent reference.
    /// </summary>
    public class ADS7_JESD204InterfaceRx : JESD204CoreInterfaceRx
    {
        /// <summary>
        /// Cast from the IHardwareDevice passed in, so a device of any other type makes the
        /// constructor throw InvalidCastException.
        /// </summary>
        internal ADS7Device device;
        /// <summary>
        /// Shared with the XilinxJESD204IPRx framers, which use it for their per-framer reads and
        /// writes.
        /// </summary>
        internal JESDCorePagedRegIO jesdCorePagedRegIO;
        private List<JESD204CoreFramerRx> framers = new List<JESD204CoreFramerRx>();
        private List<JESD204CoreLane> lanes = new List<JESD204CoreLane>();
        private int txPageRegVal, rxPageRegVal;
        /// <summary>
        /// FMC base combined with each register offset; FMCConnector maps 0x300 to connector 0 and
        /// any other value to 1.
        /// </summary>
        internal uint fmcSelect;
        /// <summary>
        /// Builds the paged accessor with the given FMC base, one framer at index 0 and lanes 0
        /// through 9; nothing here changes the lane list afterwards, and LaneCount's setter throws.
        /// </summary>
        public ADS7_JESD204InterfaceRx(IHardwareDevice device, uint fmcSelect)
        {
            this.device = (ADS7Device)device;
            this.fmcSelect = fmcSelect;
            this.jesdCorePagedRegIO = new JESDCorePagedRegIO(device, this.fmcSelect);
            this.framers.Add(new XilinxJESD204IPRx(device, this, 0));
            this.lanes.Add(new XilinxLaneRx(device, 0));
            this.lanes.Add(new XilinxLaneRx(device, 1));
            this.lanes.Add(new XilinxLaneRx(device, 2));
            this.lanes.Add(new XilinxLaneRx(device, 3));
            this.lanes.Add(new XilinxLaneRx(device, 4));
            this.lanes.Add(new XilinxLaneRx(device, 5));
            this.lanes.Add(new XilinxLaneRx(device, 6));
            this.lanes.Add(new XilinxLaneRx(device, 7));
            this.lanes.Add(new XilinxLaneRx(device, 8));
            this.lanes.Add(new XilinxLaneRx(device, 9));
        }

        /// <summary>
        /// Disables the link first, then writes defaults in the stored minus-one form: F = 3 is 4
        /// octets per frame, K = 7 is 8 frames per multiframe, N = Np = 15 is 16 bits, and L, M and
        /// S of 0 decode in ReadCapture as one lane, one converter and one sample.
        /// </summary>
        public override void Reset()
        {
            Enable = false;

            L = 0;
            Subclass = SubclassMode.S1;
            F = 3;
            K = 7;
            Scrambling = true;
            N = 15;
            Np = 15;
            M = 0;
            CS = 0;
            S = 0;
            HD = false;
            CF = 0;
        }
        #region Not Supported for SPI
        public override DDRMemorySelect DDRMemory
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }
        #endregion

        /// <summary>
        /// The getter counts the framer list, and every paged register access in this class passes
        /// this count.
        /// </summary>
        public override int FramerCount
        {
            get
            {
                return framers.Count();
            }
            set
            {
                // Values above 1 are rejected, so the list holds at most one framer; growing adds
                // XilinxJESD204IPRx objects with the next indices, and shrinking removes from the
                // end, so 0 empties the list.
                if (value > 1)
                {
                    throw new System.ArgumentException("Only 1 Rx framer is available.");
                }

                if (value > framers.Count)
                {
                    for (int i = framers.Count; i < value; i++)
                    {
                        framers.Add(new XilinxJESD204IPRx(device, this, i));
                    }
                }
                else if (value < framers.Count)
                {
                    for (int i = framers.Count - 1; i >= value; i--)
                    {
                        framers.Remove(framers[i]);
                    }
                }
            }
        }

        public override JESD204CoreFramer[] Framers
        {
            // ToArray returns a new array, so callers can't add or remove framers through it.
            get { return framers.ToArray(); }
        }

        public override int LaneCount
        {
            get
            {
                return lanes.Count;
            }
            set
            {
                throw new System.NotImplementedException("Lane count is read-only");
            }
        }

        public override JESD204CoreLane[] Lanes
        {
            get { return lanes.ToArray(); }
        }

        /// <summary>
        /// Only SYNC0 and SYSREF are accepted; each writes the location into the matching location
        /// register for framer index 0, while SYNC1 or any other name throws ArgumentException. The
        /// byte cast keeps the low 8 bits, so 260 is written as 4, and a null signal throws
        /// NullReferenceException at the first Equals.
        /// </summary>
        public override void SetSignalLAPort(string signal, int location)
        {
            if (signal.Equals("SYNC0"))
            {
                jesdCorePagedRegIO.WritePagedRegisterRx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address, (byte)location, 0);
            }
            else if (signal.Equals("SYNC1"))
            {
                throw new System.ArgumentException("Undefined signal: " + signal);
            }
            else if (signal.Equals("SYSREF"))
            {
                jesdCorePagedRegIO.WritePagedRegisterRx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.SREF_LOC.Address, (byte)location, 0);
            }
            else
            {
                throw new System.ArgumentException("Undefined signal: " + signal);
            }
        }

        /// <summary>
        /// Mirrors SetSignalLAPort: reads framer 0's SYNC_LOC or SREF_LOC register and throws
        /// ArgumentException for every other name.
        /// </summary>
        public override int GetSignalLAPort(string signal)
        {
            if (signal.Equals("SYNC0"))
            {
                return jesdCorePagedRegIO.ReadPagedRegisterRx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address, 0);
            }
            else if (signal.Equals("SYNC1"))
            {
                throw new System.ArgumentException("Undefined signal: " + signal);
            }
            else if (signal.Equals("SYSREF"))
            {
                return jesdCorePagedRegIO.ReadPagedRegisterRx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.SREF_LOC.Address, 0);
            }
            else
            {
                throw new System.ArgumentException("Undefined signal: " + signal);
            }
        }

        /// <summary>
        /// Bit 0 of CSR_6 on the link-wide page (index -1); the setter does a read-modify-write, so
        /// the other bits of CSR_6, including the sync-sourcing bit 4, stay as they were.
        /// </summary>
        public override bool EnableSysRefSourcing
        {
            get
            {
                byte reg = ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_6.Address);
                return (reg & 0x01) != 0;
            }
            set
            {
                byte reg = ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_6.Address);

                if (value)
                {
                    reg |= 0x01;
                }
                else
                {
                    reg &= 0xFE;
                }

                WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_6.Address, reg);
            }
        }

        /// <summary>
        /// Bit 4 of CSR_6, changed the same way as EnableSysRefSourcing's bit 0; clearing masks
        /// with 0xEF, so 0x13 becomes 0x03.
        /// </summary>
        public override bool EnableSyncSourcing
        {
            get
            {
                byte reg = ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_6.Address);
                return (reg & 0x10) != 0;
            }
            set
            {
                byte reg = ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_6.Address);

                if (value)
                {
                    reg |= 0x10;
                }
                else
                {
                    reg &= 0xEF;
                }

                WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_6.Address, reg);
            }
        }

        public override bool SyncClocks()
        {
            throw new NotImplementedException();
        }

        public override bool SyncClocks(bool forceReset)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds a multi-line text report with the framer count, which PLL is in use and whether
        /// it is locked, the enable bit for framer indices 0 and 1, and the sync state of each
        /// framer in the list.
        /// </summary>
        public override string GetStatus()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Rx: {0} framers", FramerCount);
            sb.AppendLine();

            int stat = device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_3.Address);
            // Bit 0 of CSR_3 decides where to look for lock: set means the QPLL, whose lock flag
            // is bit 4 of CSR_1; clear means the CPLL, whose lock flag is bit 4 of CSR_2.
            bool isUsingQpll = (stat & 0x1) == 0x1;
            bool isPllLocked = false;

            if (isUsingQpll)
            {
                stat = device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_1.Address);
                isPllLocked = (stat & 0x10) == 0x10;
            }
            else
            {
                stat = device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_2.Address);
                isPllLocked = (stat & 0x10) == 0x10;
            }
            sb.AppendFormat("  Pll: " + (isUsingQpll ? "Qpll" : "Cpll") + (isPllLocked ? " Locked" : " Not-Locked"));
            sb.AppendLine();

            // Bit 4 of CSR_4, read here per framer index; it is the same bit the Enable property
            // reads on the link-wide page.
            bool rx0Enab = (jesdCorePagedRegIO.ReadPagedRegisterRx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_4.Address, 0) & 0x10) != 0;      // First framer register
            bool rx1Enab = (jesdCorePagedRegIO.ReadPagedRegisterRx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_4.Address, 1) & 0x10) != 0;      // Second framer register
            sb.AppendFormat("  RxEnabled_0: " + (rx0Enab == true ? "enabled" : "disabled") + "  RxEnabled_1: " + (rx1Enab == true ? "enabled" : "disabled"));
            sb.AppendLine();

            JESD204CoreFramer.eSyncState rx0State = Framers[0].SyncState;
            sb.AppendFormat("  Sync0: " + rx0State);
            sb.AppendLine();

            // The Sync1 line is printed only when the list holds a second framer.
            if (FramerCount > 1)
            {
                JESD204CoreFramer.eSyncState rx1State = Framers[1].SyncState;
                sb.AppendFormat("  Sync1: " + rx1State);
                sb.AppendLine();
            }
            return sb.ToString();
        }

        #region Configuration
        /// <summary>
        /// Bit 4 of CSR_4 on the link-wide page, changed by read-modify-write so the other CSR_4
        /// bits are kept.
        /// </summary>
        public override bool Enable
        {
            get
            {
                byte reg = ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_4.Address);
                return ((reg & 0x10) != 0);
            }
            set
            {
                byte reg = ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_4.Address);

                if (value)
                {
                    reg |= 0x10;
                }
                else
                {
                    reg &= 0xEF;
                }

                WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_4.Address, reg);
            }
        }

        public int FMCConnector
        {
            get
            {
                return (fmcSelect == 0x300) ? 0 : 1;
            }
            // Updates both this object's base and device.fmc_select, which XilinxLaneTx reads for
            // its lane registers; any nonzero value selects 0x400.
            set
            {
                fmcSelect = (value == 0) ? 0x300u : 0x400u;
                this.device.fmc_select = fmcSelect;
            }
        }
        #region Pages: Reconfigurable registers we need to locate in either page0 or page1
        /// <summary>
        /// Gets or sets the JESD204B revision
        /// </summary>
        /// <remarks>Default supported revision is: JESD204B</remarks>
        public override eJESD204Revision JESD204Revision
        {
            get
            {
                return eJESD204Revision.REV_B;
            }
            // The setter stores nothing: REV_B is accepted silently and any other revision throws.
            set
            {
                if (value != eJESD204Revision.REV_B)
                    throw new System.ArgumentOutOfRangeException("Only JESD204B is supported on ADS7");
            }
        }

        /// <summary>
        /// Gets or sets the subclass of operation
        /// </summary>
        public override SubclassMode Subclass
        {
            get
            {
                // The subclass sits in bits 5:4 of REG_MODE; 0x1A gives (0x1A >> 4) & 3 = 1, which
                // is S1, and a code of 3 throws.
                byte regValue = ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                int subclassCode = (regValue >> 4) & 0x3;

                if (subclassCode == 0x00)
                    return SubclassMode.S0;
                else if (subclassCode == 0x01)
                    return SubclassMode.S1;
                else if (subclassCode == 0x02)
                    return SubclassMode.S2;
                else
                    throw new System.ArgumentOutOfRangeException("Subclass = " + subclassCode);
            }
            set
            {
                byte regValue = ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                regValue &= 0xCF;     // Clear out the bits for subclass

                // S0 writes the cleared value back, S1 sets bit 4 and S2 sets bit 5, so 0x3A with
                // S2 becomes 0x0A | 0x20 = 0x2A.
                switch (value)
                {
                    case DortaTor.IXNEBEX.Interfaces.JESD204CoreInterface.SubclassMode.S0:
                        WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MODE.Address, regValue);
                        break;
                    case DortaTor.IXNEBEX.Interfaces.JESD204CoreInterface.SubclassMode.S1:
                        WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MODE.Address, (byte)(regValue | 0x10));
                        break;
                    case DortaTor.IXNEBEX.Interfaces.JESD204CoreInterface.SubclassMode.S2:
                        WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MODE.Address, (byte)(regValue | 0x20));
                        break;
                    default:
                        throw new System.ArgumentException("Invalid Subclass");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of lanes in an ADS7 link
        /// </summary>
        public override int L
        {
            // Like the parameters below, L is a raw byte on the link-wide page with no range
            // check, and the setter's byte cast keeps only the low 8 bits.
            get
            {
                return ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_L.Address);
            }
            set
            {
                WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_L.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets the number of octets per frame (F)
        /// </summary>
        public override int F
        {
            get
            {
                return ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_F.Address);
            }
            set
            {
                WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_F.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets the number of frames per multiframe (K)
        /// </summary>
        public override int K
        {
            get
            {
                return ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_K.Address);
            }
            set
            {
                WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_K.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets N resolution
        /// </summary>
        public override int N
        {
            get
            {
                return ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_N.Address);
            }
            set
            {
                WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_N.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets Np resolution
        /// </summary>
        public override int Np
        {
            get
            {
                return ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_Np.Address);
            }
            set
            {
                WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_Np.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets the number of converters per device (M)
        /// </summary>
        public override int M
        {
            get
            {
                return ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_M.Address);
            }
            set
            {
                WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_M.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets the number of samples per converter (S)
        /// </summary>
        public override int S
        {
            get
            {
                return ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_S.Address);
            }
            set
            {
                WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_S.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets the high-density format
        /// </summary>
        public override bool HD
        {
            // Any nonzero byte reads as true, and the setter writes exactly 0 or 1.
            get
            {
                return ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_HD.Address) != 0;
            }
            set
            {
                WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_HD.Address, (byte)(value == false ? 0 : 1));
            }
        }

        /// <summary>
        /// Gets or sets the control bits per converter sample (CS)
        /// </summary>
        public override int CS
        {
            get
            {
                return ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_CS.Address);
            }
            set
            {
                WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_CS.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets the number of control words per frame clock cycle per converter (CF)
        /// </summary>
        public override int CF
        {
            get
            {
                return ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_CF.Address);
            }
            set
            {
                WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_CF.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets whether the data is scrambled
        /// </summary>
        public override bool Scrambling
        {
            // Uses the same 0/1 byte encoding as HD.
            get
            {
                return ReadPagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_SCR.Address) != 0;
            }
            set
            {
                WritePagedRxRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_SCR.Address, (byte)(value == false ? 0 : 1));
            }
        }
        #endregion // RECONFIG

        /// <summary>
        /// Gets the dataclk rate of the link
        /// </summary>
        /// <remarks>Returns a value of zero if clock is faulty</remarks>
        public override double LineRate
        {
            get
            {
                // The counter is four byte registers with RX_CNTR3 as the most significant byte,
                // and the rate is that count times 400: a count of 0x00989680 (10,000,000) gives
                // 4,000,000,000. All four bytes at 0xFF form UInt32.MaxValue, which yields 0.0.
                double serialRate;
                uint sysclk = (uint)
                    (device.ReadRegister(fmcSelect | (FPGARegisterMap.FMC_JESD204.RX_CNTR3.Address)) << 24
                    | device.ReadRegister(fmcSelect | (FPGARegisterMap.FMC_JESD204.RX_CNTR2.Address)) << 16
                    | device.ReadRegister(fmcSelect | (FPGARegisterMap.FMC_JESD204.RX_CNTR1.Address)) << 8
                    | device.ReadRegister(fmcSelect | (FPGARegisterMap.FMC_JESD204.RX_CNTR0.Address)));
                if (sysclk != UInt32.MaxValue)
                    serialRate = (sysclk * 10.0 * 40.0);
                else
                    serialRate = 0.0;

                return serialRate;
            }
        }
        #endregion // CONFIG
        #region Pages: Miscellaneous operation
        /// <summary>
        /// Passes index -1 for link-wide registers, unlike the per-framer accesses that pass 0, 1
        /// or a framer index; both kinds go through the same accessor with the current framer
        /// count.
        /// </summary>
        private byte ReadPagedRxRegister(uint register)
        {
            return jesdCorePagedRegIO.ReadPagedRegisterRx(FramerCount, (register), -1);
        }

        /// <summary>
        /// Public write counterpart, also passing index -1.
        /// </summary>
        public void WritePagedRxRegister(uint register, byte value)
        {
            jesdCorePagedRegIO.WritePagedRegisterRx(FramerCount, (register), value, -1);
        }
        #endregion
        #region BRAM Interface - RPi 2 Specific Changes
        /// <summary>
        /// Writes the destination address and then the byte count into four byte-wide registers
        /// each, most significant byte first. The count allows 2 bytes per sample per converter,
        /// with the converter count taken as register M plus one, so 1024 samples with M = 3 gives
        /// 1024 * 2 * 4 = 8192 bytes. M is read from hardware here, so it must be set before this
        /// call.
        /// </summary>
        public override void SetupCapture(uint address, uint numSamples)
        {
            device.WriteRegister(fmcSelect + FPGARegisterMap.FMC_JESD204.WDMA_ADDR3.Address, (address >> 24) & 0xFF);
            device.WriteRegister(fmcSelect + FPGARegisterMap.FMC_JESD204.WDMA_ADDR2.Address, (address >> 16) & 0xFF);
            device.WriteRegister(fmcSelect + FPGARegisterMap.FMC_JESD204.WDMA_ADDR1.Address, (address >> 8) & 0xFF);
            device.WriteRegister(fmcSelect + FPGARegisterMap.FMC_JESD204.WDMA_ADDR0.Address, address & 0xFF);
            uint numBytes = (numSamples * 2 * (uint)(M + 1));
            device.WriteRegister(fmcSelect + FPGARegisterMap.FMC_JESD204.WDMA_BC3.Address, (numBytes >> 24) & 0xFF);
            device.WriteRegister(fmcSelect + FPGARegisterMap.FMC_JESD204.WDMA_BC2.Address, (numBytes >> 16) & 0xFF);
            device.WriteRegister(fmcSelect + FPGARegisterMap.FMC_JESD204.WDMA_BC1.Address, (numBytes >> 8) & 0xFF);
            device.WriteRegister(fmcSelect + FPGARegisterMap.FMC_JESD204.WDMA_BC0.Address, numBytes & 0xFF);
        }

        /// <summary>
        /// Starts a memory capture
        /// </summary>
        /// <param name="captureMode">The capture mode</param>
        public override void StartCapture(CaptureMode captureMode)
        {
            // Each mode writes one bit to RX_CAPTURE (0x01, 0x02 or 0x04), and a mode outside
            // these three writes nothing; these are the three bits CaptureStatus tests.
            switch (captureMode)
            {
                case CaptureMode.CAPTURE_SINGLE:
                    device.WriteRegister(fmcSelect + FPGARegisterMap.FMC_JESD204.RX_CAPTURE.Address, 0x01);      // Start single capture
					break;

                case CaptureMode.CAPTURE_BULK_BUNDLE:
                    device.WriteRegister(fmcSelect + FPGARegisterMap.FMC_JESD204.RX_CAPTURE.Address, 0x02);      // Start bulk capture
					break;

                case CaptureMode.CAPTURE_BULK_PERIODIC:
                    device.WriteRegister(fmcSelect + FPGARegisterMap.FMC_JESD204.RX_CAPTURE.Address, 0x04);      // Start periodic bulk capture
					break;
            }
        }

        public override void StopCapture()
        {
            // Writing 0 clears all three start bits that CaptureStatus tests.
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.RX_CAPTURE.Address, 0x00);
        }

        /// <summary>
        /// Gets the status of the current transfer
        /// </summary>
        public override CaptureState CaptureStatus
        {
            get
            {
                // Reports BUSY while any of the low three bits of RX_CAPTURE is set and COMPLETE
                // otherwise, whatever mode was started.
                int value = device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.RX_CAPTURE.Address);

                if ((value & 0x07) != 0)
                    return CaptureState.BUSY; // In progress

                return CaptureState.COMPLETE; // Single, Periodic and Bulk complete
            }
        }

        /// <summary>
        /// Reads the captured data
        /// </summary>
        public override bool ReadCapture(uint address, uint numSamples, uint msTimeout, out ushort[][] capDataLink1)
        {
            // Register M plus one is the converter count, used for the outer array size and for
            // the byte count below.
            int numConverters = M + 1;
            capDataLink1 = new ushort[numConverters][];

            /*
             * Wait for capture to complete - wait timeout in 10msec increments.
             * A timeout of zero waits until complete; UINT32_MAX skips the wait.
             */
            if (msTimeout != UInt32.MaxValue)
            {
                // A zero timeout sets untilComplete, so the loop runs until COMPLETE. Otherwise
                // the limit rounds up to 10 ms steps: 25 ms gives waitCount 3, and the
                // post-decrement test passes at 3, 2 and 1 and breaks at 0. That allows at most
                // four status reads and four sleeps.
                bool untilComplete = (msTimeout == 0) ? true : false;
                int waitCount = (int)Math.Ceiling((double)msTimeout / 10.0);
                bool isComplete = false;

                do
                {
                    isComplete = (CaptureStatus == CaptureState.COMPLETE);
                    if (!isComplete)
                        System.Threading.Thread.Sleep(10);

                    if ((waitCount-- <= 0) && (!untilComplete))
                    {
                        break;
                    }
                } while (!isComplete);

                // Capture Timed out
                if (!isComplete)
                {
                    // On timeout this returns true without reading memory, leaving capDataLink1 as
                    // an outer array of numConverters null entries.
                    return true;
                }
            }

            // Each stored register value is raised by one to the count the formatters use, so F =
            // 3 becomes 4 octets per frame; these are six more hardware reads.
            Jesd204Params p = new Jesd204Params()
            {
                M = (byte)(M + 1),
                L = (byte)(L + 1),
                F = (byte)(F + 1),
                S = (byte)(S + 1),
                N = (byte)(N + 1),
                Np = (byte)(Np + 1)
            };

            // Samples are packed at Np bits each; Np = 16 gives 2 bytes a sample, Np = 12 gives 3
            // bytes for two samples.
            uint numBytes = (uint)((numSamples * p.Np * numConverters + 7) / 8);
            // The byte count rounds bits up to whole bytes: 1024 samples at Np 16 with 4
            // converters is 65,536 bits, or 8192 bytes. The buffer returned by ReadMemory is then
            // cut to exactly that length before decoding.
            byte[] buf = device.ReadMemory(address, (uint)numBytes, 1);
            buf = buf.Take((int)numBytes).ToArray();

            // The formatters wrap one another in the order lane, frame, sample, and the outermost
            // stage's FormatData result is cast to ushort[][] and replaces the array allocated
            // above.
            Jesd204DataFormatterRx conv = new LaneConverterRx(p, buf);
            conv = new FramesRx(conv);
            conv = new SamplesRx(conv);

            capDataLink1 = (ushort[][])conv.FormatData();

            // False means the data was read; true is returned only when the wait ran out.
            return false;       // no timeout error happened
        }

        public override byte[] _ReadMemory(uint address, uint numBytes)
        {
            throw new System.NotImplementedException();
        }

        public override void _WriteMemory(uint address, byte[] data)
        {
            throw new System.NotImplementedException();
        }
        #endregion
    }
}
