/*
 * Exposes one JESD204 lane of an ADS7Device through the polarity and logical-lane properties of
 * JESD204CoreLane. Each property maps to an FMC_JESD204 register offset ORed with the device's
 * fmc_select. Every access reads or writes the register; nothing is cached.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Interfaces;
using NationalInstruments.UI;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    public class JESD204LaneX : JESD204CoreLane
    {
        ADS7Device device;
        public JESD204LaneX(IHardwareDevice device, int index) : base(index)
        {
            this.device = (ADS7Device)device;
        }

        public override bool InvertPolarity
        {
            get
            {
                var x = device.ReadRegister(device.fmc_select | FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address);
                // Lanes 10 and up reuse bits from 0, e.g. lane 12 maps to bit 2.
                if (laneIndex<10)
                    return (x & (1 << laneIndex)) > 0;
                else
                    return (x & (1 << (laneIndex - 10))) > 0;
            }
            set
            {
                // Read-modify-write clears only this lane's bit, then sets it from value, so other
                // lanes keep their polarity.
                var x = device.ReadRegister(device.fmc_select | FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address);                
                if (laneIndex < 10)
                {
                    x &= (~(1 << (laneIndex)));
                    x |= (value ? 1 : 0) << (laneIndex);
                }
                else
                {
                    x &= (~(1 << (laneIndex - 10)));
                    x |= (value ? 1 : 0) << (laneIndex - 10);
                }
                device.WriteRegister((uint)(device.fmc_select | FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address), (uint)x);
            }
        }

        public override int LogicalLane
        {
            get
            {
                // Lane n reads TXMUX_0 + n, e.g. lane 3 reads offset 0xE3 (TXMUX_3).
                return device.ReadRegister((uint)((uint)(device.fmc_select | FPGARegisterMap.FMC_JESD204.TXMUX_0.Address) + laneIndex));
            }
            set
            {
                device.WriteRegister((uint)((uint)(device.fmc_select | FPGARegisterMap.FMC_JESD204.TXMUX_0.Address) + laneIndex), (uint)value);
            }
        }
    }
}
