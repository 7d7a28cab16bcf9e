namespace DortaTor.Csa.Hardware.UnifiedSpiMaster
{
    /// <summary>
    /// <see cref="IFpgaRegisterIo"/> defines an interface idempotent 
    /// accessing registers on a field programmable gate array (FPGA)
    /// </summary>
    public interface IFpgaRegisterIo
    {
        /// <summary>
        /// Width of a register address.
        /// </summary>
        int AddressWidth { get; }

        /// <summary>
        /// Width of a register value.
        /// </summary>
        int RegisterWidth { get; }

        /// <summary>
        /// Write registers starting at startAddress with the data in the data array sequentially
        /// </summary>
        void WriteRegisters(int startAddress, params uint[] data);

        /// <summary>
        /// Write registers sequentially with the data in the data array sequentially
        /// </summary>
        void WriteRegisters(int[] addresses, uint[] data);

        /// <summary>
        /// Read back the count registers beginning with the one at the startAddress
        /// </summary>
        uint[] ReadRegisters(int startAddress, int count);

        /// <summary>
        /// Read back the registers at the given addresses
        /// </summary>
        uint[] ReadRegisters(params int[] addresses);
    }
}
