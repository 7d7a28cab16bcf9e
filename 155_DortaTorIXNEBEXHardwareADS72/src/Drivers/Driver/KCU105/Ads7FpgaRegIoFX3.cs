/*
 * Provides byte and 32-bit register access over the FX3 control channel, adding the constructor's
 * base address to every register number. A byte access puts the 16-bit address, high byte first,
 * into a four-byte buffer. A read sends a group-base command, then a CSR read, and keeps the first
 * byte of the reply. A write sends the address, a length byte of 1 and the value in a single
 * group-base command. A 32-bit access is four byte accesses in big-endian order. Lock and UnLock
 * hold a private monitor, which the byte accesses themselves do not take.
 */
using System;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.KCU105.USB;
using DortaTor.IXNEBEX.Ads7SeriesCommon;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.KCU105 {
    public class Ads7FpgaRegIoFX3 : Ads7FpgaRegIo{
        private CSA_USB usb = null;
        private object lockObject = new object();
        public Ads7FpgaRegIoFX3(CSA_USB usb, uint baseAddress) : base()
        {
            this.usb = usb;


            this.baseAddress = baseAddress;
        }

        public override byte ReadRegister(uint reg)
        {
            // Only the low 16 bits of baseAddress + reg are placed in the buffer.
            uint addr = baseAddress + reg;


            byte[] buf = new byte[4];
            buf[0] = (byte)(addr >> 8);
            buf[1] = (byte)addr;

            byte[] readBuf;
            lock (this.usb)
            {
                try
                {
                    usb.FX3CsrCommand(CSA_USB.fx3_Command.RALDAREN_FX3_CMD_GROUP_BASE, addr: 0, write: false, data: buf);
                    readBuf = usb.FX3CsrCommand(CSA_USB.fx3_Command.RALDAREN_FX3_CMD_CSR_READ, addr: 1, write: true, data: buf);
                }
                catch (Exception e)
                {
                    throw;
                }
            }

            // The register value is the first byte of the CSR read reply.
            return readBuf[0];
        }

        /// <summary>
        /// Assembles four consecutive byte registers big-endian. For example, 0x12, 0x34, 0x56 and
        /// 0x78 at reg through reg+3 give 0x12345678.
        /// </summary>
        public override uint ReadRegister32(uint reg)
        {
            byte b = this.ReadRegister(reg);
            byte b1 = this.ReadRegister(reg + 1);
            byte b2 = this.ReadRegister(reg + 2);
            byte b3 = this.ReadRegister(reg + 3);

            return (((uint)b) << 24) | (((uint)b1) << 16) | (((uint)b2) << 8) | ((uint)b3);
        }

        public override void WriteRegister(uint reg, byte value)
        {
            uint addr = baseAddress + reg;

            const int reg_size = 2;
            byte[] buf = new byte[reg_size + 2];
            buf[0] = (byte)(addr >> 8);
            buf[1] = (byte)addr;
            const int data_start = reg_size;
            // Byte 2 holds the number of data bytes that follow, here 1, and byte 3 holds the
            // value.
            buf[data_start] = 1;
            buf[data_start + 1] = value;
            lock (this.usb)
            {
                try
                {
                    usb.FX3CsrCommand(CSA_USB.fx3_Command.RALDAREN_FX3_CMD_GROUP_BASE, addr: 0, write: false, data: buf);
                }
                catch(Exception e)
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// Splits value big-endian: 0x12345678 writes 0x12 to reg, 0x34 to reg+1, 0x56 to reg+2 and
        /// 0x78 to reg+3.
        /// </summary>
        public override void WriteRegister32(uint reg, uint value)
        {
            byte b3 = (byte)(value >> 24);
            byte b2 = (byte)(value >> 16);
            byte b1 = (byte)(value >> 8);
            byte b = (byte)(value >> 0);

            this.WriteRegister(reg, b3);
            this.WriteRegister(reg +1, b2);
            this.WriteRegister(reg + 2, b1);
            this.WriteRegister(reg + 3, b);
        }
        /// <summary>
        /// Must be paired with UnLock on the same thread, because Monitor.Exit throws if the caller
        /// does not hold the monitor.
        /// </summary>
        public override void Lock()
        {
            System.Threading.Monitor.Enter(lockObject);
        }

        public override void UnLock()
        {
            System.Threading.Monitor.Exit(lockObject);
        }
    }

}
