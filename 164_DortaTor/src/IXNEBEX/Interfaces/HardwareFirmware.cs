using System;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Base for firmware register access. Every read and write transfers two bytes.
    /// </summary>
    public abstract class HardwareFirmware
    {
        public abstract DateTime BuildDateTime
        {
            get;
        }
        /// <summary>
        /// Reads two bytes at a specific address.
        /// </summary>
        /// <param name="address">The address to read from. Only valid values are 0x00-0x05.</param>
        /// <returns>The two bytes read from the device.</returns>
        public abstract byte[] Read(int address);
        /// <summary>
        /// Writes two bytes to a specific address.
        /// </summary>
        public abstract void Write(int address, byte[] data);
        public abstract string SerialNumber { get; }
    }
}
