using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.MemoryMap.Extensions;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.MemoryMap.Converters
{
    /// <summary>
    /// Converter for range registers that are read as double.
    /// </summary>
    internal class DoubleRangeConverter : RangeConverter<double>, IMultiBitConverter<double>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleRangeConverter"/> class.
        /// </summary>
        /// <param name="bitWidth">The bit width.</param>
        /// <param name="bitMin">The bit minimum.</param>
        /// <param name="bitMax">The bit maximum.</param>
        /// <param name="bitIncrement">The bit increment.</param>
        /// <param name="bitIncrementStart">The bit increment start.</param>
        /// <param name="displayOffset">The display offset.</param>
        /// <param name="displayScale">The display scale.</param>
        /// <param name="prefix">The prefix.</param>
        /// <param name="unit">The unit.</param>
        /// <param name="rangeDataFormatType">Type of the range data format.</param>
        public DoubleRangeConverter(int bitWidth, BigInteger bitMin, BigInteger bitMax, BigInteger bitIncrement, BigInteger bitIncrementStart, double displayOffset, double displayScale, Prefixes prefix, Units unit, RangeDataFormatType rangeDataFormatType)
            : base(bitWidth, bitMin, bitMax, bitIncrement, bitIncrementStart, displayOffset, displayScale, prefix, unit, rangeDataFormatType)
        {
            // Re-set the increment as a display increment so no external classes can make bad assumptions.
            Increment = ConvertFromBigInteger(bitIncrement) - DisplayOffset;
        }

        /// <summary>
        /// Converts the specified value from this display representation to a <see cref="BigInteger"/> representing <see cref="IBitElement"/> data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Returns a <see cref="BigInteger"/>.</returns>
        public override BigInteger ConvertToBigInteger(double data)
        {
            // The result starts at zero and each branch below overwrites it, so every path returns
            // a value set in exactly one branch.
            var convertedData = BigInteger.Zero;

            // The offset and scale are removed before encoding. For example, with offset 1.0 and
            // scale 0.5, a display value of 2.0 becomes a raw value of 2.
            data = (data - DisplayOffset) / DisplayScale;

            // Twos complement requires special handling of negative numbers.
            if (RangeDataFormatType == RangeDataFormatType.TwosComplement && data < 0)
            {
                // The casts to BigInteger drop the fraction, so the magnitude is encoded as a
                // whole number of steps.
                convertedData = (BigInteger)data * (-1);
                // The magnitude is negated in two's complement over bits MsbIndex..0. For example,
                // in 8 bits a magnitude of 3 inverts to 252 and adding 1 gives 253 (0xFD).
                convertedData = convertedData.InvertBits(MsbIndex, 0) + 1;
            }

            // Sign magnitude requires a different action on negative numbers.
            else if (RangeDataFormatType == RangeDataFormatType.SignMagnitude && data < 0)
            {
                // Sign-magnitude keeps the magnitude bits as they are and only sets the sign bit.
                // This assumes the magnitude fits below MsbIndex.
                convertedData = (BigInteger)data * (-1);
                // Inverting the single bit at MsbIndex sets the sign. For example, in 8 bits a
                // magnitude of 3 becomes 0x83.
                convertedData = convertedData.InvertBits(MsbIndex, MsbIndex);
            }

            // Straight Binary is the same regardless.
            else
            {
                // A negative value reaches this branch only in straight binary, and then it
                // produces a negative BigInteger.
                convertedData = new BigInteger(data);
            }
            
            return convertedData;
        }

        /// <summary>
        /// Converts the specified value from a <see cref="BigInteger"/> representing <see cref="IBitElement"/> data to this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Returns a double.</returns>
        public override double ConvertFromBigInteger(BigInteger data)
        {
            // Each branch overwrites this initial value.
            var convertedData = (double)0;

            // Determine if our number is negative, and needs to be adjusted.
            if (RangeDataFormatType == RangeDataFormatType.TwosComplement && data >= 0 && data.IsBitSet(MsbIndex))
            {
                // A set sign bit means the stored value is negative. Its magnitude is recovered by
                // inverting bits MsbIndex..0 and adding 1. For example, 8-bit 0xFD gives magnitude
                // 3, which displays as -3 × scale + offset.
                convertedData = (double)(data.InvertBits(MsbIndex, 0) + 1) * -1 * DisplayScale + DisplayOffset;
            }
            else if (RangeDataFormatType == RangeDataFormatType.SignMagnitude && data >= 0 && data.IsBitSet(MsbIndex))
            {
                // Clearing the sign bit leaves the magnitude. For example, 8-bit 0x83 displays as
                // -3 × scale + offset.
                convertedData = ((double)data.InvertBits(MsbIndex, MsbIndex)) * -1 * DisplayScale + DisplayOffset;
            }
            else
            {
                // Values with the sign bit clear, and all straight-binary values, are scaled
                // directly.
                convertedData = ((double)data) * DisplayScale + DisplayOffset;
            }
            return convertedData;
        }

        /// <summary>
        /// Converts the specified value from an unsigned 64-bit integer representing <see cref="IBitElement" /> data to a type of <see cref="double" />.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        public override double ConvertFromUInt64(ulong data)
        {
            // This ulong path mirrors ConvertFromBigInteger without allocating a BigInteger. Bits
            // above MsbIndex are expected to be clear already.
            if (RangeDataFormatType == RangeDataFormatType.TwosComplement && data.IsBitSet(MsbIndex))
            {
                return ((data.InvertBits(MsbIndex, 0) + 1) * -1d * DisplayScale) + DisplayOffset;
            }

            if (RangeDataFormatType == RangeDataFormatType.SignMagnitude && data.IsBitSet(MsbIndex))
            {
                return (data.InvertBits(MsbIndex, MsbIndex) * -1d * DisplayScale) + DisplayOffset;
            }

            // The ulong is promoted to double because DisplayScale is a double.
            return (data * DisplayScale) + DisplayOffset;
        }

        /// <summary>
        /// Converts the specified value from an unsigned 32-bit integer representing <see cref="IBitElement" /> data to a type of <see cref="double" />.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        public override double ConvertFromUInt32(uint data)
        {
            // This uint path mirrors ConvertFromUInt64 and expects the same sign-bit rules.
            if (RangeDataFormatType == RangeDataFormatType.TwosComplement && data.IsBitSet(MsbIndex))
            {
                return ((data.InvertBits(MsbIndex, 0) + 1) * -1d * DisplayScale) + DisplayOffset;
            }

            if (RangeDataFormatType == RangeDataFormatType.SignMagnitude && data.IsBitSet(MsbIndex))
            {
                return (data.InvertBits(MsbIndex, MsbIndex) * -1d * DisplayScale) + DisplayOffset;
            }

            return (data * DisplayScale) + DisplayOffset;
        }

        /// <summary>
        /// Creates the display increment.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>System.Double.</returns>
        public override double CreateDisplayIncrement(BigInteger data)
        {
            // Only the scale is applied. An increment is a step size, so the offset would shift it
            // wrongly.
            var convertedData = (double)data;

            // Don't need to determine if the number is negative here, as it's a positive, defined increment.
            return convertedData * DisplayScale;
        }

        /// <summary>
        /// Applies an increment to the given value, giving a resulting incremented value.
        /// </summary>
        /// <param name="toInc">The value to increment.</param>
        /// <returns>
        /// Incremented value.
        /// </returns>
        public override double ApplyIncrement(double toInc)
        {
            // Overflow is caught and the value saturates at Max.
            try
            {
                // Round up to the next multiple.
                var multiple = Math.Floor((toInc - IncrementStart) / Increment) + 1;
                // The value snaps to the next grid point strictly above the input. For example,
                // with start 0 and increment 0.5, an input of 1.2 gives 1.5 and an input of 1.5
                // gives 2.0.
                var value  = IncrementStart + (multiple * Increment);

                // Clamp the value to the max range if necessary.
                return value > Max ? Max : value;
            }
            catch (OverflowException)
            {
                return Max;
            }
        }

        /// <summary>
        /// Applies a decrement to the given value, giving a resulting decremented value.
        /// </summary>
        /// <param name="toDec">The value to decrement.</param>
        /// <returns>Decremented value.</returns>
        public override double ApplyDecrement(double toDec)
        {
            // Overflow is caught and the value saturates at Min.
            try
            {
                // Round down to the next multiple.
                var multiple = Math.Ceiling((toDec - IncrementStart) / Increment) - 1;
                // The value snaps to the next grid point strictly below the input. For example,
                // with start 0 and increment 0.5, an input of 1.2 gives 1.0 and an input of 1.0
                // gives 0.5.
                var value = IncrementStart + (multiple * Increment);

                // Clamp the value to the min range if necessary.
                return value < Min ? Min : value;
            }
            catch (OverflowException)
            {
                return Min;
            }
        }

        /// <summary>
        /// Converts the specified sequence of values from this display representation to a sequence of <see cref="BigInteger"/>s representing <see cref="BitElement"/> data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The converted sequence of <see cref="BigInteger"/>s.</returns>
        IEnumerable<BigInteger> IMultiBitConverter<double>.ConvertToBigInteger(IEnumerable<double> data)
        {
            // The sequence is converted lazily, so each value is converted when it is enumerated
            // and not when this method is called.
            return data.Select(ConvertToBigInteger);
        }

        /// <summary>
        /// Converts the specified sequence of values from this display representation to a sequence of 64-bit integers representing <see cref="BitElement"/> data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The converted sequence of <see cref="ulong"/>s.</returns>
        IEnumerable<ulong> IMultiBitConverter<double>.ConvertToUInt64(IEnumerable<double> data)
        {
            return data.Select(ConvertToUInt64);
        }

        /// <summary>
        /// Converts the specified sequence of values from this display representation to a sequence of 32-bit integers representing <see cref="BitElement"/> data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The converted sequence of <see cref="uint"/>s.</returns>
        IEnumerable<uint> IMultiBitConverter<double>.ConvertToUInt32(IEnumerable<double> data)
        {
            return data.Select(ConvertToUInt32);
        }

        /// <summary>
        /// Converts the specified sequence of <see cref="BigInteger"/>s representing <see cref="BitElement"/> data to a collection of values in this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="offset">The number of bits to right-shift the converted data.</param>
        /// <returns>The converted collection of T.</returns>
        IEnumerable<double> IMultiBitConverter<double>.ConvertFromBigInteger(IEnumerable<BigInteger> data, int offset)
        {
            // Don't want to replicate MSB as this will be handled by the twos complement correction.
            var dataMask = ((BigInteger.One << (MsbIndex + 1)) - BigInteger.One);
            // The shift must come before the mask. Masking first would cut off the field's own
            // bits at a nonzero offset.
            return offset != 0 ? data.Select(v => ConvertFromBigInteger((v >> offset) & dataMask)) : data.Select(v => ConvertFromBigInteger(v & dataMask));
        }

        /// <summary>
        /// Converts the specified sequence of 64-bit integers representing <see cref="BitElement"/> data to a collection of values in this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="offset">The number of bits to right-shift the converted data.</param>
        /// <returns>The converted collection of T.</returns>
        IEnumerable<double> IMultiBitConverter<double>.ConvertFromUInt64(IEnumerable<ulong> data, int offset)
        {
            // Don't want to replicate MSB as this will be handled by the twos complement correction.
            var dataMask = (ulong)((MsbIndex + 1) < 64 ? ((1L << (MsbIndex + 1)) - 1L) : -1L);
            // The width 64 is treated as a special case because a 64-bit shift of a long wraps to
            // a shift of 0. All ones is used as the mask instead.
            return offset != 0 ? data.Select(v => ConvertFromUInt64((v >> offset) & dataMask)) : data.Select(v => ConvertFromUInt64(v & dataMask));
        }

        /// <summary>
        /// Converts the specified sequence of 32-bit integers representing <see cref="BitElement"/> data to a collection of values in this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="offset">The number of bits to right-shift the converted data.</param>
        /// <returns>The converted collection of T.</returns>
        IEnumerable<double> IMultiBitConverter<double>.ConvertFromUInt32(IEnumerable<uint> data, int offset)
        {
            // Don't want to replicate MSB as this will be handled by the twos complement correction.
            var dataMask = (uint)((1L << (MsbIndex + 1)) - 1L);

            // The format is checked once, outside the per-element lambdas, so the enumeration does
            // not branch per element.
            if (RangeDataFormatType == RangeDataFormatType.TwosComplement)
            {
                var msb = (uint)(1 << MsbIndex);
                return data.Select(v =>
                {
                    // The field is aligned to bit 0 and its width is isolated before the sign bit
                    // is tested.
                    v = (v >> offset) & dataMask;
                    // XOR with the mask followed by +1 is the two's-complement magnitude within
                    // the field width. For example, in 8 bits 0xFD gives 3.
                    return (v & msb) != 0
                        ? (((v ^ dataMask) + 1) * -1 * DisplayScale) + DisplayOffset
                        : (v * DisplayScale) + DisplayOffset;
                });
            }

            if (RangeDataFormatType == RangeDataFormatType.SignMagnitude)
            {
                var msb = (uint)(1 << MsbIndex);
                // dataMask shifted right by one keeps every bit below the sign bit, so this mask
                // clears only the sign.
                var signMask = dataMask >> 1;
                return data.Select(v =>
                {
                    v = (v >> offset) & dataMask;
                    return (v & msb) != 0
                        ? ((v & signMask) * -1 * DisplayScale) + DisplayOffset
                        : (v * DisplayScale) + DisplayOffset;
                });
            }

            // In straight binary every value is non-negative and is only aligned, masked and
            // scaled.
            return data.Select(v => (((v >> offset) & dataMask) * DisplayScale) + DisplayOffset);
        }

        /// <summary>
        /// Determines whether the specified value is incrementally valid based on <see cref="RangeConverter{TData}.IncrementStart"/> and
        /// <see cref="RangeConverter{TData}.Increment"/>.
        /// </summary>
        /// <param name="data">The value to check.</param>
        /// <returns>True if the value is incrementally valid, otherwise false.</returns>
        protected override bool IsValueIncrementallyValid(double data)
        {
            // Find the absolute value of the IncrementStart and data values to handle negative displayed values that
            // don't use TwosComplement representation.
            var incrementStart = Math.Abs(IncrementStart);
            // Taking absolute values lets negative sign-magnitude values pass the same grid test
            // as positive ones. For example, with start 0 and increment 0.5, both -1.5 and 1.5
            // pass.
            data = Math.Abs(data);

            // Determine if the value is a whole number of displayed increments, allowing for floating-point rounding.
            var steps = (data - incrementStart) / Increment;
            return Math.Abs(steps - Math.Round(steps)) < 1e-9;
        }
    }
}
