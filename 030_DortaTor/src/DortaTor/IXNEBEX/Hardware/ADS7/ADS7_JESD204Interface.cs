/*
 * Adapts the ADS7 board's transmit JESD204 block to the JESD204Interface contract: it owns a list
 * of framer objects (one XilinxJESD204IP at start) and ten XilinxLane objects, and reaches
 * hardware only through IHardwareDevice register reads and writes. Every register address is
 * formed by OR-ing fmc_select (0x300 for connector 0, 0x400 otherwise) with an FPGARegisterMap
 * address, so FMCConnector must be set before accesses meant for the second connector. Framers
 * read fmc_select from this object, while lanes read the copy on ADS7Device that the FMCConnector
 * setter keeps in step. Most setters here read-modify-write a register so unrelated bits are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.IXNEBEX.Interfaces;
using System.Threading;


namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    public class ADS7_JESD204Interface : JESD204Interface
    {
        IHardwareDevice device;
        /// <summary>
        /// Lanes are created only in the constructor and never added or removed, so LaneCount stays
        /// 10.
        /// </summary>
        private List<JESD204Lane> lanes = new List<JESD204Lane>();
        /// <summary>
        /// The framer at list position i was built with index i; FramerCount grows or trims from
        /// the end so this stays true.
        /// </summary>
        private List<JESD204Framer> framers = new List<JESD204Framer>();

        /// <summary>
        /// Base OR-ed into every register address used by this class and its framers; only 0x300 or
        /// 0x400 is ever assigned.
        /// </summary>
        internal uint fmc_select;

        public ADS7_JESD204Interface(IHardwareDevice parent)
        {
            device = parent;
            framers.Add(new XilinxJESD204IP(device, this, 0));

            for (int i = 0; i < 10; i++)
            {
                lanes.Add(new XilinxLane(device, i));
            }

            fmc_select = 0x300;
        }

        public int FramerCount
        {
            get
            {
                return framers.Count();
            }
            set
            {
                // The framer count goes in the upper nibble of TX_PAGE and the low nibble is kept:
                // TX_PAGE 0x13 with value 2 gives (0x13 & 0xF) | (2 << 4) = 0x23. Only the low
                // four bits of value reach hardware, while the list below still resizes to the
                // full value.
                int oldValue = device.ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_PAGE.Address);
                oldValue = (oldValue & 0xF) | (value & 0xF) << 4;
                device.WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_PAGE.Address, (uint)oldValue);

                // New framers get the next indices; removal walks from the last position down to
                // value, so the remaining framers keep their indices.
                if (value > framers.Count)
                {
                    for (int i = framers.Count; i < value; i++)
                    {
                        framers.Add(new XilinxJESD204IP(device, this, i));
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

        private void EnableFramers(int numFramers)
        {
            int oldValue = device.ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_PAGE.Address);
            // Keeps the framer-count nibble and puts numFramers ones in the low nibble: 3 gives (1
            // << 3) - 1 = 0b0111, and 4 or more all give 0xF after masking.
            oldValue = (oldValue & 0xF0) | ((1 << numFramers) - 1) & 0xF;
            device.WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_PAGE.Address, (uint)oldValue);
        }

        public JESD204Framer[] Framers
        {
            get
            {
                // Returns a new array, so callers cannot resize the list, though they share the
                // framer objects.
                return framers.ToArray();
            }
        }

        public int LaneCount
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

        public JESD204Lane[] Lanes
        {
            get
            {
                return lanes.ToArray();
            }
        }

        public int FMCConnector
        {
            get
            {
                if (fmc_select == 0x300)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            set
            {
                // Only 0 selects 0x300; every other value, negatives included, selects 0x400.
                if (value == 0)
                {
                    fmc_select = 0x300;
                }
                else
                {
                    fmc_select = 0x400;
                }
                ((ADS7Device)device).fmc_select = fmc_select;
            }
        }

        public void InitSyncAndSysrefLocations(int sync0, int sync1, int sysref)
        {
            // TX_PAGE is saved so it can be restored after the writes below switch it.
            int page = device.ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_PAGE.Address);

            // SYNC_LOC is written at the same address twice, once after TX_PAGE is set to 0x0021
            // and once after 0x0022, so each page write must come before its location write.
            device.WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_PAGE.Address, 0x0021);
            device.WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address, (uint)sync0);

            device.WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_PAGE.Address, 0x0022);
            device.WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address, (uint)sync1);

            // SREF_LOC is written while TX_PAGE still holds 0x0022.
            device.WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.SREF_LOC.Address, (uint)sysref);

            device.WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_PAGE.Address, (uint)page);
        }

        public enum FifoPopMode { OR, AND };

        public void SetTxFifoPopMode(FifoPopMode mode)
        {
            byte setmode;
            if (mode == FifoPopMode.OR)
            {
                setmode = 0x01;
            }
            else
            {
                setmode = 0x02;
            }

            // Only the low byte of PAGE_OP is read; its upper nibble is kept and the mode goes in
            // the low nibble (0x35 with AND gives 0x32), and bits above that byte are written back
            // as zero.
            byte op = (byte)device.ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.PAGE_OP.Address);

            device.WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.PAGE_OP.Address,
                (ushort)((op & 0xf0) | setmode));
        }

        public bool IsSysrefSource
        {
            get { return (device.ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.CSR_6.Address) & 1) != 0; }
            set
            {
                // The byte cast means only bits 0 to 7 are written back; the branches then set or
                // clear bit 0 alone, e.g. 0x07 with false gives 0x06.
                uint oldValue = (byte)device.ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.CSR_6.Address);
                if (value)
                {
                    oldValue = oldValue | 1;
                }
                else
                {
                    oldValue = (uint)(oldValue & 0xFFFFFFFFFFFFFFFE);
                }
                device.WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.CSR_6.Address, oldValue);
            }
        }

        public delegate void dLineRateChanged(bool TransceiverResetRequired, bool TransceiverResetOccured);
        public event dLineRateChanged LineRateChanged;
        /// <summary>
        /// Raises LineRateChanged only if it has subscribers; otherwise does nothing.
        /// </summary>
        internal void ThrowLineRateChanged(bool TransceiverResetRequired, bool TransceiverResetOccured)
        {
            if (LineRateChanged != null)
            {
                LineRateChanged(TransceiverResetRequired, TransceiverResetOccured);
            }
        }

        public bool ResetTransceiver()
        {
            device.WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.SERDES.Address, 0xAA);
            Thread.Sleep(100);
            throw new NotImplementedException();
        }

        public enum ePRBSMode { Off = 0, PRBS7, PRBS15, PRBS23, PRBS31 }
        public ePRBSMode PRBSMode
        {
            get
            {
                // The raw register value is cast to ePRBSMode, so 0 reads as Off and 1 to 4 as
                // PRBS7 through PRBS31; any other value comes back as an unnamed enum value.
                return  (ePRBSMode)device.ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.REG_PRBS.Address);
            }
            set
            {
                device.WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.REG_PRBS.Address, (ushort)value);
            }
        }


        public void SetSignalLAPort(string signal, int location)
        {
            throw new NotImplementedException();
        }

        public int GetSignalLAPort(string signal)
        {
            throw new NotImplementedException();
        }

        public bool SyncClocks()
        {
            throw new NotImplementedException();
        }

        public bool SyncClocks(bool forceReset)
        {
            throw new NotImplementedException();
        }

        public string GetStatus()
        {
            throw new NotImplementedException();
        }

        public bool EnableTx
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

        public void SoftReset()
        {
            
        }

        public bool EnableSysRefSourcing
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

        public bool EnableSyncSourcing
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

        public void DownloadData(ushort[][] dataVectorsLink1)
        {
            throw new NotImplementedException();
        }

        public void DownloadData(ushort[][] dataVectorsLink1, ushort[][] dataVectorsLink2)
        {
            throw new NotImplementedException();
        }

        PRBSMode JESD204Interface.PRBSMode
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
    }
}
