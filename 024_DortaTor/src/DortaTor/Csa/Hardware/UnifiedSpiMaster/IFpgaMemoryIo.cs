using System.IO;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster
{
    /// <summary>
    /// Interface defining mechanism to write/read memory from an FPGA for implementations such as BRAM or DDR memory board memory
    /// </summary>
    public interface IFpgaMemoryIo
    {
        /// <summary>
        /// The # of bytes on the FPGA that a single word/address represents
        /// </summary>
        int BytesPerWord { get; }

        /// <summary>
        /// The Minimum Byte block size that the mechanism transfers from/to memory
        /// </summary>
        int MinBlockByteSize { get; }

        /// <summary>
        /// Configures the host end and FPGA end for memory read/write
        /// </summary>
        /// <param name="address">The memory start address</param>
        /// <param name="autoIncrement">when true each write or read will increment the address by one and avoiding the need to reconfigure</param>
        void Configure(long address, bool autoIncrement);

        /// <summary>
        /// Writes a block of memory of a defined size to the FPGA
        /// </summary>
        /// <typeparam name="T">The primitive type array type</typeparam>
        /// <param name="source"></param>
        /// <param name="sourceIndex">the Index of the data in the <paramref name="source"/> generic array buffer</param>
        /// <param name="length">the number of items of type <typeparamref name="T"/> to transfer</param>
        void Write<T>(T[] source, long sourceIndex, long length) where T : struct;

        /// <summary>
        /// Writes a block of memory of a defined size to the FPGA
        /// </summary>
        /// <param name="source"></param>
        /// <param name="length">the number of bytes to transfer</param>
        void Write(Stream source, long length);

        /// <summary>
        /// Reads a block of memory of a defined size from the FPGA
        /// </summary>
        /// <typeparam name="T">The primitive type array type</typeparam>
        /// <param name="target"></param>
        /// <param name="targetIndex">the Index of the data in the <paramref name="target"/> generic array buffer</param>
        /// <param name="readLength">the number of items of type <typeparamref name="T"/> to transfer</param>
        void ReadTo<T>(T[] target, long targetIndex, long readLength) where T : struct;

        /// <summary>
        /// Reads a block of memory of a defined size from the FPGA
        /// </summary>
        /// <param name="target"></param>
        /// <param name="readLength">the number of bytes to transfer</param>
        void ReadTo(Stream target, long readLength);
    }
}
