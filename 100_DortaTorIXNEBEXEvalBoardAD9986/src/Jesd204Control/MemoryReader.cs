/*
 * Reads a block of 32-bit words from FPGA memory in chunks of 16384 words, holding the memory I/O
 * lock for the whole transfer and releasing it in a finally block. Each chunk is requested from
 * address 0 and copied into the result at the next offset, so the array fills in order.
 */
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.IoExtensions;
using DortaTor.IXNEBEX.HardwareControl;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986.Jesd204Control
{
    public class MemoryReader
    {
        private IFpgaMemoryIo fpgaMemIo;

        public MemoryReader(IFpgaMemoryIo fpgaMemIo)
        {
            this.fpgaMemIo = fpgaMemIo;
        }

        /// <summary>
        /// Example: 40000 words are read as 16384, 16384 and 7232, copied at offsets 0, 16384 and
        /// 32768. A request for zero words still locks and unlocks, and returns an empty array.
        /// </summary>
        public uint[] Process(uint num32BitWords)
        {
            // Number of 32-bit words
            uint chunkSize = 16384; // 2^14;
            uint totalLen = num32BitWords;
            uint remaining = totalLen;
            uint[] data = new uint[totalLen];

            // Try to lock; if cannot obtain a lock, throw SdpApiOperationException
            if (!fpgaMemIo.Lock())
            {
                // This throws before the try block, so Unlock is not called when the lock was
                // never taken.
                throw new SdpApiOperationException("The controller couldn't be locked by curent process.");
            }

            try
            {
                // Do the transfer
                while (remaining > 0)
                {
                    if (remaining < chunkSize)
                    {
                        System.Array.Copy(fpgaMemIo.ReadMemory(0, remaining), 0, data, totalLen - remaining, remaining);
                        remaining = 0;
                    }
                    else
                    {
                        System.Array.Copy(fpgaMemIo.ReadMemory(0, chunkSize), 0, data, totalLen - remaining, chunkSize);
                        remaining -= chunkSize;
                    }

                }   // End while
            }
            finally
            {
                fpgaMemIo.Unlock();
            }

            // Return back the data
            return data;
        }
    }
}
