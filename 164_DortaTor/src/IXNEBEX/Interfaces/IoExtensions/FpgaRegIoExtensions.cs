namespace DortaTor.IXNEBEX.Interfaces.IoExtensions
{
    /// <summary>
    /// Encapsulate common "handy" actions for FPGA Register space, like Bit fields and single register writes
    /// </summary>
    public static class FpgaRegIoExtensions
    {
        /// <summary>
        /// Single-register write through the block write, passing one value as the params array.
        /// </summary>
        public static void WriteRegister(this IFpgaRegisterIo fpgaRegIo, uint regAddress, uint regData)
        {
            fpgaRegIo.WriteRegisters(regAddress, regData);
        }

        /// <summary>
        /// Reads a block of one register and returns its only element.
        /// </summary>
        public static uint ReadRegister(this IFpgaRegisterIo fpgaRegIo, uint regAddress)
        {
            return fpgaRegIo.ReadRegisters(regAddress, 1)[0];
        }

        /// <summary>
        /// Changes a specific bit field within a register
        /// </summary>
        /// <param name="regAddress">The address of the register to be changed</param>
        /// <param name="sliceValue">The value to be set on the bit field</param>
        /// <param name="regOffset">The offset from LSB of the register being changed</param>
        /// <param name="sliceWidth">The width of the bit field being changed</param>
        public static void ChangeBitField(this IFpgaRegisterIo fpgaRegIo, uint regAddress, uint sliceValue, int regOffset, int sliceWidth)
        {
            // Mask of sliceWidth low bits, built in 64 bits so a width of 32 does not shift to
            // zero; width 4 gives 0xF.
            var mask = (int)(1L << sliceWidth) - 1;
            // Bits of sliceValue above the field width are dropped, so 0x1F into a 4-bit field
            // writes 0xF.
            var sliceValueMasked = (int)sliceValue & mask;
            var regVal = (int) fpgaRegIo.ReadRegister(regAddress);
            // Read-modify-write: clears the field, then ORs in the new value; offset 8 width 4
            // changes bits 8 to 11 only.
            regVal = (regVal & ~(mask << regOffset)) | (sliceValueMasked << regOffset);
            // Read and write are separate calls, so another writer between them can have its
            // change overwritten.
            fpgaRegIo.WriteRegister(regAddress, (uint)regVal);
        }

        /// <summary>
        /// Reads a specific bit field within a register
        /// </summary>
        /// <param name="regAddress">The address of the register to be read</param>
        /// <param name="regOffset">The offset from LSB of the register being read</param>
        /// <param name="sliceWidth">The width of the bit field being read</param>
        public static uint ReadBitField(this IFpgaRegisterIo fpgaRegIo, uint regAddress, int regOffset, int sliceWidth)
        {
            var mask = (int)(1L << sliceWidth) - 1;
            // Shifts the register right by the offset and keeps sliceWidth bits; offset 4 width 4
            // on 0xABCD gives 0xC.
            return (uint)(((int)fpgaRegIo.ReadRegister(regAddress) >> regOffset) & mask);
        }
    }
}
