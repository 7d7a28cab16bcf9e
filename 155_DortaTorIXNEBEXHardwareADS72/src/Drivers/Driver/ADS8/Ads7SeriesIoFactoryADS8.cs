/*
 * Builds ADS8 memory I/O and the factory that creates it. A transfer is set up by writing a start
 * address and a select byte (0 for dimNum 0, 1 otherwise) into registers of the supplied register
 * I/O: 80 and 84 before a read, 64 and 68 before a write. The data then moves as a bulk FpgaRead
 * or FpgaWriteFrom on the shared DeviceController. Reads start at the address rounded down to a
 * 16384-byte boundary and fetch whole blocks, then trim the bytes before the requested address.
 * Writes go out in a single call. The factory gives every object it creates the controller it was
 * built with.
 */
using DortaTor.Csa.Numerics;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using MemoryPriority = DortaTor.IXNEBEX.Ads7SeriesCommon.MemoryPriority;
using System;
using System.Diagnostics;
using System.Linq;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8
{
    public class Ads7FpgaMemIoADS8 : IAds7FpgaMemIo
    {
        private IAds7FpgaRegIo fx3RegIo;
        private DeviceController usb;
        private int dimNum;

        public Ads7FpgaMemIoADS8(IAds7FpgaRegIo fx3RegIo, DeviceController usb, int dimNum)
        {
            this.fx3RegIo = fx3RegIo;
            this.usb = usb;
            this.dimNum = dimNum;
        }

        public MemoryPriority MemoryPriority
        {
            get
            {
                // Always reports Latency, whatever is assigned.
                return MemoryPriority.Latency;
            }

            set
            {
            }
        }

        public uint MemoryTransferSize
        {
            get
            {
                return 16384;
            }
        }

        public byte[] ReadMemory(uint address, uint numBytes)
        {
            uint maxTransferSize = MemoryTransferSize;

            // Example: address 20000 and numBytes 100 give nearestAddress 16384 and offset 3616,
            // so totalNumBytes is 3716 and requestNum is 1.
            uint nearestAddress = address / maxTransferSize * maxTransferSize;
            fx3RegIo.WriteRegister32(80, nearestAddress);
            fx3RegIo.WriteRegister(84, (byte)(dimNum == 0 ? 0 : 1));
            var totalNumBytes = address % maxTransferSize + numBytes;
            // This rounds up, so a partial final block still costs a whole request.
            var requestNum = totalNumBytes / maxTransferSize + (totalNumBytes % maxTransferSize == 0 ? 0U : 1U);
            var data = new byte[totalNumBytes];
            uint rxNum = 0;
            for (uint ii = 0; ii < requestNum; ii++)
            {
                // Every request reads a full 16384-byte block streamed from the start address set
                // above. Only the first jj bytes of the last block are kept.
                var iiData = ReadMemory1(ii * maxTransferSize, maxTransferSize);
                uint jj = Math.Min(maxTransferSize, totalNumBytes - rxNum);

                Array.Copy(iiData, 0, data, rxNum, jj);
                rxNum += jj;
            }

            // Skips the leading offset, which in the example drops 3616 bytes and returns the 100
            // requested.
            return data.Skip((int)(address % maxTransferSize)).ToArray(data.Length - (int)(address % maxTransferSize));
        }

        public uint WriteMemory(uint address, byte[] data)
        {
            return WriteMemoryBulk(address, data);
        }

        private byte[] ReadMemory1(uint address, uint numBytes)
        {
            var transferSize = 4;
            // The 16384-byte size passed by ReadMemory passes this check.
            if (numBytes % (uint)transferSize != 0)
            {
                throw new Exception("number of bytes must be a multiple of " + transferSize);
            }

            byte[] result;

            // A nonzero status becomes SdpApiOperationException, and any exception is traced and
            // then rethrown unchanged.
            try
            {
                if (usb.FpgaRead<byte>((int)numBytes, out result, 0) != 0)
                {
                    throw new SdpApiOperationException("Unspecified error on FPGA read");
                }
            }
            catch
            {
                Trace.WriteLine("ReadMemory error.");
                throw;
            }

            return result;
        }

        private uint WriteMemoryBulk(uint address, byte[] data)
        {
            // The address and select registers must be written before WriteMemory1, since the bulk
            // write carries no address of its own.
            fx3RegIo.WriteRegister32(64, address);
            fx3RegIo.WriteRegister(68, (byte)(dimNum == 0 ? 0 : 1));

            WriteMemory1(data);

            return (uint)data.Length;
        }

        private void WriteMemory1(byte[] data)
        {
            // The lock is taken on the controller object itself, so writes are serialized with any
            // other code that locks the same instance; the read path takes no such lock.
            lock (usb)
            {
                try
                {
                    usb.FpgaWriteFrom<byte>(data, 0);
                }
                catch
                {
                    throw;
                }
            }
        }
    }

    public class Ads7SeriesIoFactoryADS8 : IAds7SeriesIoFactory
    {
        private DeviceController csaUsb;

        public Ads7SeriesIoFactoryADS8(DeviceController csaUsb)
        {
            this.csaUsb = csaUsb;
        }

        public IAds7FpgaRegIo CreateRegIo(uint baseAddress)
        {
            return new Ads7FpgaRegIoADS8(csaUsb, baseAddress);
        }

        public IAds7FpgaMemIo CreateMemIo(IAds7FpgaRegIo ddrRegIo, int dimNum)
        {
            return new Ads7FpgaMemIoADS8(ddrRegIo, csaUsb, dimNum);
        }
    }
}
