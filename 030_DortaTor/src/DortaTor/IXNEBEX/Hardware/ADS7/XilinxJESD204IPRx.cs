/*
 * Represents one receive framer of the ADS7 JESD204 interface, reading its sync state and pin
 * locations through the parent ADS7_JESD204InterfaceRx. Each access goes through the parent's
 * shared paged register accessor, using the parent's current framer count, its FMC base and this
 * framer's index. The same register offsets therefore reach this framer's own CSR_4, SYNC_LOC and
 * SREF_LOC.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    public class XilinxJESD204IPRx : JESD204CoreFramerRx
    {
        ADS7Device device;
        ADS7_JESD204InterfaceRx parent;

        public XilinxJESD204IPRx(IHardwareDevice device, ADS7_JESD204InterfaceRx parent, int index)
            : base(index)
        {
            this.device = (ADS7Device)device;
            this.parent = parent;
        }

        /// <summary>
        /// Bits 7 and 6 of CSR_4 both set mean UNSUPPORTED, and otherwise bit 5 set means INSYNC,
        /// so 0xE0 is UNSUPPORTED, 0x20 is INSYNC and 0x10 is OUTSYNC.
        /// </summary>
        public override JESD204CoreFramer.eSyncState SyncState
        {
            get 
            {
                byte value = parent.jesdCorePagedRegIO.ReadPagedRegisterRx(parent.FramerCount, parent.fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_4.Address, framerIndex);

                if ((value & 0xC0) == 0xC0)
                    return eSyncState.UNSUPPORTED;
                else if ((value & 0x20) != 0)
                    return eSyncState.INSYNC;
                else
                    return eSyncState.OUTSYNC;
            }
        }

        /// <summary>
        /// The setter keeps only the low byte of the value, and the getter widens the stored byte
        /// back to uint; SysrefPinLocation below works the same way.
        /// </summary>
        public uint SyncPinLocation
        {
            get
            {
                return parent.jesdCorePagedRegIO.ReadPagedRegisterRx(parent.FramerCount, parent.fmcSelect | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address, framerIndex);
            }
            set
            {
                parent.jesdCorePagedRegIO.WritePagedRegisterRx(parent.FramerCount, parent.fmcSelect | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address, (byte)value, framerIndex);
            }
        }

        public uint SysrefPinLocation
        {
            get
            {
                return parent.jesdCorePagedRegIO.ReadPagedRegisterRx(parent.FramerCount, parent.fmcSelect | FPGARegisterMap.FMC_JESD204.SREF_LOC.Address, framerIndex);
            }
            set
            {
                parent.jesdCorePagedRegIO.WritePagedRegisterRx(parent.FramerCount, parent.fmcSelect | FPGARegisterMap.FMC_JESD204.SREF_LOC.Address, (byte)value, framerIndex);
            }
        }

        public override bool IsEnabled
        {
            get { throw new System.NotImplementedException(); }
        }
    }
}
