/*
 * Declares the abstract FPGA register access that the controllers here build on: byte and 32-bit
 * reads and writes by register number, plus a Lock/UnLock pair whose effect each implementation
 * defines.
 */
using System.Threading;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    using DortaTor.IXNEBEX.HostController;

    public abstract class Ads7FpgaRegIo
    {
        protected uint baseAddress;

        public abstract byte ReadRegister(uint register);
        public abstract uint ReadRegister32(uint register);
        public abstract void WriteRegister(uint register, byte value);
        public abstract void WriteRegister32(uint register, uint value);
        public abstract void Lock();
        public abstract void UnLock();
    };
}
