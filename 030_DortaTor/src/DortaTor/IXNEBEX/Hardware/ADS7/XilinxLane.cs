/*
 * Exposes one transmit lane's polarity and logical-lane mapping as register access on ADS7Device,
 * using the device's own fmc_select as base. Polarity is one bit per lane in REG_TXPOL, and the
 * mapping is one register per lane counting up from TXMUX_0.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    public class XilinxLane : JESD204Lane
    {
        private ADS7Device device;

        public XilinxLane(IHardwareDevice device, int index)
            : base(index)
        {
            this.device = (ADS7Device)device;
        }

        public override bool InvertPolarity
        {
            get
            {
                int polarity = device.ReadRegister(device.fmc_select | FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address);
                // Indices 0 to 9 use bit lane_index; anything above 9 uses bit lane_index - 10, so
                // lane 12 would read bit 2.
                if (lane_index > 9)
                {
                    return (polarity & (1 << (lane_index - 10))) > 0;
                }
                return (polarity & (1 << lane_index)) > 0;
            }
            set
            {
                // Read-modify-write that clears this lane's bit and then sets it from value: lane
                // 3 set true on 0x001 writes 0x009.
                int currentPol = device.ReadRegister(device.fmc_select | FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address);
                if (lane_index > 9)
                {
                    currentPol &= ~(1 << (lane_index - 10));
                    currentPol |= (value ? 1 : 0) << (lane_index - 10);
                }
                else
                {
                    currentPol &= ~(1 << lane_index);
                    currentPol |= (value ? 1 : 0) << lane_index;
                }
                device.WriteRegister(device.fmc_select | FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address, (uint)currentPol);
            }
        }

        public override int LogicalLane
        {
            get
            {
                // The address is fmc_select OR TXMUX_0, plus lane_index, so lane 4 uses the fourth
                // register after TXMUX_0.
                return device.ReadRegister((uint)((device.fmc_select |
                    FPGARegisterMap.FMC_JESD204.TXMUX_0.Address) + lane_index));
            }
            set
            {
                device.WriteRegister((uint)((device.fmc_select |
                    FPGARegisterMap.FMC_JESD204.TXMUX_0.Address) + lane_index),
                    (uint)value);
            }
        }
    }
}
