using System;
using System.Numerics;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap.Converters
{
    /// <summary>
    /// A <see cref="IBitConverter"/> and <see cref="IRangeValidator{T}"/> implementation for range values that are represented as a <see cref="decimal"/>.
    /// </summary>
    internal class DecimalRangeConverter : RangeConverter<decimal>
    {
        public DecimalRangeConverter(int bitWidth, BigInteger bitMin, BigInteger bitMax, BigInteger bitIncrement, BigInteger bitIncrementStart, decimal displayOffset, decimal displayScale, Prefixes prefix, Units unit, RangeDataFormatType rangeDataFormatType)
            : base(bitWidth, bitMin, bitMax, bitIncrement, bitIncrementStart, displayOffset, displayScale, prefix, unit, rangeDataFormatType)
        {
            // The increment in display units without the offset, e.g. scale 0.5, offset 1, bit
            // increment 2 gives 2*0.5+1-1 = 1.0.
            this.Increment = this.ConvertFromBigInteger(bitIncrement) - this.DisplayOffset;
        }

        /// <summary>
        /// Converts a non negative <paramref name="data"/> to its unsigned binary representation, interpreted properly as twos complement.
        /// </summary>
        public override BigInteger ConvertToBigInteger(decimal data)
        {
            BigInteger twoscomplement = BigInteger.Zero;
            // Offset and scale are removed first, so the sign checks below are made on the raw
            // value; e.g. offset 1, scale 0.5, display -2 gives -6.
            data = (data - this.DisplayOffset) / this.DisplayScale;

            if (this.RangeDataFormatType == RangeDataFormatType.TwosComplement && data < 0)
            {
                // The cast truncates any fractional remainder toward zero.
                twoscomplement = (BigInteger)data * (BigInteger)(-1);             //Convert to Positive
                // Two's complement within the field width, e.g. MsbIndex 7 and -6: 6 inverted over
                // bits 7..0 is 249, plus 1 gives 250.
                twoscomplement = twoscomplement.InvertBits(this.MsbIndex, 0) + 1;   //Invert bits then add one 
            }
            else if (this.RangeDataFormatType == RangeDataFormatType.SignMagnitude && data < 0)
            {
                twoscomplement = (BigInteger)data * (BigInteger)(-1);                                   //Convert to Positive
                // Sign-magnitude keeps the magnitude and sets only the top bit, e.g. MsbIndex 7
                // and -6 gives 134.
                twoscomplement = twoscomplement.InvertBits(this.MsbIndex, this.MsbIndex);   //Invert MSB
            }
            else
            {
                twoscomplement = new BigInteger(data);
            }

            return twoscomplement;
        }

        /// <summary>
        /// Converts back to number from two's complement data.
        /// </summary>
        public override decimal ConvertFromBigInteger(BigInteger data)
        {
            decimal result = new decimal();

            // Only non-negative data with the sign bit set is read as negative; other data is
            // treated as plain unsigned.
            if (this.RangeDataFormatType == RangeDataFormatType.TwosComplement && data >= 0 &&
                data.IsBitSet(this.MsbIndex))
            {
                // E.g. MsbIndex 7 and 250: inverted gives 5, plus 1 is 6, so the result is -6
                // times scale plus offset.
                result = (decimal)(data.InvertBits(this.MsbIndex, 0) + 1) * this.DisplayScale * -1.0m +
                       this.DisplayOffset;
            }
            else if (this.RangeDataFormatType == RangeDataFormatType.SignMagnitude && data >= 0 && data.IsBitSet(this.MsbIndex))
            {
                result = ((decimal)data.InvertBits(this.MsbIndex, this.MsbIndex) * -1.0m) * this.DisplayScale + this.DisplayOffset;
            }
            else
                result = (decimal)data * this.DisplayScale + this.DisplayOffset;

            return result;
        }

        public override decimal CreateDisplayIncrement(BigInteger data)
        {
            return (decimal)data * this.DisplayScale;
        }

        public override decimal ApplyIncrement(decimal toInc)
        {
            try
            {
                // Goes to the next step boundary strictly above toInc, e.g. start 0, increment
                // 0.5, value 1.2: floor(2.4)+1 = 3, result 1.5.
                decimal count = Math.Floor((toInc - this.IncrementStart) / this.Increment) + decimal.One;
                decimal result = this.IncrementStart + count * this.Increment;
                return result > this.Max ? this.Max : result;
            }
            catch (OverflowException)
            {
                return this.Max;
            }
        }

        public override decimal ApplyDecrement(decimal toDec)
        {
            try
            {
                // Goes to the previous step boundary strictly below, e.g. 1.2 gives ceil(2.4)-1 =
                // 2, result 1.0; 1.0 gives 0.5.
                decimal count = Math.Ceiling((toDec - this.IncrementStart) / this.Increment) - decimal.One;
                decimal result = this.IncrementStart + count * this.Increment;
                return result < this.Min ? this.Min : result;
            }
            catch (OverflowException)
            {
                return this.Min;
            }
        }

        protected override bool IsValueIncrementallyValid(decimal data)
        {
            // The signed distance from IncrementStart is compared, so a negative value is checked
            // on the same step grid as a positive one.
            return (data - this.IncrementStart) % this.Increment == 0;
        }
    }
}
