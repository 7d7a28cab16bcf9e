/*
 * Adds a fixed base address to every memory read and write before forwarding it, so callers can
 * use addresses relative to that base.
 */
namespace DortaTor.IXNEBEX.Interfaces.IoExtensions
{
    /// <summary>
    /// Decorator for memory references that introduces offset into it
    /// </summary>
    public class FpgaMemoryIoOffset : FpgaMemoryIoDecorator
    {
        private uint memoryBaseAddress;

        public FpgaMemoryIoOffset(IFpgaMemoryIo fpgaMemoryIo, uint offset) : base(fpgaMemoryIo)
        {
            memoryBaseAddress = offset;
        }

        public override uint[] ReadMemory(uint startAddress, uint count)
        {
            // With a base of 0x1000 and a start of 4, the wrapped interface receives address
            // 0x1004.
            return base.ReadMemory(memoryBaseAddress + startAddress, count);
        }

        public override void WriteMemory(uint startAddress, params uint[] data)
        {
            base.WriteMemory(memoryBaseAddress + startAddress, data);
        }
    }
}
