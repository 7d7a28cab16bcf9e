using DortaTor.IXNEBEX.Interfaces;
using System;
using System.Linq;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    /// <summary>
    /// Interface to read and write registers for an ADS8 FPGA
    /// </summary>
    public interface IAds7FpgaRegIo
    {
        /// <summary>
        /// Gets the base address to add to a 0 based register map.
        /// </summary>
        uint BaseAddress { get; }

        /// <summary>
        /// Read the specified register from the FPGA.
        /// </summary>
        /// <param name="registerAddress">Address of register to access</param>
        /// <returns>Value in the specified register</returns>
        byte ReadRegister(uint registerAddress);

        /// <summary>
        /// This reads 32 bits, whereas ReadRegister returns only one byte.
        /// </summary>
        UInt32 ReadRegister32(uint registerAddress);

        /// <summary>
        /// Write the specified register/value to the FPGA.
        /// </summary>
        /// <param name="registerAddress">Address of register to access</param>
        /// <param name="value">Value to write</param>
        void WriteRegister(uint registerAddress, byte value);

        void WriteRegister32(uint registerAddress, UInt32 value);

        /// <summary>
        /// Lock and UnLock are separate calls, so every Lock needs a matching UnLock on all paths,
        /// including exceptions.
        /// </summary>
        void Lock();
        void UnLock();
    }

    /// <summary>
    /// Interface for the FPGA Memory Interface on an ADS8 FPGA
    /// </summary>
    public interface IAds7FpgaMemIo
    {
        /// <summary>
        /// Memory priority is held in the DDR CSR_1 FMC_MEM_PRIORITY bit.
        /// </summary>
        MemoryPriority MemoryPriority { get; set; }

        /// <summary>
        /// This is the unit size for transfers through WriteMemory and ReadMemory.
        /// </summary>
        uint MemoryTransferSize { get; }

        /// <summary>
        /// Write the specified number of bytes to the FPGAs memory from the given address
        /// </summary>
        /// <param name="address">FPGA memory start address to write</param>
        /// <param name="data">Data to be written</param>
        /// <returns>Number of bytes written</returns>
        uint WriteMemory(uint address, byte[] data);

        /// <summary>
        /// Read the specified number of bytes from the FPGA's memory from the given address
        /// </summary>
        /// <param name="address">FPGA memory start address to read from</param>
        /// <param name="numBytes">Number of bytes to read</param>
        /// <returns>Buffer containing the data – that number of bytes read from FPGA</returns>
        byte[] ReadMemory(uint address, uint numBytes);
    }
}
