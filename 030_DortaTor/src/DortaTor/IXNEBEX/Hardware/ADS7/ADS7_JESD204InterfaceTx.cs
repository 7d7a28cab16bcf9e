using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common.VectorChunker;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    /// <summary>
    /// This class is an implementation of the JESD204CoreInterfaceTx interface for ADS7 series devices.
    /// </summary>
    public class ADS7_JESD204InterfaceTx : JESD204CoreInterfaceTx
    {
        private ADS7Device device = null;

        private List<JESD204CoreFramerTx> framers = new List<JESD204CoreFramerTx>();
        private List<JESD204CoreLane> lanes = new List<JESD204CoreLane>();

        internal JESDCorePagedRegIO jesdCorePagedRegIO;

        internal uint fmcSelect;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="device">The IHardwareDevice ADS7Device that this JESD204CoreInterfaceTx object belongs to.</param>
        /// <param name="fmcSelect">FMC1 or FMC2.</param>
        public ADS7_JESD204InterfaceTx(IHardwareDevice device, uint fmcSelect)
        {
            this.device = (ADS7Device)device;
            this.fmcSelect = fmcSelect;
            jesdCorePagedRegIO = new JESDCorePagedRegIO(device, this.fmcSelect);

            framers.Add(new XilinxJESD204IPTx(device, this, 0));

            // The lane list is fixed at ten entries here and LaneCount has no working setter, so
            // this loop alone sets the lane count.
            for (int i = 0; i < 10; i++)
            {
                lanes.Add(new JESD204LaneX(device, i));
            }
        }

        /// <summary>
        /// Resets the JESD204InterfaceTx object to a basic configuration.
        /// </summary>
        public override void Reset()
        {
            //Set to disbaled.
            Enable = false;

            //Single lane.
            L = 0;

            // SubClass mode.
            Subclass = SubclassMode.SC1;

            //3 multiframe mode.
            MFRAMES = 3;

            //Three octets per lane per multiframe.
            F = 3;

            //8 Multiframes = 24 Frames.
            K = 7;

            //Scrambling enabled.
            Scrambling = true;

            //16 Bits per sample.
            N = 15;

            //16 Bits per sample.
            Np = 15;

            //Single converter.
            M = 0;

            //No control bits.
            CS = 0;

            //Single sample octet.
            S = 0;

            //No High Density Usage.
            HD = false;

            //No control bits.
            CF = 0;

        }

        public override DDRMemorySelect DDRMemory
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }
        /// <summary>
        /// The number of Framers in the JESD204CoreInterfaceTx.
        /// </summary>
        public override int FramerCount
        {
            get { return framers.Count(); }
            set
            {
                // At most two framers are allowed. Growing the list appends framers numbered by
                // their list index, and shrinking removes them from the end, so indices stay
                // 0..Count-1.
                if (value > 2)
                    throw new ArgumentException("Only 2 Rx framers are available.");

                if (value > framers.Count)
                {
                    for (int i = framers.Count; i < value; i++)
                    {
                        framers.Add(new XilinxJESD204IPTx(device, this, i));
                    }
                }
                else if (value < framers.Count)
                {
                    // The loop walks downward from the last index so that removing an entry never
                    // shifts an entry that is still to be visited.
                    for (int i = framers.Count - 1; i >= value; i--)
                    {
                        framers.Remove(framers[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Framers in the JESD204CoreInterfaceTx.
        /// </summary>
        public override JESD204CoreFramer[] Framers
        {
            get { return framers.ToArray(); }
        }

        /// <summary>
        /// Gets the number of Lanes in the JESD204CoreInterfaceTx.
        /// </summary>
        public override int LaneCount
        {
            get 
            {
                return lanes.Count; 
            }
            set
            {
                throw new NotImplementedException("Lane count is read-only");
            }
        }

        /// <summary>
        /// Gets the Lanes in the JESD204CoreInterfaceTx.
        /// </summary>
        public override JESD204CoreLane[] Lanes
        {
            get { return lanes.ToArray(); }
        }

        /// <summary>
        /// Sets the LA port location for the specified signal.
        /// </summary>
        /// <param name="signal">The JESD204 signal to set (SYNC0, SYNC1 or SYSREF).</param>
        /// <param name="location">The LA port location.</param>
        public override void SetSignalLAPort(string signal, int location)
        {
            if (signal.Equals("SYNC0"))
            {
                // The last argument picks the register page. SYNC0 and SYNC1 share the SYNC_LOC
                // address and differ only by page 0 or 1. The location is cast to byte, so only
                // its low eight bits are written.
                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address, (byte)location, 0);
            }
            else if (signal.Equals("SYNC1"))
            {
                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address, (byte)location, 1);
            }
            else if (signal.Equals("SYSREF"))
            {
                // SYSREF has its own SREF_LOC address and uses page 0.
                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.SREF_LOC.Address, (byte)location, 0);
            }
            else
            {
                // Signal names are compared exactly and case-sensitively, so "sync0" is rejected
                // here. A null signal fails on the Equals call before this point is reached.
                throw new ArgumentException("Undefined signal: " + signal);
            }            
        }

        /// <summary>
        /// Gets the LA port location for the specified signal.
        /// </summary>
        /// <param name="signal">The JESD204 signal to get (SYNC0, SYNC1 or SYSREF).</param>
        public override int GetSignalLAPort(string signal)
        {
            if (signal.Equals("SYNC0"))
            {
                return jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address, 0);
            }
            else if (signal.Equals("SYNC1"))
            {
                return jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address, 1);
            }
            else if (signal.Equals("SYSREF"))
            {
                return jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.SREF_LOC.Address, 0);
            }
            else
            {
                throw new ArgumentException("Undefined signal: " + signal);
            }
        }

        /// <summary>
        /// Enable/disable SysRef sourcing for the JESD204CoreInterfaceTx.  Only valid for Subclass 1 mode.
        /// </summary>
        public override bool EnableSysRefSourcing
        {
            get
            {
                // SysRef sourcing is bit 0 of CSR_6.
                byte value = jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_6.Address);

                return ((value & 0x01) != 0x00);
            }
            set
            {
                // This is a read-modify-write, so only bit 0 changes and the other CSR_6 bits keep
                // their values.
                byte csr6Value = jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_6.Address);

                csr6Value = value ? (byte)(csr6Value | 0x01) : (byte)(csr6Value & ~0x01);

                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_6.Address, csr6Value);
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
        /// Gets the status of the JESD204CoreInterfaceTx.
        /// </summary>
        public override string GetStatus()
        {
            StringBuilder str = new StringBuilder();

            // Basic info
            str.AppendFormat("Tx: {0} framers", FramerCount); str.AppendLine();

            // Read the PLL lock status
            int value = device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_3.Address);
            // Bit 4 of CSR_3 selects which PLL is in use. The lock flag is then read from bit 4 of
            // CSR_1 for the QPLL, or from bit 4 of CSR_2 for the CPLL.
            bool isQpll = (value & 0x10) == 0x10;
            bool isPllLocked = false;
            if(isQpll)
            {
                int v = device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_1.Address);
                isPllLocked = (v & 0x10) == 0x10;

            }
            else
            {
                int v = device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_2.Address);
                isPllLocked = (v & 0x10) == 0x10;
            }

            str.AppendFormat("  Pll: " + (isQpll ? "Qpll" : "Cpll") +  
                             (isPllLocked ? " Locked" : " Not-Locked"));
            str.AppendLine();

            // Check if the framers are enable - .ReadPagedRegisterTx  0
            bool tx_enable_0 = ((jesdCorePagedRegIO.ReadPagedRegisterTx(this.FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_4.Address, 0) & 0x01) != 0x00);
            // Both enable pages are read whatever FramerCount is, so the line always reports two
            // enable flags.
            bool tx_enable_1 = ((jesdCorePagedRegIO.ReadPagedRegisterTx(this.FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_4.Address, 1) & 0x01) != 0x00);

            str.AppendFormat("  TxEnabled_0: " + (tx_enable_0 ? "enabled" : "disabled") +
                             "  TxEnabled_1: " + (tx_enable_1 ? "enabled" : "disabled"));
            str.AppendLine();

            // Framers states
            var sync0 = Framers[0].SyncState;
            // Framers[0] always exists because the constructor adds one framer. The second sync
            // state is shown only when a second framer has been added.
            str.AppendFormat("  Sync0: " + sync0);
            str.AppendLine();

            if (this.FramerCount > 1)
            {
                var sync1 = Framers[1].SyncState;
                str.AppendFormat("  Sync1: " + sync1);
                str.AppendLine();
            }

            return str.ToString();
        }
        
        /// <summary>
        /// Enables or disables the JESD204CoreInterfaceTx.
        /// </summary>
        public override bool Enable
        {
            get
            {
                // Only check the first framer.
                byte value = jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_4.Address);

                // Only bit 0 of CSR_4 on the default page is tested.
                return ((value & 0x01) != 0x00);
            }
            set
            {
                // Only set the first lane.
                byte csr4Value = jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_4.Address);

                // This is a read-modify-write of bit 0 only, so the other CSR_4 bits are
                // preserved.
                csr4Value = value ? (byte)(csr4Value | 0x01) : (byte)(csr4Value & ~0x01);

                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_4.Address, csr4Value);
            }
        }

        /// <summary>
        /// The selected FMC connector on the ADS7 Series board.
        /// </summary>
        public int FMCConnector
        {
            get
            {
                // The value 768 means connector 0 and any other value reads back as connector 1.
                return fmcSelect == 768u ? 0 : 1;
            }
            set
            {
                // Zero selects 768 and every other value selects 1024. The choice is also pushed
                // to the device, because every register address in this class is ORed with
                // fmcSelect.
                fmcSelect = (uint)(value == 0 ? 768 : 1024);
                device.fmc_select = fmcSelect;
            }
        }

        /// <summary>
        /// Only JESD204B is supported for ADS7
        /// </summary>
        public override eJESD204Revision JESD204Revision
        {
            get { return eJESD204Revision.JESD204B; }
            set { if (value != eJESD204Revision.JESD204B) throw new ArgumentOutOfRangeException("Only JESD204B is supported on ADS7"); }
        }

        /// <summary>
        /// Gets or sets the JESD204 subclass mode for the JESD204CoreInterfaceTx.
        /// </summary>
        public override SubclassMode Subclass
        {
            get
            {
                // Get the sub class
                byte value = jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                // The subclass is held in bits 4 and 5 of REG_MODE. The field value 3 has no
                // matching mode and throws.
                int subclass = (value >> 4) & 0x03;

                if (subclass == 0)
                    return SubclassMode.SC0;
                else if (subclass == 1)
                    return SubclassMode.SC1;
                else if (subclass == 2)
                    return SubclassMode.SC2;

                throw new ArgumentOutOfRangeException("Subclass = " + subclass.ToString());
            }
            set
            {
                // Get the sub class
                byte modeRegisterValue = jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                // Bits 4 and 5 are cleared before the new subclass is ORed in, and the other bits
                // of the mode register are kept.
                modeRegisterValue = (byte)(modeRegisterValue & ~0x30);

                switch (value)
                {
                    case SubclassMode.SC0:
                        jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MODE.Address, modeRegisterValue);
                        break;
                    case SubclassMode.SC1:
                        jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MODE.Address, (byte)(modeRegisterValue | 0x10));
                        break;
                    case SubclassMode.SC2:
                        jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MODE.Address, (byte)(modeRegisterValue | 0x20));
                        break;
                    default:
                        throw new ArgumentException("Invalid Subclass");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of Multi-Frames in the JESD204CoreInterfaceTx.
        /// </summary>
        public override int MFRAMES
        {
            get
            {
                // MFRAMES goes through a plain device register rather than the paged I/O used by
                // the other link parameters.
                return device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MFRM.Address);
            }
            set
            {
                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MFRM.Address, (uint)value);
            }
        }

        /// <summary>
        /// Gets or sets the number of Lanes per Framer in the JESD204CoreInterfaceTx. 
        /// </summary>
        public override int L
        {
            get
            {
                // L, F, K, N, Np, M and S are stored as the value minus one. Reset's L = 0
                // therefore means one lane, and K = 7 means eight frames. DownloadDataToAllFramers
                // adds one back to each.
                return jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_L.Address);
            }
            set
            {
                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_L.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets the number of Octets per Frame per Lane in the JESD204CoreInterfaceTx.
        /// </summary>
        public override int F
        {
            get
            {
                return jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_F.Address);
            }
            set
            {
                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_F.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets the number of Frames per Multi-Frame in the JESD204CoreInterfaceTx.
        /// </summary>
        public override int K
        {
            get
            {
                return jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_K.Address);
            }
            set
            {
                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_K.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets the total bits per sample for the JESD204CoreInterfaceTx.
        /// </summary>
        /// <remarks>
        /// The total numbers of bits per sample.  
        /// Until proved otherwise assume N=sample resolution of the DAC.
        /// Control bits will have a separate property so they should not be counted.
        /// </remarks>
        public override int N
        {
            get
            {
                return jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_N.Address);
            }
            set
            {
                // For example, N = 15 stored here means 16 bits per sample.
                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_N.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets Jesd204CoreInterfaceTx bits per sample.  The number of bits in a sample after being mapped into a transport layer
        /// sample. If Np > N, then (Np - N) bits of padding in those transport layer samples.  Default is N.
        /// </summary>
        /// <remarks>
        /// MSB shifted out first
        /// </remarks>
        public override int Np
        {
            get
            {
                return jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_Np.Address);
            }
            set
            {
                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_Np.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets the number of converters per device in the JESD204CoreInterfaceTx.
        /// </summary>
        public override int M
        {
            get
            {
                return jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_M.Address);
            }
            set
            {
                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_M.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets the number of samples per converter per frame in the JESD204CoreInterfaceTx.
        /// </summary>
        public override int S
        {
            get
            {
                return jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_S.Address);
            }
            set
            {
                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_S.Address, (byte)value);
            }
        }

        /// <summary>
        /// Gets or sets the High Density mode for the JESD204CoreInterfaceTx.
        /// </summary>
        public override bool HD
        {
            get
            {
                // Any nonzero register value reads as true, while the setter writes only 0 or 1.
                return (jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_HD.Address) != 0);
            }
            set
            {
                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_HD.Address, (byte)(!value ? 0x00 : 0x01));
            }
        }

        /// <summary>
        /// Gets or sets the number of control bits per conversion sample in the JESD204CoreInterfaceTx.
        /// </summary>
        public override int CS
        {
            get
            {
                return jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_CS.Address);
            }
            set
            {
                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_CS.Address, (byte)value);
            }
        }

        /// <summary>
        /// Returns the number of control words in the frames in the JESD204CoreInterfaceTx.
        /// </summary>
        public override int CF
        {
            get
            {
                return jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_CF.Address);
            }
            set
            {
                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_CF.Address, (byte)value);
            }
        }

        /// <summary>
        /// Enable/disable scrambling for the JESD204CoreInterfaceTx.
        /// </summary>        
        public override bool Scrambling
        {
            get
            {
                return (jesdCorePagedRegIO.ReadPagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_SCR.Address) != 0);
            }
            set
            {
                jesdCorePagedRegIO.WritePagedRegisterTx(FramerCount, fmcSelect | FPGARegisterMap.FMC_JESD204.REG_SCR.Address, Convert.ToByte(!value ? 0x00 : 0x01));
            }
        }

        /// <summary>
        /// Gets the jesd line rate from the transmission period counters.
        /// </summary>
        public override double LineRate
        {
            get
            {
                double linerate;

                // Get the transmission period from our regs.
                UInt32 tx_trans_period_ns = (UInt32)(((device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.TX_CNTR3.Address)) << (int)24) |
                    ((device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.TX_CNTR2.Address)) << (int)16) |
                    ((device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.TX_CNTR1.Address)) << (int)8) |
                    (device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.TX_CNTR0.Address)));

                // An all-ones counter is treated as having no measurement, and the rate is then
                // reported as 0.
                if (tx_trans_period_ns != 0xFFFFFFFF)
                {
                    // The result is period x 10 x 40. For example, a counter value of 250 gives
                    // 250 x 10 x 40 = 100000.
                    linerate = (double)((double)tx_trans_period_ns * (double)10 * (double)40);  // Baud Rate (Period x 10 x Oversample)
                }
                else
                {
                    linerate = 0.0;
                }

                return linerate;
            }
        }

        /// <summary>
        /// Convenience function which converts the double data to ushort and downloads the data to DAC FIFO0 with dataVectorsLink1.
        /// </summary>
        /// <param name="dataVectorsLink1">The double values to be converted to ushort values and downloaded to the device starting at address 0.</param>
        public override void DownloadVector(double[][] dataVectorsLink1)
        {
            ushort[][] usVectorsLink1 = new ushort[dataVectorsLink1.Length][];
            for (int i = 0; i < dataVectorsLink1.Length; i++)
            {
                usVectorsLink1[i] = new ushort[dataVectorsLink1[i].Length];
                for (int j = 0; j < dataVectorsLink1[i].Length; j++)
                {
                    // Math.Round uses round-half-to-even by default, so 2.5 becomes 2 and 3.5
                    // becomes 4 before the cast to ushort.
                    usVectorsLink1[i][j] = (ushort)Math.Round((dataVectorsLink1[i][j]));
                }
            }
            DownloadDataToAllFramers(0, usVectorsLink1);
        }

        /// <summary>
        /// Writes DAC waveform data to DAC FIFO0 with dataVectorsLink1.
        /// </summary>
        /// <param name="dataVectorsLink1">The array of arrays to be downloaded to DAC FIFO0 starting at address 0.</param>
        public override void DownloadVector(ushort[][] dataVectorsLink1)
        {
            DownloadDataToAllFramers(0, dataVectorsLink1);
        }

        /// <summary>
        /// Writes DAC waveform data to DAC FIFO0 with dataVectorsLink1 and DAC FIFO1 with dataVectorsLink2.
        /// The vectors are padded so that all of them have the same size.
        /// </summary>
        /// <param name="dataVectorsLink1">The array of arrays for the first framer.</param>
        /// <param name="dataVectorsLink2">The array of arrays for the second framer.</param>
        public override void DownloadVector(ushort[][] dataVectorsLink1, ushort[][] dataVectorsLink2)
        {
            // Link 1 vectors are placed ahead of link 2 vectors. The first framer takes the first
            // M+1 vectors, so link 1 reaches framer 0 only when it holds exactly M+1 vectors.
            int numVectors = dataVectorsLink1.GetLength(0) + dataVectorsLink2.GetLength(0);
            ushort[][] dataVectorsTotal = new ushort[numVectors][];

            int cnt = 0;
            foreach (ushort[] vector in dataVectorsLink1)
            {
                dataVectorsTotal[cnt] = vector;
                cnt++;
            }

            foreach (ushort[] vector in dataVectorsLink2)
            {
                dataVectorsTotal[cnt] = vector;
                cnt++;
            }

            DownloadDataToAllFramers(0, dataVectorsTotal);
        }

        /// <summary>
        /// The download to all framers with vectors.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="dataVectors">The data vectors.</param>
        public void DownloadDataToAllFramers(uint address, ushort[][] dataVectors)
        {
            // Work out if any padding is required for any framer.
            int maxLength = 0;
            // A null dataVectors or a null entry throws here. An empty array gives a maxLength of
            // 0, and no vectors are consumed until the framer loop.
            for (int i = 0; i < dataVectors.Length; i++)
            {
                var len = dataVectors[i].Length;
                if (len > maxLength)
                    maxLength = len;
            }

            // Now add padding to the vectors that require it
            for (int i = 0; i < dataVectors.Length; i++)
            {
                // A shorter vector is replaced by a copy that is zero-filled at the end up to
                // maxLength. The replacement is stored back into the caller's array, so the caller
                // sees the padded vectors afterwards.
                if (dataVectors[i].Length < maxLength)
                {
                    // Add padding to the vector.
                    var v = new ushort[maxLength];
                    for (int j = 0; j < dataVectors[i].Length; j++)
                    {
                        v[j] = dataVectors[i][j];
                    }

                    dataVectors[i] = v;
                }
            }


            // Setup the JESD parameters once!
            Jesd204Params jesdParams = new Jesd204Params()
            {
                M = (byte)(this.M + 1),
                L = (byte)(this.L + 1),
                S = (byte)(this.S + 1),
                F = (byte)(this.F + 1),
                K = (byte)(this.K + 1),
                N = (byte)(this.N + 1),
                Np = (byte)(this.Np + 1),
                HD = this.HD,
                SubClass = (byte)this.Subclass,
                Scrambling = this.Scrambling
            };

            // The converter count, the lane count and the other parameters are read once into
            // jesdParams. Each register is converted back from its stored minus-one form.
            int vectorIndex = 0;
            var FrameData = new List<byte[][]>();

            foreach (JESD204CoreFramer framer in Framers)
            {
                // Each framer consumes the next M+1 vectors in order. For example, with M stored
                // as 1 and two framers, vectors 0 and 1 go to framer 0 and vectors 2 and 3 go to
                // framer 1. Fewer vectors than FramerCount x (M+1) raises an index exception.
                var M = this.M + 1;
                var framesData = new ushort[M][];
                for (int i = 0; i < M; i++)
                {
                    framesData[i] = dataVectors[vectorIndex++];
                }


                // The formatters wrap each other in the order type conversion, linear mapping,
                // framing and then lane split. FormatData runs through this chain, so changing the
                // wrapping order changes the bytes produced.
                Jesd204DataFormatter jesd = new TypeFormatter(jesdParams, framesData);
                jesd = new LinearMapping(jesd);
                jesd = new Frames(jesd);
                jesd = new Lanes(jesd);

                byte[][] laneData = (byte[][])(object)jesd.FormatData();
                FrameData.Add(laneData);
            }

            // The lane data of every framer is combined into one memory image, and that image is
            // downloaded in a single call. The address argument is not used in this method.
            var adsFormatter = new ADS7MemoryFormatter(FrameData);
            var outData = adsFormatter.FormatData();

            device.DownloadRawData(outData, false);
        }

        public override byte[] _ReadMemory(uint address, uint numBytes)
        {
            throw new NotImplementedException();
        }

        public override void _WriteMemory(uint address, byte[] data)
        {
            throw new NotImplementedException();
        }

        public override MemoryPriority MemoryPriority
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

        public override void DownloadVector(ushort[][] dataVectorsLink1, System.ComponentModel.BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(ushort[][] dataVectorsLink1, ushort[][] dataVectorsLink2, System.ComponentModel.BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(double[][] dataVectorsLink1, System.ComponentModel.BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(uint address, ushort[][] dataVectorsLink1)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(uint address, double[][] dataVectorsLink1)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(uint address, ushort[][] dataVectorsLink1, ushort[][] dataVectorsLink2)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(uint address, double[][] dataVectorsLink1, System.ComponentModel.BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(uint address, ushort[][] dataVectorsLink1, System.ComponentModel.BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(uint address, ushort[][] dataVectorsLink1, ushort[][] dataVectorsLink2, System.ComponentModel.BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            throw new NotImplementedException();
        }

        public override bool SetupDmaOnDownloadVector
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

        public override void SetupVectorToPlay(uint address, uint numBytes)
        {
            throw new NotImplementedException();
        }


        public override void DownloadVector(double[][] dataVectorsLink1, double[][] dataVectorsLink2)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(double[][] dataVectorsLink1, double[][] dataVectorsLink2, System.ComponentModel.BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(uint address, double[][] dataVectorsLink1, double[][] dataVectorsLink2)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(uint address, double[][] dataVectorsLink1, double[][] dataVectorsLink2, System.ComponentModel.BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            throw new NotImplementedException();
        }

        public override bool VectorIsValid<T>(T[][] vector, out string msg)
        {
            throw new NotImplementedException();
        }

        public override bool VectorIsValid<T>(int M, int L, int F, int S, int Np, T[][] vector, out string msg)
        {
            throw new NotImplementedException();
        }

        public override void GetVectorSamplesPerDac(out int sampleMultiple, out int minSamples)
        {
            throw new NotImplementedException();
        }

        public override void GetVectorSamplesPerDac(int M, int L, int F, int S, int Np, out int sampleMultiple, out int minSamples)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(IVectorChunker[] dataVectorsLink1)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(IVectorChunker[] dataVectorsLink1, IVectorChunker[] dataVectorsLink2)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(IVectorChunker[] dataVectorsLink1, System.ComponentModel.BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(IVectorChunker[] dataVectorsLink1, IVectorChunker[] dataVectorsLink2, System.ComponentModel.BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(uint address, IVectorChunker[] dataVectorsLink1)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(uint address, IVectorChunker[] dataVectorsLink1, IVectorChunker[] dataVectorsLink2)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(uint address, IVectorChunker[] dataVectorsLink1, System.ComponentModel.BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            throw new NotImplementedException();
        }

        public override void DownloadVector(uint address, IVectorChunker[] dataVectorsLink1, IVectorChunker[] dataVectorsLink2, System.ComponentModel.BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The current sample resolution for the vector.
        /// </summary>
        public override int VectorSampleResolution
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

        /// <summary>
        /// The TriggerOutMode Property is not supported for the ADS7 series of boards.
        /// </summary>
        public override TriggerOutMode TriggerOutMode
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

        /// <summary>
        /// The TriggerInMode Property is not supported for the ADS7 series of boards.
        /// </summary>
        public override TriggerInMode TriggerInMode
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

        /// <summary>
        /// The TriggerInPolarity Property is not supported for the ADS7 series of boards.
        /// </summary>
        public override TriggerInPolarity TriggerInPolarity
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

        /// <summary>
        /// The TriggerInStatus Property is not supported for the ADS7 series of boards.
        /// </summary>
        public override TriggerInStatus TriggerInStatus
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The TriggerInIsTriggered Property is not supported for the ADS7 series of boards.
        /// </summary>
        public override bool TriggerInIsTriggered
        {
            get { throw new NotImplementedException(); }
        }
    }
}
