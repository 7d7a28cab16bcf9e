/*
 * Writes a byte array into FPGA pattern memory in 65536-byte chunks while holding the memory I/O
 * lock, releasing the lock in a finally block even when a write throws. Each chunk is passed in
 * order with address 0.
 */
using System;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.IoExtensions;
using DortaTor.IXNEBEX.HardwareControl;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986.Jesd204Control
{
    public class MemoryWriter
    {
        private IFpgaMemoryIo fpgaMemIo;
        /// <summary>
        /// Held as a delegate, so each call gets the state at that moment rather than at
        /// construction.
        /// </summary>
        private Func<bool> isPatternLoadRunning;

        public MemoryWriter(IFpgaMemoryIo fpgaMemIo, Func<bool> isPatternLoadRunning)
        {
            this.fpgaMemIo = fpgaMemIo;
            this.isPatternLoadRunning = isPatternLoadRunning;
        }

        /// <summary>
        /// Stuffs the raw data into the pattern memory in chunks.
        /// </summary>
        /// <param name="byteData">The raw bytes to write.</param>
        /// <returns>The number of bytes left unwritten.</returns>
        public int Process(byte[] byteData)
        {
            const int chunkSize = 65536;
            // Example: 150000 bytes go out as 65536, 65536 and 18928; an empty array locks,
            // unlocks and returns 0.
            int remaining = byteData.Length;
            // Full chunks reuse this one buffer, while the final short chunk gets an array of
            // exactly the right size, so no bytes left from an earlier chunk are sent.
            byte[] buffer = new byte[chunkSize];

            if (!fpgaMemIo.Lock())
            {
                throw new SdpApiOperationException("The controller couldn't be locked by curent process.");
            }

            try
            {
                while (remaining > 0)
                {
                    if (remaining < chunkSize)
                    {
                        byte[] buf2 = new byte[remaining];
                        Array.Copy(byteData, byteData.Length - remaining, buf2, 0, remaining);
                        fpgaMemIo.WriteMemoryBytes(0, buf2);

                        remaining = 0;
                    }
                    else
                    {
                        Array.Copy(byteData, byteData.Length - remaining, buffer, 0, chunkSize);
                        fpgaMemIo.WriteMemoryBytes(0, buffer);

                        remaining -= chunkSize;
                    }
                }
            }
            finally
            {
                fpgaMemIo.Unlock();
            }
            // The loop only ends with remaining at 0, so a normal return is 0; a failed write
            // comes out as an exception instead.
            return remaining;
        }
    }
}
