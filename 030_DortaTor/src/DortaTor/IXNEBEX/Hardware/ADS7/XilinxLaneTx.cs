/*
 * Controls one transmit lane of the ADS7 JESD204 block: its polarity bit in REG_TXPOL and its
 * logical lane number in a per-lane mux register. Every access uses device.fmc_select, so setting
 * FMCConnector on the receive interface also moves these reads and writes.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    public class XilinxLaneTx : JESD204CoreLane
    {
        ADS7Device device;

        public XilinxLaneTx(IHardwareDevice device, int index) : base(index)
        {
            this.device = (ADS7Device)device;
        }

        /// <summary>
        /// Lanes 0 to 9 use bits 0 to 9, and lanes from 10 up count from bit 0 again, so lane 12
        /// uses bit 2 like lane 2; the setter clears and then sets only that bit before writing the
        /// register back.
        /// </summary>
        public override bool InvertPolarity
        {
            get
            {
                int value = device.ReadRegister(device.fmc_select | FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address);
                
                if (laneIndex > 9)
                {
                    return (value & (1 << (laneIndex - 10))) > 0;
                }
                else
                {
                    return (value & (1 << laneIndex)) > 0;
                }
            }
            set
            {
                int regValue = device.ReadRegister(device.fmc_select | FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address);

                if (laneIndex > 9)
                {
                    regValue &= ~(1 << (laneIndex - 10));
                    regValue |= (value == true ? 1 : 0) << (laneIndex - 10);
                }
                else
                {
                    regValue &= ~(1 << laneIndex);
                    regValue |= (value == true ? 1 : 0) << laneIndex;
                }
				device.WriteRegister(device.fmc_select | FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address, (uint)regValue);
            }
        }

        /// <summary>
        /// Each lane has its own register at TXMUX_0 plus the lane index, added after ORing in the
        /// FMC base, so lane 3 uses the fourth mux register.
        /// </summary>
        public override int LogicalLane
        {
            get
            {
                return device.ReadRegister((uint)((device.fmc_select | FPGARegisterMap.FMC_JESD204.TXMUX_0.Address) + laneIndex));
            }
            set
            {
                device.WriteRegister((uint)((device.fmc_select | FPGARegisterMap.FMC_JESD204.TXMUX_0.Address) + laneIndex), (uint)value);
            }
        }
    }
}
