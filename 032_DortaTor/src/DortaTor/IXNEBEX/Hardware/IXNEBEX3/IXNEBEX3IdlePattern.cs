/*
 * Reads and writes the eight-word idle pattern of an IXNEBEX3Device through register 0x10, using
 * the parent's ReadRegister and WriteRegister. Every word goes through the same register, one
 * access per word in array order, with no address change between words. The Pattern getter and
 * both SetPattern methods hold the parent's Controller lock across all eight accesses. The Pattern
 * setter writes without that lock and for an array of any length.
 */
namespace DortaTor.IXNEBEX.Hardware.IXNEBEX3
{
    using DortaTor.IXNEBEX.Interfaces;
    using System;

    /// <summary>
    /// Class IXNEBEX3IdlePattern.
    /// </summary>
    internal class IXNEBEX3IdlePattern : IHardwareIdlePattern
    {
        /// <summary>
        /// The parent
        /// </summary>
        private IXNEBEX3Device parent;

        /// <summary>
        /// Initializes a new instance of the <see cref="IXNEBEX3IdlePattern"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public IXNEBEX3IdlePattern(IXNEBEX3Device parent)
        {
            // Every access goes through parent.Controller, so the parent must not be disposed
            // while this object is used.
            this.parent = parent;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enabled].
        /// </summary>
        /// <value><c>true</c> if [enabled]; otherwise, <c>false</c>.</value>
        public bool Enabled { get { return true; } set { } }

        /// <summary>
        /// Gets or sets the pattern.
        /// </summary>
        /// <value>The pattern.</value>
        public uint[] Pattern
        {
            get
            {
                uint[] retValue = new uint[8];

                parent.Controller.Lock(10000);
                try
                {
                // Eight back-to-back reads of the same register are kept in read order; each is a
                // 16-bit value widened to uint.
                retValue[0] = parent.ReadRegister(0x10);
                retValue[1] = parent.ReadRegister(0x10);
                retValue[2] = parent.ReadRegister(0x10);
                retValue[3] = parent.ReadRegister(0x10);
                retValue[4] = parent.ReadRegister(0x10);
                retValue[5] = parent.ReadRegister(0x10);
                retValue[6] = parent.ReadRegister(0x10);
                retValue[7] = parent.ReadRegister(0x10);
                }
                finally
                {
                    parent.Controller.Unlock();
                }

                return retValue;
            }
            set
            {
                // Writes as many words as the array holds, each cut to 16 bits by WriteRegister;
                // an empty array writes nothing.
                for (int i = 0; i < value.Length; i++)
                    parent.WriteRegister(0x10, value[i]);
            }
        }
        /// <summary>
        /// Sets the pattern int1 d.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        public void SetPatternInt1D(int[] pattern)
        {
            parent.Controller.Lock(10000);
            try
            {
            // Only the first eight elements are sent. An array shorter than eight throws
            // IndexOutOfRangeException after the earlier words are written, and the lock is still
            // released. Negative values wrap, so -1 is written as 0xFFFF.
            parent.WriteRegister(0x10, (UInt32)pattern[0]);
            parent.WriteRegister(0x10, (UInt32)pattern[1]);
            parent.WriteRegister(0x10, (UInt32)pattern[2]);
            parent.WriteRegister(0x10, (UInt32)pattern[3]);
            parent.WriteRegister(0x10, (UInt32)pattern[4]);
            parent.WriteRegister(0x10, (UInt32)pattern[5]);
            parent.WriteRegister(0x10, (UInt32)pattern[6]);
            parent.WriteRegister(0x10, (UInt32)pattern[7]);
            }
            finally
            {
                parent.Controller.Unlock();
            }
        }
        /// <summary>
        /// Sets the pattern int2 d.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        public void SetPatternInt2D(int[,] pattern)
        {
            parent.Controller.Lock(10000);
            try
            {
            // With more rows than columns the first column is sent, otherwise the first row; so an
            // 8x1 array sends its column, and both 1x8 and 8x8 send row 0.
            if (pattern.GetLength(0) > pattern.GetLength(1))
            {
                parent.WriteRegister(0x10, (UInt32)pattern[0, 0]);
                parent.WriteRegister(0x10, (UInt32)pattern[1, 0]);
                parent.WriteRegister(0x10, (UInt32)pattern[2, 0]);
                parent.WriteRegister(0x10, (UInt32)pattern[3, 0]);
                parent.WriteRegister(0x10, (UInt32)pattern[4, 0]);
                parent.WriteRegister(0x10, (UInt32)pattern[5, 0]);
                parent.WriteRegister(0x10, (UInt32)pattern[6, 0]);
                parent.WriteRegister(0x10, (UInt32)pattern[7, 0]);
            }
            else
            {
                parent.WriteRegister(0x10, (UInt32)pattern[0, 0]);
                parent.WriteRegister(0x10, (UInt32)pattern[0, 1]);
                parent.WriteRegister(0x10, (UInt32)pattern[0, 2]);
                parent.WriteRegister(0x10, (UInt32)pattern[0, 3]);
                parent.WriteRegister(0x10, (UInt32)pattern[0, 4]);
                parent.WriteRegister(0x10, (UInt32)pattern[0, 5]);
                parent.WriteRegister(0x10, (UInt32)pattern[0, 6]);
                parent.WriteRegister(0x10, (UInt32)pattern[0, 7]);
            }
            }
            finally
            {
                parent.Controller.Unlock();
            }
        }
    }
}
