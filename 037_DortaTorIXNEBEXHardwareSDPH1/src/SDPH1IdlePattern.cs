/*
 * Reads and writes the device's eight-word idle pattern through register 16. Every read or write
 * is eight accesses in a row to that one register, bracketed by Lock(10000) and Unlock on the
 * parent's usb object. Enabled always reports true and ignores assignments. Patterns can be
 * written from a UInt32 array, an Int32 array, or the first row or column of a two-dimensional
 * Int32 array.
 */
using System;
using DortaTor.IXNEBEX.Interfaces;


namespace DortaTor.IXNEBEX.Hardware.SDPH1
{
    internal class SDPH1IdlePattern : IHardwareIdlePattern
    {
        /// <summary>
        /// All register traffic goes through this device, so its usb field must be non-null
        /// whenever any member other than Enabled is used.
        /// </summary>
        private SDPH1Device parent;

        public SDPH1IdlePattern(SDPH1Device parent)
        {
            this.parent = parent;
        }

        public bool Enabled
        {
            get
            {
                return true;
            }
            set { }
        }

        public UInt32[] Pattern
        {
            get
            {
                UInt32[] values = new UInt32[8];
                this.parent.usb.Lock(10000);
                // The same register is read eight times, and the words are stored in read order,
                // so values[0] holds the first word the device returns.
                values[0] = this.parent.ReadRegister(16);
                values[1] = this.parent.ReadRegister(16);
                values[2] = this.parent.ReadRegister(16);
                values[3] = this.parent.ReadRegister(16);
                values[4] = this.parent.ReadRegister(16);
                values[5] = this.parent.ReadRegister(16);
                values[6] = this.parent.ReadRegister(16);
                values[7] = this.parent.ReadRegister(16);
                this.parent.usb.Unlock();
                return values;
            }
            set
            {
                // Writes the first eight words of the given array, with the USB lock held across the
                // sequence.
                if (value.Length < 8)
                {
                    // The length check runs before the lock is taken, so a short array throws
                    // without touching the device. A null array fails on value.Length.
                    throw new ArgumentException("Pattern needs eight words.", "value");
                }
                this.parent.usb.Lock(10000);
                try
                {
                    for (int i = 0; i < 8; i++)
                    {
                        this.parent.WriteRegister(16, value[i]);
                    }
                }
                finally
                {
                    this.parent.usb.Unlock();
                }
            }
        }

        /// <summary>
        /// Needs at least eight elements, and only the first eight are written; a shorter array
        /// throws.
        /// </summary>
        public void SetPatternInt1D(Int32[] pattern)
        {
            this.parent.usb.Lock(10000);
            try
            {
            // A five-element array writes five words before index 5 throws, and the finally block
            // still releases the lock.
            this.parent.WriteRegister(16, (UInt32)pattern[0]);
            this.parent.WriteRegister(16, (UInt32)pattern[1]);
            this.parent.WriteRegister(16, (UInt32)pattern[2]);
            this.parent.WriteRegister(16, (UInt32)pattern[3]);
            this.parent.WriteRegister(16, (UInt32)pattern[4]);
            this.parent.WriteRegister(16, (UInt32)pattern[5]);
            this.parent.WriteRegister(16, (UInt32)pattern[6]);
            this.parent.WriteRegister(16, (UInt32)pattern[7]);
            }
            finally
            {
                this.parent.usb.Unlock();
            }
        }

        public void SetPatternInt2D(Int32[,] pattern)
        {
            this.parent.usb.Lock(10000);
            try
            {
            // The longer dimension decides the direction. An 8x1 array is read down its first
            // column, and a 1x8 array along its first row. An 8x8 array has equal lengths and is
            // read along row 0. The chosen side needs at least eight entries, so a 4x4 array
            // throws after four writes.
            if (pattern.GetLength(0) > pattern.GetLength(1))
            {
                this.parent.WriteRegister(16, (UInt32)pattern[0, 0]);
                this.parent.WriteRegister(16, (UInt32)pattern[1, 0]);
                this.parent.WriteRegister(16, (UInt32)pattern[2, 0]);
                this.parent.WriteRegister(16, (UInt32)pattern[3, 0]);
                this.parent.WriteRegister(16, (UInt32)pattern[4, 0]);
                this.parent.WriteRegister(16, (UInt32)pattern[5, 0]);
                this.parent.WriteRegister(16, (UInt32)pattern[6, 0]);
                this.parent.WriteRegister(16, (UInt32)pattern[7, 0]);
            }
            else
            {
                this.parent.WriteRegister(16, (UInt32)pattern[0, 0]);
                this.parent.WriteRegister(16, (UInt32)pattern[0, 1]);
                this.parent.WriteRegister(16, (UInt32)pattern[0, 2]);
                this.parent.WriteRegister(16, (UInt32)pattern[0, 3]);
                this.parent.WriteRegister(16, (UInt32)pattern[0, 4]);
                this.parent.WriteRegister(16, (UInt32)pattern[0, 5]);
                this.parent.WriteRegister(16, (UInt32)pattern[0, 6]);
                this.parent.WriteRegister(16, (UInt32)pattern[0, 7]);
            }
            }
            finally
            {
                this.parent.usb.Unlock();
            }
        }
    }
}
