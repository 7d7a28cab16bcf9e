namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// This interface provides a means to read and write IXNEBEX Controller registers in the FPGA and also allows another
    /// interface to decorate these values as needed to be sufficient for the IXNEBEX hardware being controlled.
    /// </summary>
    public interface IFpgaRegisterIo
    {
        /// <summary>
        /// The number of bits required for addressing all locations (Number of locations = 2 ^ AddressWidth)
        /// </summary>
        int AddressWidth { get; }

        /// <summary>
        /// The number of bits per register (always 32 for now)
        /// </summary>
        int RegisterWidth { get; }  // Assume that this will always be 32.

        /// <summary>
        /// Writes a series of register values
        /// </summary>
        /// <param name="startAddress">Starting Address</param>
        /// <param name="data">Data to write</param>
        void WriteRegisters(uint startAddress, params uint[] data);

        /// <summary>
        /// Reads a series of register values
        /// </summary>
        /// <param name="startAddress">Starting Address</param>
        /// <param name="count">Number of registers to read</param>
        uint[] ReadRegisters(uint startAddress, uint count);
    }
}
