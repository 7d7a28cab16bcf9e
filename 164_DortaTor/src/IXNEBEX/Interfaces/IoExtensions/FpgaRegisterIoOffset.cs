/*
 * Adds a fixed base address to every register read and write before passing it through the
 * decorator, so callers can address a register block relative to its start.
 */
namespace DortaTor.IXNEBEX.Interfaces.IoExtensions
{
    /// <summary>
    /// Decorator for register references that introduces offset into it
    /// </summary>
    public class FpgaRegisterIoOffset : FpgaRegisterIoDecorator
    {
        private uint registerBaseAddress;

        public FpgaRegisterIoOffset(IFpgaRegisterIo fpgaRegisterIo, uint offset) : base(fpgaRegisterIo)
        {
            registerBaseAddress = offset;
        }

        public override uint[] ReadRegisters(uint startAddress, uint count)
        {
            // With a base of 0x100, reading 2 registers at address 3 reads addresses 0x103 and
            // 0x104.
            return base.ReadRegisters(registerBaseAddress + startAddress, count);
        }

        public override void WriteRegisters(uint startAddress, params uint[] data)
        {
            base.WriteRegisters(registerBaseAddress + startAddress, data);
        }
    }
}
