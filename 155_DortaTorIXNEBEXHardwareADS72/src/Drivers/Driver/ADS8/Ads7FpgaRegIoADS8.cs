/*
 * Gives byte and 32-bit register access to the FPGA through DeviceController.FpgaControl, with one
 * 32-bit command word per byte. The byte address sits in the upper 16 bits, 0x0100 is set only on
 * writes, and the low byte carries the write data. 32-bit accesses span four consecutive byte
 * addresses, most significant byte first. Every access holds lockObject, and Lock/UnLock expose
 * the same monitor so a caller can group several accesses; because Monitor is reentrant, accesses
 * from the holding thread still proceed.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.HardwareControl;
using System;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8
{
    public class Ads7FpgaRegIoADS8 : IAds7FpgaRegIo
    {
        private object lockObject = new object();
        private DeviceController usb;

        public Ads7FpgaRegIoADS8(DeviceController usb, uint baseAddress)
        {
            this.usb = usb;
            this.BaseAddress = baseAddress;
        }

        public uint BaseAddress { get; }

        public byte ReadRegister(uint reg)
        {
            lock (lockObject)
            {
                // Only the low 16 bits of BaseAddress + reg survive the shift into the upper half
                // of the word.
                var addressVal = BaseAddress + reg;
                var t = new uint[1];
                t[0] = addressVal << 16;
                uint[] res;
                // The second argument is the number of words to read back; the result is the low
                // byte of the first one.
                usb.FpgaControl(t, 1, out res);
                return (byte)res[0];
            }
        }

        public uint ReadRegister32(uint reg)
        {
            lock (lockObject)
            {
                uint addressVal = BaseAddress + reg;

                var numBytes = 4;
                var t = new uint[numBytes];
                for (uint ii = 0; ii < t.Length; ii++)
                {
                    // Example: base 0x10 and reg 2 give addresses 0x12 to 0x15, so the words are
                    // 0x00120000 to 0x00150000.
                    t[ii] = (addressVal + ii) << 16;
                }

                uint[] res;
                usb.FpgaControl(t, t.Length, out res);
                uint v = 0;
                for (int ii = 0; ii < res.Length; ii++)
                {
                    // The first returned byte lands in bits 31-24. For example, bytes 0x12, 0x34,
                    // 0x56, 0x78 give 0x12345678, and only the low 8 bits of each response word
                    // are used.
                    v = v | ((res[ii] & 255U) << (8 * (numBytes - 1 - ii)));
                }

                return v;
            }
        }

        public void WriteRegister(uint reg, byte value)
        {
            lock (lockObject)
            {
                uint addressVal = BaseAddress + reg;
                uint[] t = new uint[1];
                // Example: address 0x0012 and value 0xAB give 0x001201AB. The read count is 0
                // because nothing is read back.
                t[0] = (addressVal << 16) | 0x0100 | value;
                uint[] err;
                usb.FpgaControl(t, 0, out err);
            }
        }

        public void WriteRegister32(uint reg, uint value)
        {
            lock (lockObject)
            {
                uint addressVal = BaseAddress + reg;
                var val = BitConverter.GetBytes(value);
                // Reversing on little-endian hosts puts the most significant byte at the lowest
                // address, the same order ReadRegister32 reassembles.
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(val);
                }

                var t = new uint[val.Length];
                for (uint ii = 0; ii < t.Length; ii++)
                {
                    t[ii] = ((addressVal + ii) << 16) | 0x0100 | val[ii];
                }

                uint[] err;
                usb.FpgaControl(t, 0, out err);
            }
        }

        /// <summary>
        /// Must be paired with UnLock on the same thread, since Monitor.Exit throws when the caller
        /// does not hold the lock.
        /// </summary>
        public void Lock()
        {
            System.Threading.Monitor.Enter(lockObject);
        }

        public void UnLock()
        {
            System.Threading.Monitor.Exit(lockObject);
        }
    }
}
