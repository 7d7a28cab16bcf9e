using DortaTor.IXNEBEX.Interfaces;
using System;

namespace DortaTor.IXNEBEX.Hardware.ADS9.Fx3FirmwareSupport
{
    /// <summary>
    /// Reads and writes the FPGA registers of the board through the
    /// hardware controller.
    /// </summary>
    public class FpgaRegisterIo : IFpgaRegisterIo
    {
        private HardwareControl.DeviceController controller;

        /// <summary>
        /// Construtor for FpgaRegisterIO
        /// </summary>
        /// <param name="controller">HardwareControl DeviceController Object</param>
        public FpgaRegisterIo(HardwareControl.DeviceController controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// The width of the board's address space in bits.
        /// </summary>
        /// <value>The width of the address space in bits</value>
        public int AddressWidth { get { return 32; } }

        /// <summary>
        /// The width of the board's register space in bits.
        /// </summary>
        /// <value>The width of the register space in bits</value>
        public int RegisterWidth { get { return 32; } }

        /// <summary>
        /// Read the values of consecutive registers from the board.
        /// </summary>
        /// <param name="startAddress">Address of the first register to read.</param>
        /// <param name="count">Number of registers to read.</param>
        /// <returns>The current values of the registers.</returns>
        public uint[] ReadRegisters(uint startAddress, uint count)
        {
            uint[] readHeader = new uint[2];
            // The count field holds count minus one in 10 bits. For example, count 4 gives
            // 0x30000003. A count of 0 wraps to field 0x3FF, which asks for 1024 registers, and
            // counts above 1024 keep only the low 10 bits.
            CreateCommandReadHeader(ref readHeader, startAddress, count);
            // The header is built before locking, so the lock is held only for the transfer
            // itself.
            bool done = controller.Lock(10000);

            if (!done)
            {
                // Nothing was sent if the lock could not be taken, so the caller may retry the
                // whole read.
                throw new HardwareControl.SdpApiOperationException("The controller couldn't be locked by curent process.");
            }
            uint[] retVal;
            try
            {
                // The header and the expected word count go in one call under the lock, so another
                // transfer cannot come between the header and its reply.
                controller.FpgaControl(readHeader, (int)count, out retVal);
            }
            finally
            {
                // Unlocking in finally keeps the controller usable after a failed transfer.
                controller.Unlock();
            }
            return retVal;
        }

        /// <summary>
        /// Writes the values to consecutive registers.
        /// </summary>
        /// <param name="startAddress">Address of the first register to write</param>
        /// <param name="data">The values to write to the registers.</param>
        /// <returns>No return value.</returns>
        public void WriteRegisters(uint startAddress, params uint[] data)
        {
            uint[] writeHeader = new uint[2];
            uint[] dummy = null;
            // A null data array throws here, before the controller is locked.
            CreateCommandWriteHeader(ref writeHeader, startAddress, (uint)data.Length);
            bool done = controller.Lock(10000);

            if (!done)
            {
                throw new HardwareControl.SdpApiOperationException("The controller couldn't be locked by curent process.");
            }
            // The header and data are two separate calls, so both must stay inside one lock.
            // Otherwise another transfer could come between them and the board would read the
            // wrong words as data.
            try
            {
                //send header
                controller.FpgaControl(writeHeader, 0, out dummy);

                //send data.
                controller.FpgaControl(data, 0, out dummy);
            }
            finally
            {
                controller.Unlock();
            }
        }

        /// <summary>
        /// Creates the command header for a read. This must be sent to the
        /// board before reading.
        /// </summary>
        /// <param name="header">The two-word header to fill in.</param>
        /// <param name="address">The address to read.</param>
        /// <param name="readLength">The amount of 32 bit registers to read.</param>
        private void CreateCommandReadHeader(ref uint[] header, uint address, uint readLength)
        {
            //Reads are 10 bits, don't allow anything more
            header[0] = 0x30000000u | (readLength - 1 & 0x3FF);
            // The second header word is the register address, sent unchanged.
            header[1] = address;
        }


        /// <summary>
        /// Creates the command header for a write. This must be sent to the
        /// board before writing.
        /// </summary>
        /// <param name="header">The two-word header to fill in.</param>
        /// <param name="address">The address to write to.</param>
        /// <param name="writeLength">The amount of 32 bit registers to write.</param>
        private void CreateCommandWriteHeader(ref uint[] header, uint address, uint writeLength)
        {
            //Writes are 10 bits, don't allow anything more
            header[0] = 0x20000000u | (writeLength - 1 & 0x3FF);
            // The write header has the same layout as the read header, with command nibble 2
            // instead of 3.
            header[1] = address;
        }

    }
}
