/*
 * Represents one transmit framer of the ADS7 JESD204 interface, reading its sync state and pin
 * locations through the parent ADS7_JESD204InterfaceTx. Each access goes through the parent's
 * shared paged accessor's Tx methods, using the parent's framer count, its FMC base and this
 * framer's index. The same register offsets therefore select this framer's page.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    public class XilinxJESD204IPTx : JESD204CoreFramerTx
    {
        ADS7Device device;
        ADS7_JESD204InterfaceTx parent;

        public XilinxJESD204IPTx(IHardwareDevice device, ADS7_JESD204InterfaceTx parent, int index)
            : base(index)
        {
            this.device = (ADS7Device)device;
            this.parent = parent;
        }

        /// <summary>
        /// Uses the same decoding as the receive framer but in the low nibble: bits 3 and 2 both
        /// set mean UNSUPPORTED, and otherwise bit 1 means INSYNC, so 0x0E is UNSUPPORTED and 0x02
        /// is INSYNC.
        /// </summary>
        public override JESD204CoreFramer.eSyncState SyncState
        {
            get 
            {
                byte value = parent.jesdCorePagedRegIO.ReadPagedRegisterTx(parent.FramerCount, parent.fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_4.Address, framerIndex);

                if ((value & 0x0C) == 0x0C)
                    return eSyncState.UNSUPPORTED;
                else if ((value & 0x02) != 0)
                    return eSyncState.INSYNC;
                else
                    return eSyncState.OUTSYNC;
            }
        }

        /// <summary>
        /// Each pin location is stored as a single byte per framer, so values above 255 lose their
        /// upper bits when set.
        /// </summary>
        public uint SyncPinLocation
        {
            get
            {
                return parent.jesdCorePagedRegIO.ReadPagedRegisterTx(parent.FramerCount, parent.fmcSelect | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address, framerIndex);
            }
            set
            {
                parent.jesdCorePagedRegIO.WritePagedRegisterTx(parent.FramerCount, parent.fmcSelect | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address, (byte)value, framerIndex);
            }
        }

        public uint SysrefPinLocation
        {
            get
            {
                return parent.jesdCorePagedRegIO.ReadPagedRegisterTx(parent.FramerCount, parent.fmcSelect | FPGARegisterMap.FMC_JESD204.SREF_LOC.Address, framerIndex);
            }
            set
            {
                parent.jesdCorePagedRegIO.WritePagedRegisterTx(parent.FramerCount, parent.fmcSelect | FPGARegisterMap.FMC_JESD204.SREF_LOC.Address, (byte)value, framerIndex);
            }
        }

        public override bool IsEnabled
        {
            get { throw new System.NotImplementedException(); }
        }
    }
}
