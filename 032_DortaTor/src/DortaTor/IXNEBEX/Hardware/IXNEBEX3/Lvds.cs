/*
 * Maps the frame sync mode onto a 3-bit field in bits 8–10 of one controller configuration
 * register. The getter decodes codes 0–6 to their modes and the only remaining code, 7, to
 * GPIO_C2. The setter throws for any mode outside those seven, GPIO_C2 included. LVDSPortWidth is
 * a plain stored value with no register behind it.
 */
using System;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;

namespace DortaTor.IXNEBEX.Hardware.IXNEBEX3
{
    public class Lvds : IxnebexControllerInterfaceBase, ILvds
    {
        const uint FPGA_CFG_DATA = 32;

        IXNEBEX3Device controller;

        public Lvds(IXNEBEX3Device controller)
            :base(controller)
        {
            this.controller = controller;
        }

        public FrameSyncMode FrameSyncMode
        {
            get
            {
                var val = this.controller.ReadRegister(FPGA_CFG_DATA);
                // The mask 0x700 keeps bits 8–10 and the shift moves them down to 0–7. For
                // example, a register value of 0x312 gives 3, which is RfTrailingEdge.
                switch ((val & 0x00000700)>>8)
                {
                    case (0x00): return FrameSyncMode.None;
                    case (0x01): return FrameSyncMode.Timer;
                    case (0x02): return FrameSyncMode.RfDuration;
                    case (0x03): return FrameSyncMode.RfTrailingEdge;
                    case (0x04): return FrameSyncMode.RfPowerdown;
                    case (0x05): return FrameSyncMode.GPIO_B4;
                    case (0x06): return FrameSyncMode.GPIO_C43;
                    default: return FrameSyncMode.GPIO_C2;
                }
            }             
            set
            {
                // Each code here is the one the getter decodes back to the same mode, so a set
                // followed by a get returns the value that was set.
                int val = 0;
                switch (value)
                {
                    case (FrameSyncMode.None):
                        val = 0x00;
                        break;
                    case (FrameSyncMode.Timer):
                        val = 0x01;
                        break;
                    case (FrameSyncMode.RfDuration):
                        val = 0x02;
                        break;
                    case (FrameSyncMode.RfTrailingEdge):
                        val = 0x03;
                        break;
                    case (FrameSyncMode.RfPowerdown):
                        val = 0x04;
                        break;
                    case (FrameSyncMode.GPIO_B4):
                        val = 0x05;
                        break;
                    case (FrameSyncMode.GPIO_C43):
                        val = 0x06;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("Unsupported Frame Sync Mode");
                }
                // Only the field is updated; every bit outside the field is kept.
                var reg = this.controller.ReadRegister(FPGA_CFG_DATA);
                this.controller.WriteRegister(FPGA_CFG_DATA, (uint)(((uint)reg & ~0x00000700u) | ((uint)val << 8)));
            }
        }

        /// <summary>
        /// Auto-property only; setting it writes nothing to the device.
        /// </summary>
        public LVDSPortWidth LVDSPortWidth { get; set; }
    }
}
