/*
 * Reads and writes FPGA registers and DDR memory through one DeviceController. Each register
 * access is a 32-bit control word passed to FpgaControl. The register address sits above the low
 * byte, which carries the data byte on writes. The 0x8000 address bit marks a read. Memory access
 * first sets DDR registers through a register I/O object: the CSR_1 auto-increment and priority
 * bits and the PBUF_0_3 start address. It then moves the data in bulk at the bus address chosen by
 * dimNum. The factory builds both kinds of object on the same DeviceController.
 */
using DortaTor.Csa;
using DortaTor.Csa.Numerics;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using static DortaTor.IXNEBEX.Ads7SeriesCommon.FPGARegisterMap;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using MemoryPriority = DortaTor.IXNEBEX.Ads7SeriesCommon.MemoryPriority;
using System.Threading;
using System.Linq;

#pragma warning disable 1591

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7
{
    public class Ads7FpgaMemIoBlackfin : IAds7FpgaMemIo
    {
        IAds7FpgaRegIo ads7FpgaRegIo;
        DeviceController usb;
        int dimNum;
        uint parAddress;

        public Ads7FpgaMemIoBlackfin(IAds7FpgaRegIo ads7FpgaRegIo, DeviceController usb, int dimNum)
        {
            this.ads7FpgaRegIo = ads7FpgaRegIo;
            this.usb = usb;
            this.dimNum = dimNum;

            // dimNum 0, 1 and 2 map to bus addresses 0x0, 0x4 and 0x8. Any other value leaves
            // parAddress at its default of 0.
            switch (dimNum)
            {
                case 0:
                    parAddress = 0x0;
                    break;
                case 1:
                    parAddress = 0x4;
                    break;
                case 2:
                    parAddress = 0x8;
                    break;
                default:
                    break;
            }

            // Building the object talks to the hardware: it does a read-modify-write of CSR_1 that
            // clears the priority bit.
            this.MemoryPriority = MemoryPriority.Playback;
        }

        public MemoryPriority MemoryPriority
        {
            get
            {
                // Bit 7 of CSR_1 selects priority: set means Capture, clear means Playback.
                const byte MASK = 0x80;

                return ((ads7FpgaRegIo.ReadRegister(DDR.CSR_1.Address) & MASK) != 0) ? MemoryPriority.Capture : MemoryPriority.Playback;
            }
            set
            {
                const byte MASK = 0x80;

                // Read-modify-write, so only bit 7 changes and the auto-increment bits in the low
                // nibble are kept.
                byte originalValue = ads7FpgaRegIo.ReadRegister(DDR.CSR_1.Address);

                if (value == MemoryPriority.Playback)
                {
                    ads7FpgaRegIo.WriteRegister(DDR.CSR_1.Address, (byte)(originalValue & ~(MASK)));
                }
                else
                {
                    ads7FpgaRegIo.WriteRegister(DDR.CSR_1.Address, (byte)(originalValue | MASK));
                }
            }
        }

        public uint MemoryTransferSize
        {
            get
            {
                // Fixed at 512 bytes, the same block size that ReadMemoryBulk rounds up to.
                return 512;
            }
        }

        public byte[] ReadMemory(uint address, uint numBytes)
        {
            // The order matters: auto-increment is enabled and the start address is loaded into
            // PBUF_0_3 before the bulk transfer begins.
            SetAutoIncrement();

            ads7FpgaRegIo.WriteRegister32(DDR.PBUF_0_3.Address, address);

            return ReadMemoryBulk(parAddress, numBytes);            
        }

        public uint WriteMemory(uint address, byte[] data)
        {
            SetAutoIncrement();

            ads7FpgaRegIo.WriteRegister32(DDR.PBUF_0_3.Address, address);

            // The return value of WriteMemoryBulk is discarded. The caller instead gets the
            // distance PBUF_0_3 has advanced from the start address.
            WriteMemoryBulk(parAddress, data);

            // get the new address position after writing
            // note that it is OK to wait here because additional writes are based off the isscued control bits
            return ads7FpgaRegIo.ReadRegister32(DDR.PBUF_0_3.Address) - address;
        }

        private byte[] ReadMemoryBulk(uint parAddress, uint numBytes)
        {
            int numBytesToRead = (int)numBytes;

            // Rounds the request up to whole 512-byte blocks. For example, 1000 bytes gives 1000 +
            // (512 - 488) = 1024. A request of 0 stays 0.
            if ((numBytesToRead % 512) != 0)
            {
                numBytesToRead += (512 - (numBytesToRead % 512));
            }

            byte[] byteBuffer;

            // The device is always asked for whole blocks, and Take then trims the buffer back to
            // the requested numBytes.
            usb.FpgaRead(numBytesToRead, out byteBuffer, (int)parAddress);

            // downsize the array if needed
            var retArray = byteBuffer.Take((int)numBytes).ToArray();

            return retArray;
        }

        private int WriteMemoryBulk(uint parAddress, byte[] data)
        {
            return (usb.FpgaWriteFrom(data, (int)parAddress));
        }

        private void SetAutoIncrement()
        {
            byte originalValue = ads7FpgaRegIo.ReadRegister(DDR.CSR_1.Address);

            // incrementally sets auto incrementing of data for both reads and writes
            originalValue |= 0x0F;

            // ORing with 0x0F sets the four low bits and leaves bit 7, the priority bit, as it
            // was.
            ads7FpgaRegIo.WriteRegister(DDR.CSR_1.Address, originalValue);
        }
    }


    public class Ads7FpgaRegIoBlackfin : IAds7FpgaRegIo
    {
        DeviceController usb;    
        private object lockObject = new object();
        public uint BaseAddress { get; }

        public Ads7FpgaRegIoBlackfin(DeviceController usb, uint baseAddress)
        {
            this.usb = usb;
            this.BaseAddress = baseAddress;
        }

        public byte ReadRegister(uint reg)
        {
            // Every register call takes this lock, which belongs to this instance only.
            lock (lockObject)
            {
                uint address = BaseAddress + reg;

                uint[] readValue;

                // A read word is (address | 0x8000) << 8. For example, address 0x12 becomes
                // 0x801200. Only the low byte of the first returned word is used.
                usb.FpgaControl(new uint[1] { ((address | 0x8000) << 8) }, 1, out readValue);

                return (byte)(readValue[0]);
            }
        }

        public uint ReadRegister32(uint reg)
        {
            lock (lockObject)
            {
                uint address = BaseAddress + reg;

                const int NUMBER_OF_BYTES = 4;

                // Reads four consecutive addresses in one call.
                uint[] ai_val = new uint[NUMBER_OF_BYTES] { ((address + 0) | 0x8000) << 8, ((address + 1) | 0x8000) << 8, ((address + 2) | 0x8000) << 8, ((address + 3) | 0x8000) << 8 };

                uint[] readValue;
                usb.FpgaControl(ai_val, ai_val.Length, out readValue);

                uint res = 0;
                // The first byte ends up most significant. For example, bytes 0x12, 0x34, 0x56,
                // 0x78 give 0x12345678.
                for (int bytes = 0; bytes < readValue.Length; ++bytes)
                    res += (readValue[bytes] & 0xFF) << (8 * (3 - bytes));

                return res;
            }
        }

        public void WriteRegister(uint reg, byte value)
        {
            lock (lockObject)
            {
                uint address = BaseAddress + reg;

                uint[] readback_readout;
                // A write word is (address << 8) | value, with no 0x8000 bit. The count passed is
                // 0, where the reads pass 1 or 4.
                usb.FpgaControl(new uint[1] { (address << 8) | value }, 0, out readback_readout);
            }
        }

        public void WriteRegister32(uint reg, uint value)
        {
            lock (lockObject)
            {
                // The value is split most significant byte first onto consecutive addresses, the
                // same order that ReadRegister32 reassembles.
                uint address = BaseAddress + reg;

                // The input value is assumed to be in big-endian
                uint[] ai_val = {   ((address + 0) << 8) | ((value >> 24)  & 0xFF),
                                    ((address + 1) << 8) | ((value >> 16)  & 0xFF),
                                    ((address + 2) << 8) | ((value >> 8)  & 0xFF),
                                    ((address + 3) << 8) | ((value >> 0)  & 0xFF)};


                uint[] readback_readout;

                usb.FpgaControl(ai_val, 0, out readback_readout);
            }
        }

        /// <summary>
        /// Enters the same monitor the register methods use. Monitor is reentrant, so the holding
        /// thread can still call them while other threads block. UnLock must run on the same
        /// thread.
        /// </summary>
        public void Lock()
        {
            Monitor.Enter(lockObject);
        }

        public void UnLock()
        {
            Monitor.Exit(lockObject);
        }
    }

    public class Ads7SeriesIoFactoryBlackfin : IAds7SeriesIoFactory
    {
        DeviceController csaUsb;

        public Ads7SeriesIoFactoryBlackfin(DeviceController csaUsb)
        {
            this.csaUsb = csaUsb;
        }

        /// <summary>
        /// Every object this factory creates shares the single csaUsb controller.
        /// </summary>
        public IAds7FpgaRegIo CreateRegIo(uint baseAddress)
        {
            return new Ads7FpgaRegIoBlackfin(csaUsb, baseAddress);
        }

        public IAds7FpgaMemIo CreateMemIo(IAds7FpgaRegIo ddrRegIo, int dimNum)
        {
            return new Ads7FpgaMemIoBlackfin(ddrRegIo, csaUsb, dimNum);
        }
    }
}
