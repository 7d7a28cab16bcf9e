using System;
using System.Diagnostics;

namespace DortaTor.Hermes
{
    /// <summary>
    /// Hands out message buffers that start at the initial size and grow, doubling, up to the
    /// maximum size. A buffer that has grown goes back to the initial size when it is cleared
    /// after it has not grown for the given number of seconds, so one large transfer does not
    /// hold its memory for good.
    /// </summary>
    public class HermesBufferManager
    {
        public HermesBufferManager(uint initialSize, uint maximumSize, int shrinkDelay_s)
        {
            if (initialSize == 0 || maximumSize < initialSize)
            {
                throw new ArgumentOutOfRangeException(nameof(maximumSize));
            }
            InitialSize = initialSize;
            MaximumSize = maximumSize;
            ShrinkDelay_s = shrinkDelay_s;
        }

        public uint InitialSize { get; }

        public uint MaximumSize { get; }

        public int ShrinkDelay_s { get; }

        public HermesBuffer CreateBuffer() => new HermesBuffer(this);
    }

    /// <summary>
    /// A growing message buffer. Length is the end of the message: the furthest point that
    /// SafeToAdvance has made room for since the last Clear.
    /// </summary>
    public class HermesBuffer : IHermesBufferWrapper
    {
        private readonly HermesBufferManager manager;
        private readonly Stopwatch sinceGrowth = new Stopwatch();

        internal HermesBuffer(HermesBufferManager manager)
        {
            this.manager = manager;
            Buffer = new byte[manager.InitialSize];
        }

        public byte[] Buffer { get; private set; }

        public uint Cursor { get; private set; }

        public uint Length { get; private set; }

        public void Clear()
        {
            Cursor = 0;
            Length = 0;
            if (Buffer.Length > manager.InitialSize && sinceGrowth.Elapsed.TotalSeconds >= manager.ShrinkDelay_s)
            {
                Buffer = new byte[manager.InitialSize];
                sinceGrowth.Reset();
            }
        }

        public bool SafeToAdvance(uint count)
        {
            ulong end = (ulong)Cursor + count;
            if (end > manager.MaximumSize)
            {
                return false;
            }
            if (end > (ulong)Buffer.Length)
            {
                ulong size = (ulong)Buffer.Length;
                while (size < end)
                {
                    size *= 2;
                }
                var grown = new byte[Math.Min(size, manager.MaximumSize)];
                Array.Copy(Buffer, grown, Buffer.Length);
                Buffer = grown;
                sinceGrowth.Restart();
            }
            Length = Math.Max(Length, (uint)end);
            return true;
        }

        /// <summary>
        /// Moves the cursor over bytes written or read.
        /// </summary>
        public void Advance(uint count)
        {
            Cursor += count;
        }
    }
}
