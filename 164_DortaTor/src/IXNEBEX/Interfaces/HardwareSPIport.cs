namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Base for SPI bus drivers. Implementers provide the mode, the bit ordering and byte-level
    /// access.
    /// </summary>
    public abstract class HardwareSPIport
    {
        /// <summary>
        /// SPI Mode. This should be 3 or 4-wire mode.
        /// If the 3-wire/4-wire mode cannot be set by the 
        /// driver, this class should do an emulation.
        /// </summary>
        public enum SPIModes { ThreeWire, FourWire };
        /// <summary>
        /// SPI Each data byte, to be transmitted or received,
        /// has an MSB and an LSB. 8-bit addresses each have
        /// an MSB and an LSB. This should be taken into account.
        /// </summary>
        public enum SPIByteOrdering { MSBFirst, LSBFirst };

        /// <summary>
        /// Set the SPI Mode. This should be 3 or 4-wire mode.
        /// If the 3-wire/4-wire mode cannot be set by the 
        /// driver, this class should do an emulation.
        /// </summary>
        public abstract SPIModes Mode
        {
            get;
            set;
        }

        /// <summary>
        /// Each data byte, to be transmitted or received,
        /// has an MSB and an LSB. 8-bit addresses each have
        /// an MSB and an LSB. This should be taken into account.
        /// </summary>
        public abstract SPIByteOrdering ByteOrder
        {
            get;
            set;
        }

        /// <summary>
        /// Read a single byte
        /// </summary>
        /// <param name="address">Address of the device to read from</param>
        /// <returns>The byte read</returns>
        public abstract byte Read(int address);
        /// <summary>
        /// Read a memory block
        /// </summary>
        /// <param name="address">Address of the device to read</param>
        /// <param name="dataCount">The number of bytes to read</param>
        /// <returns>A block of bytes</returns>
        public abstract byte[] Read(int address, int dataCount);
        /// <summary>
        /// Write a single byte
        /// </summary>
        /// <param name="address">Address of the device to write</param>
        /// <param name="data">The data to write</param>
        public abstract void Write(int address, byte data);
        /// <summary>
        /// Writes a block of memory
        /// </summary>
        /// <param name="address">Address of the device to write</param>
        /// <param name="data">The array of bytes to write</param>
        /// <param name="dataCount">The number of bytes to send</param>
        public abstract void Write(int address, byte[] data, int dataCount);
    };
}
