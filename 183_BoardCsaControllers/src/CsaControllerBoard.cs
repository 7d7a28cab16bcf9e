/*
 * Registers default SPI, SPI-read and I2C write-read settings and hides the navigation view when
 * the board is constructed. When chip overrides are applied, it attaches GPIO ports to the
 * connectors it finds. Connectors are matched by the end of their instance name, so each port is
 * added only if a matching connector exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DortaTor.Csa.Config;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Device.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Hardware.Protocol;

namespace Board.CsaControllers
{
    public class CsaControllerBoard : ControllerBoardBase
    {
        public CsaControllerBoard(IChipFactory chipFactory)
            : base(chipFactory)
        {
            // SPI defaults are a 10 MHz clock (10000000 Hz), mode 0 (Cpol and Cpha both false), 8
            // bits per transfer and chip select 0, active high.
            ConfigStore.AddSettings<ISpiHandler>(
                new Dictionary<string, object>
                {
                    { "SerialClockHz", 10000000 },
                    { "CSDelayCycles", 1 },
                    { "CSIndex", 0 },
                    { "CSMode", 0 },
                    { "CSActiveHigh", true },
                    { "Bus", 0 },
                    { "Cpha", false },
                    { "Cpol", false },
                    { "BitsPerTransfer", 8 }
                });

            ConfigStore.AddSettings<ISpiReadHandler>(
                new ConfigurationItem("MosiIdleHigh", false));

            // I2C defaults are a 100 kHz clock, 50 percent duty cycle and no repeated start
            // between write and read.
            ConfigStore.AddSettings<II2CWriteReadHandler>(
                new Dictionary<string, object>
                {
                    { "SerialClockHz", 100000 },
                    { "Bus", 0 },
                    { "DutyCycle", 50 },
                    { "RepeatStart", false }
                });

            ModifiableNavigationControl.IsViewAllowed = false;
        }

        protected override void ApplyChipOverrides()
        {
            // Any instance name ending in "A" matches, and only the first such connector gets the
            // port.
            var p = Connectors.FirstOrDefault(c => c.InstanceName.EndsWith("A"));
            IGpioPort port;
            if (p != null)
            {
                port = new GpioPort(this, 0, "Con A", "sdp-con-a", 8);
                AddPort(port, p);
            }

            p = Connectors.FirstOrDefault(c => c.InstanceName.EndsWith("B"));
            if (p != null)
            {
                port = new GpioPort(this, 0, "Con B", "sdp-con-b", 8);
                AddPort(port, p);
            }

            // The FMC connectors get 32-line ports, while connectors A and B get 8 lines each.
            p = Connectors.FirstOrDefault(c => c.InstanceName.EndsWith("FMC-P1"));
            if (p != null)
            {
                port = new GpioPort(this, 0, "Con FMC-P1", "sdp-con-fmcp1", 32);
                AddPort(port, p);
            }

            p = Connectors.FirstOrDefault(c => c.InstanceName.EndsWith("FMC-P2"));
            if (p != null)
            {
                port = new GpioPort(this, 0, "Con FMC-P2", "sdp-con-fmcp2", 32);
                AddPort(port, p);
            }
        }
    }
}
