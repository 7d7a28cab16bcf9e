using System;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// This interface provides access to IXNEBEX hardware firmware information
    /// </summary>
    public interface IHardwareFirmware
    {
        /// <summary>
        /// The serial number of the board
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// Gets the firmware/bitstream build date.
        /// </summary>
        DateTime BuildDateTime { get; }

        /// <summary>
        /// Gets the firmware/bitstream version.
        /// </summary>
        /// <value>The firmware/bitstream version.</value>
        Version Version { get; }
    }
}
