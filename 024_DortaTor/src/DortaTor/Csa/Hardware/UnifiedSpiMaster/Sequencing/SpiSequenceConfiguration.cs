using DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing;
using System;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Sequencing
{
    /// <summary>
    /// Class representing the device's sequence configuration parameters.
    /// </summary>
    public class SpiSequenceConfiguration : ISpiSequenceConfiguration, ICloneable
    {
        /// <summary>
        /// Gets or sets the clock input used to shift data in to and out of the part.
        /// </summary>
        public double SpiClockRateHz { get; set; }

        /// <summary>
        /// Gets or sets the continuous clock enable status.
        /// </summary>
        public bool ContinuousClockEnable { get; set; }

        /// <summary>
        /// Gets or sets the idle cycles per transfer setting.
        /// </summary>
        public int IdleCyclesPerTransfer { get; set; }

        /// <summary>
        /// Gets or sets mode used to determine the behavior of the SPI sequence loop.
        /// </summary>
        public SequenceLoopMode LoopMode { get; set; }

        /// <summary>
        /// Gets or sets the update control mode.
        /// </summary>
        public SequenceLoopUpdateMode LoopUpdateMode { get; set; }

        /// <summary>
        /// Gets or sets the number of times to loop through the sequence when <see cref="SequenceLoopMode.FiniteLoop" /> is used.
        /// </summary>
        public int LoopCount { get; set; }


        /// <summary>
        /// Gets or sets the frequency at which to loop the sequence.
        /// </summary>
        public double LoopFrequencyHz { get; set; }

        /// <summary>
        /// Gets or sets the MOSI SDIO control mode. Only applicable to the Dual-SPI and Quad-SPI modes. Must be <see cref="MosiControl.GPIO"/> or <see cref="MosiControl.Immediate" /> in other modes.
        /// </summary>
        public MosiControl MosiSdioControl { get; set; }

        /// <inheritdoc />
        public object Clone()
        {
            // A shallow copy; all properties are value types, so the clone shares no state with
            // the original.
            return this.MemberwiseClone();
        }
    }
}
