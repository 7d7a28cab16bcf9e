using System;
using System.Numerics;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap.Converters
{
    /// <summary>
    /// A <see cref="IBitConverter"/> and <see cref="IRangeValidator{T}"/> implementation for range values that are represented as a <see cref="BigInteger"/>.
    /// </summary>
    public class BigIntegerRangeConverter : RangeConverter<BigInteger>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="BigIntegerRangeConverter"/> representing a range represented as a <see cref="BigInteger"/>.
        /// </summary>
        /// <param name="bitWidth">The bit width of the value(s) this instance represents.</param>
        /// <param name="bitMin">The minimum value.</param>
        /// <param name="bitMax">The maximum value.</param>
        /// <param name="bitIncrement">The increment value.</param>
        /// <param name="bitIncrementStart">The value that increments are started from.</param>
        /// <param name="displayOffset">The offset this converter applies to the raw values.</param>
        /// <param name="displayScale">The scaling factor the converter applies to the raw values.</param>
        /// <param name="prefix">The unit prefix of the displayed values.</param>
        /// <param name="unit">The unit of the displayed values.</param>
        /// <param name="rangeDataFormatType">The <see cref="RangeDataFormatType"/> which specifies how the range is to be interpreted.</param>
        public BigIntegerRangeConverter(int bitWidth, BigInteger bitMin, BigInteger bitMax, BigInteger bitIncrement, BigInteger bitIncrementStart, BigInteger displayOffset, BigInteger displayScale, Prefixes prefix, Units unit, RangeDataFormatType rangeDataFormatType)
            : base(bitWidth, bitMin, bitMax, bitIncrement, bitIncrementStart, displayOffset, displayScale, prefix, unit, rangeDataFormatType)
        {
            // Increment is the display step without the offset, e.g. scale 3, offset 100, bit
            // increment 2 gives 2*3+100-100 = 6.
            this.Increment = this.ConvertFromBigInteger(bitIncrement) - this.DisplayOffset;
        }

        /// <summary>
        /// Converts a non negative <paramref name="data"/> to its unsigned binary representation, interpreted properly as twos complement.
        /// </summary>
        public override BigInteger ConvertToBigInteger(BigInteger data)
        {
            BigInteger twoscomplement = BigInteger.Zero;
            // Only the offset is removed here; the scale is divided out in each branch below.
            data -= this.DisplayOffset;
           
            if (this.RangeDataFormatType == RangeDataFormatType.TwosComplement && data < 0)
            {
                // Integer division truncates toward zero, so a value not on a scale step loses its
                // remainder, e.g. -7 with scale 3 gives -2, then 2.
                twoscomplement = data/this.DisplayScale*(-1);             //Convert to Positive
                // Two's complement within the field width, e.g. MsbIndex 7 and magnitude 2:
                // inverted is 253, plus 1 gives 254.
                twoscomplement = twoscomplement.InvertBits(this.MsbIndex, 0) + 1;   //Invert bits then add one 
            }
            else if (this.RangeDataFormatType == RangeDataFormatType.SignMagnitude && data < 0)
            {
                twoscomplement = data / this.DisplayScale * (-1);                                   //Convert to Positive
                // Sign-magnitude sets only the top bit, e.g. MsbIndex 7 and magnitude 2 gives 130.
                twoscomplement = twoscomplement.InvertBits(this.MsbIndex, this.MsbIndex);   //Invert MSB
            }
            else
            {
                twoscomplement = data / this.DisplayScale;
            }

            return twoscomplement;
        }

        /// <summary>
        /// Converts the binary representation <paramref name="data"/> back to a display value, applying the display scale and offset.
        /// </summary>
        public override BigInteger ConvertFromBigInteger(BigInteger data)
        {
            BigInteger result = BigInteger.Zero;
            // Only non-negative data with the sign bit set is read as negative; everything else is
            // unsigned.
            if (this.RangeDataFormatType == RangeDataFormatType.TwosComplement && data >= BigInteger.Zero && data.IsBitSet(this.MsbIndex))
            {
                // E.g. MsbIndex 7, scale 3, offset 0, data 254: inverted 1, plus 1 is 2, result
                // -6.
                result = (data.InvertBits(this.MsbIndex, 0) + 1)*this.DisplayScale * (-1) + this.DisplayOffset;
            }
            else if (this.RangeDataFormatType == RangeDataFormatType.SignMagnitude && data >= BigInteger.Zero && data.IsBitSet(this.MsbIndex))
            {
                result = (data.InvertBits(this.MsbIndex, this.MsbIndex))*(-1)* this.DisplayScale + this.DisplayOffset; 
            }
            else
                result = data * this.DisplayScale + this.DisplayOffset;
            
            return result;
        }

        public override BigInteger CreateDisplayIncrement(BigInteger data)
        {
            return data * this.DisplayScale;
        }

        public override BigInteger ApplyIncrement(BigInteger toInc)
        {
            try
            {
                // BigInteger % keeps the sign of the dividend, so below IncrementStart offset is
                // negative.
                BigInteger offset = (toInc - this.IncrementStart) % this.Increment;
                if (offset < 0) offset += this.Increment;
                // The offset is kept non-negative, so the step lands on the next boundary, e.g.
                // start 10, increment 4, value 7: offset 1 gives 7-1+4 = 10.
                BigInteger result = toInc - offset + this.Increment;
                return result > this.Max ? this.Max : result;
            }
            catch (OverflowException)
            {
                return this.Max;
            }
        }

        public override BigInteger ApplyDecrement(BigInteger toDec)
        {
            try
            {
                BigInteger offset = (toDec - this.IncrementStart) % this.Increment;
                if (offset < 0) offset += this.Increment;
                // On a boundary it steps a full increment down, otherwise it drops by the
                // remainder, e.g. start 0, increment 4: 9 becomes 8, 8 becomes 4.
                BigInteger result = offset == 0 ? toDec - this.Increment : toDec - offset;
                return result < this.Min ? this.Min : result;
            }
            catch (OverflowException)
            {
                return this.Min;
            }
        }

        protected override bool IsValueIncrementallyValid(BigInteger data)
        {
            // The value is measured from IncrementStart, whatever its sign.
            return (data - this.IncrementStart) % this.Increment == 0;
        }
    }
}
