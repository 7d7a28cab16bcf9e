using System.Collections.Generic;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Tests
{
    // A board in memory: registers keep what is written (0 until then), writes are logged, and the transceivers'
    // DRP engine finishes at once (its enable reads 0), so nothing waits on it.
    internal class RegisterFile : IAds7FpgaRegIo
    {
        public readonly Dictionary<uint, byte> Regs = new Dictionary<uint, byte>();
        public readonly List<uint> Writes = new List<uint>();
        public uint BaseAddress => 0;
        public byte ReadRegister(uint a) { byte v; return Regs.TryGetValue(a, out v) ? v : (byte)0; }
        public uint ReadRegister32(uint a) => ReadRegister(a);
        public void WriteRegister(uint a, byte v)
        {
            Writes.Add(a);
            if (a != FPGARegisterMap.FMC_JESD204.DRP_EN0.Address) Regs[a] = v;
        }
        public void WriteRegister32(uint a, uint v) => WriteRegister(a, (byte)v);
        public void Lock() { }
        public void UnLock() { }
    }

    internal class Memory : IAds7FpgaMemIo
    {
        public MemoryPriority MemoryPriority { get; set; }
        public uint MemoryTransferSize => 16384;
        public uint WriteMemory(uint address, byte[] data) => (uint)data.Length;
        public byte[] ReadMemory(uint address, uint numBytes) => new byte[numBytes];
    }
}
