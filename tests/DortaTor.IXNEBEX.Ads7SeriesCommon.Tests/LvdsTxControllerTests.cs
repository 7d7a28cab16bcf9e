using System.Collections.Generic;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Lvds;
using Xunit;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Tests
{
    public class LvdsTxControllerTests
    {
        // A memory that keeps the bytes written to it.
        private class KeptMemory : IAds7FpgaMemIo
        {
            public readonly List<byte> Bytes = new List<byte>();
            public MemoryPriority MemoryPriority { get; set; }
            public uint MemoryTransferSize => 16384;
            public uint WriteMemory(uint address, byte[] data) { Bytes.AddRange(data); return (uint)data.Length; }
            public byte[] ReadMemory(uint address, uint numBytes) => new byte[numBytes];
        }

        // Three samples go out as two lane pairs: 1 and 2, then 3 with a zero beside it.
        [Fact]
        public void AnOddSampleCountWritesTheLastSample()
        {
            var memory = new KeptMemory();
            var tx = new LvdsTxController(new RegisterFile(), memory, memory);

            tx.DownloadInterleavedDataVector(new[] { 1, 2, 3 });

            Assert.Equal(new byte[] { 1, 0, 2, 0, 3, 0, 0, 0 }, memory.Bytes.GetRange(0, 8).ToArray());
        }
    }
}
