/*
 * Adds byte-addressed helpers on top of word-addressed FPGA memory. Byte addresses are divided by
 * 4 to get word addresses, and bytes are packed into or unpacked from 32-bit words with
 * BitConverter in the host's byte order.
 */
using System;

namespace DortaTor.IXNEBEX.Interfaces.IoExtensions
{
    public static class FpgaMemoryIoExtensions
    {
        public static void WriteMemoryBytes(this IFpgaMemoryIo fpgaMemIo, uint byteStartAddress, byte[] byteData)
        {
            //Checks if data is a multiple of 4 to fill a 32-bit word, if not throw exception
            if (byteData.Length % 4 != 0)
            {
                throw new ArgumentException("The byte array must be a multiple of 4");
            }
            // Integer division drops the low two bits, so byte address 10 maps to word 2, the same
            // word as byte address 8.
            var startAddress = byteStartAddress / 4;
            var memData = new uint[byteData.Length / 4];
            var dataBuf = new byte[4];
            for (var i = 0; i < byteData.Length; i += 4)
            {
                Array.Copy(byteData, i, dataBuf, 0, 4);
                // Each group of four bytes becomes one word; on a little-endian host, bytes 01 02
                // 03 04 give 0x04030201.
                memData[i / 4] = BitConverter.ToUInt32(dataBuf, 0);
            }
            fpgaMemIo.WriteMemory(startAddress, memData);
        }

        public static byte[] ReadMemoryBytes(this IFpgaMemoryIo fpgaMemIo, uint byteStartAddress, uint numBytes)
        {
            //Checks if data is a multiple of 4 to fill a 32-bit word, if not throw exception
            if (numBytes % 4 != 0)
            {
                throw new ArgumentException("Read number bytes must be a multiple of 4");
            }

            var startAddress = byteStartAddress / 4;
            // Because numBytes is already a multiple of 4, this equals numBytes / 4; for 12 bytes,
            // 3 words are read.
            var memCount = (uint) (Math.Ceiling(numBytes/4.0)*4) / 4;
            
            var memData = fpgaMemIo.ReadMemory(startAddress, memCount);
            var byteData = new byte[numBytes];
            for (var currMem = 0; currMem < memCount; currMem++)
            {
                Array.Copy(BitConverter.GetBytes(memData[currMem]), 0, byteData, currMem * 4, 4);
            }
            return byteData;
        }

    }
}
