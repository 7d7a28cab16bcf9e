/*
 * Reads and writes FPGA memory through a DeviceController by sending a two-word command header
 * with FpgaControl and then streaming the data with FpgaRead or FpgaWriteFrom. Each transfer takes
 * the controller lock with a 10000 timeout before either call and releases it in a finally block.
 * The header and its data therefore go out as one locked pair, even when the data call throws.
 */
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Hardware.ADS9.UI;

namespace DortaTor.IXNEBEX.Hardware.ADS9.Fx3FirmwareSupport
{
    public class FpgaMemoryIo : IFpgaMemoryIo
    {
        private DeviceController controller;

        public FpgaMemoryIo(DeviceController controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Returns whether the controller lock was obtained within the 10000 timeout; a true result
        /// must be paired with Unlock.
        /// </summary>
        public bool Lock()
        {
            return this.controller.Lock(10000);
        }

        public void Unlock()
        {
            this.controller.Unlock();
        }

        public uint[] ReadMemory(uint startAddress, uint count)
        {
            uint[] cmd = new uint[2];
            uint[] dataOutTmp = null;
            CreateAxiStreamReadHeader(ref cmd, startAddress, count);
            // The header is built before locking, so the lock is held only for the two controller
            // calls.
            if (!this.controller.Lock(10000))
            {
                throw new SdpApiOperationException("The controller couldn't be locked by curent process.");
            }
            try
            {
                controller.FpgaControl(cmd, 0, out dataOutTmp);
                // FpgaRead replaces whatever FpgaControl put in dataOutTmp, so the returned array
                // is FpgaRead's output.
                controller.FpgaRead((int)count, out dataOutTmp, 0);
            }
            finally
            {
                controller.Unlock();
            }
            return dataOutTmp;
        }

        public void WriteMemory(uint startAddress, params uint[] data)
        {
            uint[] cmd = new uint[2];
            uint[] dataOutTmp = null;
            CreateAxiStreamWriteHeader(ref cmd, 0x0C018000, (uint)data.Length);
            if (!this.controller.Lock(10000))
            {
                throw new SdpApiOperationException("The controller couldn't be locked by curent process.");
            }
            try
            {
                controller.FpgaControl(cmd, 0, out dataOutTmp);
                controller.FpgaWriteFrom(data, 0);
            }
            finally
            {
                controller.Unlock();
            }
        }

        private void CreateAxiStreamReadHeader(ref uint[] header, uint address, uint readLength)
        {
            // The low 21 bits carry the length minus one; e.g. count 4 gives 0x18600003, while
            // count 0 wraps to 0x1FFFFF.
            header[0] = 0x18600000 | ((readLength - 1) & 0x1FFFFF);
            header[1] = address;
        }

        private void CreateAxiStreamWriteHeader(ref uint[] header, uint address, uint writeLength)
        {
            header[0] = 0x08600000 | ((writeLength - 1) & 0x1FFFFF);
            header[1] = address;
        }
    }
}
