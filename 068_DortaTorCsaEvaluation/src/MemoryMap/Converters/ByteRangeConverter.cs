/*
 * Converts between byte display values and raw 8-bit values, and steps display values along a grid
 * of Increment-sized steps that starts at IncrementStart and is clamped to Min and Max.
 * ConvertToBigInteger removes the display offset and then divides by the scale, and
 * ConvertFromBigInteger multiplies by the scale and then adds the offset. The constructor uses
 * ConvertFromBigInteger to derive the display Increment from the raw increment.
 */
using System;
using System.Numerics;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap.Converters
{
    /// <summary>
    /// A <see cref="IBitConverter"/> and <see cref="IRangeValidator{T}"/> implementation for range values that are represented as a <see cref="byte"/>.
    /// </summary>
    public class ByteRangeConverter : RangeConverter<byte>
    {
        public ByteRangeConverter(BigInteger bitMin, BigInteger bitMax, BigInteger bitIncrement, BigInteger bitIncrementStart, byte displayOffset, byte displayScale, Prefixes prefix, Units unit, RangeDataFormatType rangeDataFormatType)
            : base(8, bitMin, bitMax, bitIncrement, bitIncrementStart, displayOffset, displayScale, prefix, unit, rangeDataFormatType)
        {
            // Subtracting the offset leaves only the scaled step, e.g. raw increment 2, scale 3,
            // offset 5: 2*3+5-5 = 6.
            this.Increment = (byte)(this.ConvertFromBigInteger(bitIncrement) - this.DisplayOffset);
        }

        /// <summary>
        /// Converts a non negative <paramref name="data"/> to its unsigned binary representation by removing the display offset and scale.
        /// </summary>
        public override BigInteger ConvertToBigInteger(byte data)
        {
            // The trailing zero byte is the high byte of the little-endian array, so values 128 to
            // 255 stay positive instead of becoming negative.
            return new BigInteger(new byte[] { (byte)((data - this.DisplayOffset) / this.DisplayScale), 0 });
        }

        /// <summary>
        /// Converts back to the original number
        /// </summary>
        public override byte ConvertFromBigInteger(BigInteger data)
        {
            // The explicit BigInteger-to-int cast throws OverflowException when data does not fit
            // in an int.
            return (byte)((int)data * this.DisplayScale + this.DisplayOffset);
        }

        public override byte CreateDisplayIncrement(BigInteger data)
        {
            return (byte)((int)data * this.DisplayScale);
        }

        public override byte ApplyIncrement(byte toInc)
        {
            try
            {
                int offset = checked(toInc - this.IncrementStart) % this.Increment;
                // C# remainder keeps the sign of the dividend, so it is shifted to be
                // non-negative. For example, with start 2, increment 5 and value 9, the offset is
                // 2 and the result is 9-2+5 = 12. A value of 12 then has offset 0 and goes to 17.
                if (offset < 0) offset += this.Increment;
                int result = checked(toInc - offset + this.Increment);
                return result > this.Max ? this.Max : checked((byte)result);
            }
            catch (OverflowException)
            {
                return this.Max;
            }
        }

        public override byte ApplyDecrement(byte toDec)
        {
            try
            {
                int offset = checked(toDec - this.IncrementStart) % this.Increment;
                if (offset < 0) offset += this.Increment;
                // A value on the grid drops a whole step, and a value off the grid drops to the
                // grid point below it. For example, with start 2 and increment 5, the value 9 goes
                // to 7 and the value 7 goes to 2.
                int result = offset == 0 ? checked(toDec - this.Increment) : checked(toDec - offset);
                return result < this.Min ? this.Min : checked((byte)result);
            }
            catch (OverflowException)
            {
                return this.Min;
            }
        }

        protected override bool IsValueIncrementallyValid(byte data)
        {
            // An Increment of zero throws DivideByZeroException here and in both stepping methods.
            return (data - this.IncrementStart) % this.Increment == 0;
        }
    }
}
