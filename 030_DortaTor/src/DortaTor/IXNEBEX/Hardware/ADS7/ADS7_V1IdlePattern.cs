/*
 * Exposes an eight-word idle pattern as repeated accesses to register 0x10 on the parent device.
 * Each read or write of the register moves to the next word. Every multi-word sequence holds
 * parent.usb's lock, so other traffic on the link cannot split it. Enabled always reports true and
 * ignores assignment. The two Set methods pull eight words from 1D or 2D arrays.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    class ADS7_V1IdlePattern : IHardwareIdlePattern
    {
        ADS7Device parent;
        public ADS7_V1IdlePattern(ADS7Device parent)
        {
            this.parent = parent;
        }

        #region IIdlePattern Members   
        /// <summary>
        /// Fixed at true; assigning has no effect.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return true;
            }
            set
            { }
        }

        public int[] Pattern
        {
            get
            {
                // Words land in ret in the order the register returns them.
                int[] ret = new int[8];

                // The lock keeps the eight reads together, so another caller cannot take words
                // from the middle of the sequence. The lock is released even if ReadRegister
                // throws.
                parent.usb.Lock();
                try
                {
                    ret[0] = parent.ReadRegister(0x10);
                    ret[1] = parent.ReadRegister(0x10);
                    ret[2] = parent.ReadRegister(0x10);
                    ret[3] = parent.ReadRegister(0x10);
                    ret[4] = parent.ReadRegister(0x10);
                    ret[5] = parent.ReadRegister(0x10);
                    ret[6] = parent.ReadRegister(0x10);
                    ret[7] = parent.ReadRegister(0x10);
                }
                finally
                {
                    parent.usb.Unlock();
                }
                return ret;
            }
            set
            {
                // Unlike SetPatternInt1D, this writes value.Length words, under the lock so other
                // traffic cannot interleave. Passing more or fewer than eight words shifts
                // where the next sequence starts.
                parent.usb.Lock();
                try
                {
                    for (int i = 0; i < value.Length; i++)
                        parent.WriteRegister(0x10, (uint)value[i]);
                }
                finally
                {
                    parent.usb.Unlock();
                }
            }
        }

        /// <summary>
        /// Exactly the first eight elements are written. A shorter array throws partway through
        /// and the lock is released.
        /// </summary>
        public void SetPatternInt1D(int[] pattern)
        {
            parent.usb.Lock();
            try
            {
            parent.WriteRegister(0x10, (uint)pattern[0]);
            parent.WriteRegister(0x10, (uint)pattern[1]);
            parent.WriteRegister(0x10, (uint)pattern[2]);
            parent.WriteRegister(0x10, (uint)pattern[3]);
            parent.WriteRegister(0x10, (uint)pattern[4]);
            parent.WriteRegister(0x10, (uint)pattern[5]);
            parent.WriteRegister(0x10, (uint)pattern[6]);
            parent.WriteRegister(0x10, (uint)pattern[7]);
            }
            finally
            {
                parent.usb.Unlock();
            }
        }
        /// <summary>
        /// More rows than columns selects the first column, pattern[0..7,0]. Otherwise, including
        /// square arrays, it uses the first row, pattern[0,0..7]. For example, 8x1 writes the
        /// column and 1x8 or 8x8 writes the row. If the chosen axis has fewer than eight entries,
        /// an exception is thrown after partial writes, and the finally still unlocks.
        /// </summary>
        public void SetPatternInt2D(int[,] pattern)
        {
            parent.usb.Lock();
            try
            {
            if (pattern.GetLength(0) > pattern.GetLength(1))
            {
                parent.WriteRegister(0x10, (uint)pattern[0, 0]);
                parent.WriteRegister(0x10, (uint)pattern[1, 0]);
                parent.WriteRegister(0x10, (uint)pattern[2, 0]);
                parent.WriteRegister(0x10, (uint)pattern[3, 0]);
                parent.WriteRegister(0x10, (uint)pattern[4, 0]);
                parent.WriteRegister(0x10, (uint)pattern[5, 0]);
                parent.WriteRegister(0x10, (uint)pattern[6, 0]);
                parent.WriteRegister(0x10, (uint)pattern[7, 0]);
            }
            else
            {
                parent.WriteRegister(0x10, (uint)pattern[0, 0]);
                parent.WriteRegister(0x10, (uint)pattern[0, 1]);
                parent.WriteRegister(0x10, (uint)pattern[0, 2]);
                parent.WriteRegister(0x10, (uint)pattern[0, 3]);
                parent.WriteRegister(0x10, (uint)pattern[0, 4]);
                parent.WriteRegister(0x10, (uint)pattern[0, 5]);
                parent.WriteRegister(0x10, (uint)pattern[0, 6]);
                parent.WriteRegister(0x10, (uint)pattern[0, 7]);
            }
            }
            finally
            {
                parent.usb.Unlock();
            }
        }
        #endregion
    }
}
