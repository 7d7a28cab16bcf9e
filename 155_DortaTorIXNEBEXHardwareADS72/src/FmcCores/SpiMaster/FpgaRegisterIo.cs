namespace DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.SpiMaster
{
    using DortaTor.IXNEBEX.Interfaces;

    /// <summary>
    /// Register IO for the FPGA if the application that contains the SPI master uses DPGs.
    /// </summary>
    public class FpgaRegisterIo : IFpgaRegisterIo
    {
        private IHardwareDevice ixnebexDevice;

        /// <summary>
        /// Initializes a new instance of the <see cref="FpgaRegisterIo"/> class.
        /// </summary>
        /// <param name="ixnebexDevice">The device.</param>
        public FpgaRegisterIo(IHardwareDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        /// <summary>
        /// Gets the address width.
        /// </summary>
        public int AddressWidth
        {
            get { return 16; }
        }

        /// <summary>
        /// Gets the register width.
        /// </summary>
        public int RegisterWidth
        {
            get { return 8; }
        }
        
        /// <summary>
        /// Reads registers from the FPGA.
        /// </summary>
        /// <param name="startAddress">The address to start reading from.</param>
        /// <param name="count">The number of registers to read.</param>
        /// <returns>The register values that were read.</returns>
        public uint[] ReadRegisters(uint startAddress, uint count)
        {
            var results = new uint[count];
            for (int i = 0; i < count; i++)
            {
                results[i] = this.ixnebexDevice.ReadRegister(startAddress + (uint)i);
            }

            return results;
        }
        
        /// <summary>
        /// Writes registers starting at a given address.
        /// </summary>
        /// <param name="startAddress">The address to start writing at.</param>
        /// <param name="data">The blob of data to write.</param>
        public void WriteRegisters(uint startAddress, params uint[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                this.ixnebexDevice.WriteRegister(startAddress + (uint)i, data[i]);
            }
        }
    }
}
