/*
 * Moves bulk data between the host and FPGA memory over the FX3 USB link, in blocks of
 * fx3DmaBufferSize bytes. A transfer first writes the DDR start address to a register through the
 * register I/O object. Each block then sends a data-count command in KB, followed either by a
 * read-start command and a bulk read, or by a bulk write. The usb object is locked around each
 * command. The factory hands the same CSA_USB to the register class, which locks it too, so
 * register and bulk traffic on one link are serialized call by call. The single-word and dimNum
 * overloads throw NotSupportedException.
 */
using System;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.KCU105.USB;
using System.Linq;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.KCU105
{
    public class Ads7FpgaMemIoFX3 : IAds7FpgaMemIo
    {
        private Ads7FpgaRegIo fx3RegIo = null;
        private CSA_USB usb = null;
        private int dimNum = 0;
        /// <summary>
        /// Every block is this size, and SetDataCountKB receives it divided by 1024, so each
        /// command asks for 16384 / 1024 = 16 KB.
        /// </summary>
        private uint fx3DmaBufferSize = 16384; // FX3 driver has 16384 byte buffers
        public Ads7FpgaMemIoFX3(Ads7FpgaRegIo fx3RegIo, CSA_USB usb, int dimNum)
        {
            this.fx3RegIo = fx3RegIo;
            this.usb = usb;
            this.dimNum = dimNum;
        }
        /// <summary>
        /// Reads numBytes by requesting whole blocks and copying only the bytes still needed from
        /// each one into one result array.
        /// </summary>
        public byte[] ReadMemory(uint address, uint numBytes)
        {
            // write start address
            fx3RegIo.WriteRegister32(0x50, address);
            uint bytesPending = numBytes;
            // Ceiling division. For example, numBytes 20000 gives 1 + 1 = 2 transfers, and
            // numBytes 0 gives no transfers and an empty array.
            uint memXfers = (uint)(bytesPending / fx3DmaBufferSize + ((bytesPending % fx3DmaBufferSize == 0) ? 0 : 1));
            uint startAddress = 0;
            byte[] memBytes = new byte[bytesPending];
            uint offset = 0;
            for (uint n = 0; n < memXfers; n++)
            {
                startAddress = n * fx3DmaBufferSize;
                // Each request asks for the full block size even when fewer bytes remain, and the
                // Math.Min below trims the last block. With 20000 bytes, the second copy takes
                // min(16384, 20000 - 16384) = 3616 bytes.
                byte[] buf = ReadMemory1(startAddress, fx3DmaBufferSize);
                uint responseBytes = Math.Min(fx3DmaBufferSize, bytesPending - offset);
                Array.Copy(buf, 0, memBytes, offset, responseBytes);
                offset += responseBytes;
            }

            return memBytes;
        }

        public uint ReadMemory(uint address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The usb lock is held across the count, the read start and the bulk read, so another
        /// thread's command cannot land between them. The locks inside SetDataCountKB and StartRead
        /// re-enter the same monitor, which C# lock permits.
        /// </summary>
        private byte[] ReadMemory1(uint address, uint numBytes)
        {
            lock (this.usb)
            {
                try
                {
                    SetDataCountKB(numBytes / 1024);
                    StartRead();
                    return usb.FX3DdrRead(numBytes);
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Progress is reported inside a range that starts at startPct and is scaled by
        /// overallProcessPct, which acts as a fraction.
        /// </summary>
        public void WriteMemory(uint address, byte[] data, System.ComponentModel.BackgroundWorker bgWorker, int startPct, double overallProcessPct)
        {
            WriteMemoryBulk(address, data, bgWorker, startPct, overallProcessPct);
        }
        /// <summary>
        /// A null worker turns progress reporting off, and the return value is the count of bytes
        /// written.
        /// </summary>
        public uint WriteMemory(uint address, byte[] data)
        {
            return WriteMemoryBulk(address, data, null, 0, 0);
        }
        /// <summary>
        /// Writes data to DDR from address: the start address goes to register 0x40 once, and then
        /// each block is sent in turn.
        /// </summary>
        private uint WriteMemoryBulk(uint address, byte[] data, System.ComponentModel.BackgroundWorker worker, int startPct, double overallProcessPct)
        {
            int currPercProgress = startPct;

            uint bytesPending = (uint)data.Length;
            uint memXfers = (uint)(bytesPending / fx3DmaBufferSize + ((bytesPending % fx3DmaBufferSize == 0) ? 0 : 1));
            uint startAddress = 0;

            // write initial DDR address to MEM IO block
            fx3RegIo.WriteRegister32(0x40, address);

            // One staging buffer is reused for every block, and it is always sent at full length,
            // with the current data copied into its front.
            byte[] memBytes = new byte[fx3DmaBufferSize];
            uint bytesWritten = 0;
            for (uint n = 0; n < memXfers; n++)
            {
                startAddress = n * fx3DmaBufferSize;

                // prepare to write the next block of data
                uint bytes = Math.Min(fx3DmaBufferSize, bytesPending - bytesWritten);
                Array.Copy(data, bytesWritten, memBytes, 0, bytes);
                WriteMemory1(startAddress, memBytes);
                // Pauses 10 ms after every block, so writing n blocks takes at least n × 10 ms.
                System.Threading.Thread.Sleep(10);
                bytesWritten += bytes;
                if (worker != null)
                {
                    // Example with 4 blocks, startPct 10 and overallProcessPct 0.5. After block 1,
                    // p = 25, which scales to 10 + 12.5 = 22.5. Since 22 > 10 + 5, 22 is reported.
                    // After block 2, p = 35, which exceeds 27, so 35 is reported.
                    double p = (((n + 1.0) / memXfers) * 100.0);
                    p = startPct + (p * overallProcessPct);
                    // Only rises of more than 5 points are reported, and the reported value is
                    // capped at 100.
                    if ((int)p > currPercProgress + 5)
                    {
                        currPercProgress = (int)Math.Min(p, 100);
                        worker.ReportProgress(currPercProgress, "Writing vector to memory");
                    }
                }
            }
            return bytesWritten;
        }
        private void WriteMemory1(uint address, byte[] data)
        {
            UInt32 count = (UInt32)data.Length;
            lock (usb)
            {
                try
                {
                    SetDataCountKB(count / 1024);

                    usb.FX3DdrWrite(data);
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Packs the KB count into three bytes, most significant first, so any bits above 24 are
        /// dropped. For example, 16 becomes {0x00, 0x00, 0x10}.
        /// </summary>
        private void SetDataCountKB(UInt32 dataCount)
        {
            byte[] dataCount3Bytes = { (byte)(dataCount >> 16), (byte)((dataCount & 0x0FF00) >> 8), (byte)(dataCount & 0x0FF) };
            // set number of KB to access to 'dataCount'
            lock (usb)
            {
                try
                {
                    usb.FX3CsrCommand(CSA_USB.fx3_Command.RALDAREN_FX3_CMD_SET_DATA_COUNT, 0,
                                      false, dataCount3Bytes);
                }
                catch (Exception e)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Sends the read-start command with a four-byte zero payload; ReadMemory1 fetches the data
        /// afterward with FX3DdrRead.
        /// </summary>
        private void StartRead()
        {
            byte[] buff = new byte[4];
            lock (usb)
            {
                usb.FX3CsrCommand(CSA_USB.fx3_Command.RALDAREN_FX3_CMD_MEMORY_READ, 0, false, buff);
            }
        }

        public byte[] ReadMemory(uint address, uint numBytes, int dimNum)
        {
            throw new NotSupportedException();
        }

        public ushort ReadMemory(int n)
        {
            throw new NotSupportedException();
        }


        public uint WriteMemory(uint address, byte[] data, int dimNum)
        {
            throw new NotSupportedException();
        }


        public void WriteMemory(uint address, uint value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The priority is fixed at Default, and assigned values are accepted and discarded.
        /// </summary>
        public MemoryPriority MemoryPriority
        {
            get
            {
                return MemoryPriority.Default;
            }
            set
            {
                return;
            }
        }

        /// <summary>
        /// Exposes the block size that every bulk transfer is split into.
        /// </summary>
        public uint MemoryTransferSize
        {
            get
            {
                return fx3DmaBufferSize;
            }
        }
    }
}
