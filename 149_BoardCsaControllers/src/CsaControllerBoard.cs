/*
 * Sets up a controller board. The constructor stores default settings in ConfigStore for the SPI,
 * SPI-read and I2C write-read handler types, and the chip-override step gives each recognised
 * connector a GPIO port. The chip factory goes to the base class first, so the settings are added
 * after base construction. ApplyChipOverrides is a protected override, so the base class decides
 * when it runs.
 */
using System.Collections.Generic;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Device;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Config;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Boards;


namespace Board.CsaControllers
{
    public class CsaControllerBoard : ControllerBoardBase
    {
        /// <summary>
        /// Each AddSettings call is keyed by a handler interface type. The SPI and I2C entries both
        /// use the keys SerialClockHz and Bus, with different values: 10,000,000 versus 100,000 for
        /// the clock.
        /// </summary>
        public CsaControllerBoard(IChipFactory chipFactory)
            : base(chipFactory)
        {
            // SPI
            ConfigStore.AddSettings<ISpiHandler>
                ( new Dictionary<string, object>
                    {
                        {"SerialClockHz", 10000000},
                        {"CSDelayCycles", 1},
                        {"CSIndex", 0},
                        {"CSMode", 0},
                        {"CSActiveHigh", true},
                        {"Bus", 0},
                        {"Cpha", false},
                        {"Cpol", false},
                        {"BitsPerTransfer", 8}
                    });

            ConfigStore.AddSettings<ISpiReadHandler>
                (
                    new ConfigurationItem( "MosiIdleHigh", false )
                );

            ConfigStore.AddSettings<II2CWriteReadHandler>
                ( new Dictionary<string, object>
                    {
                        {"SerialClockHz", 100000},
                        {"Bus", 0},
                        {"DutyCycle", 50},
                        {"RepeatStart", false}
                });


        }

        protected override void ApplyChipOverrides()
        {
            // Connector names are matched ignoring case, because of the true argument. A, B and
            // Shield Connector get 8-line ports, the two FMC connectors get 32-line ports, and
            // every port is created with 0 as its second argument.
            foreach (var connector in Connectors)
            {
                GpioPort port = null;

                if (connector.InstanceName.EqualsOrdinal("A", true))
                {
                    port = new GpioPort(this, 0, "Con A", "sdp-con-a", 8);
                }
                else if (connector.InstanceName.EqualsOrdinal("B", true))
                {
                    port = new GpioPort(this, 0, "Con B", "sdp-con-b", 8);
                }
                else if (connector.InstanceName.EqualsOrdinal("FMC-P1", true))
                {
                    port = new GpioPort(this, 0, "Con FMC-P1", "sdp-con-fmcp1", 32);
                }
                else if (connector.InstanceName.EqualsOrdinal("FMC-P2", true))
                {
                    port = new GpioPort(this, 0, "Con FMC-P2", "sdp-con-fmcp2", 32);
                }
                else if (connector.InstanceName.EqualsOrdinal("Shield Connector", true))
                {
                    port = new GpioPort(this, 0, "Shield", "shield", 8);
                }

                // A connector whose name matches none of the five cases leaves port null and gets
                // no port.
                if (port != null)
                {
                    AddPort(port, connector);
                }
            }
        }
    }
}
