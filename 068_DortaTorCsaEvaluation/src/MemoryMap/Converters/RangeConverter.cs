using System;
using System.Numerics;
using DortaTor.Csa.Evaluation.MemoryMap.Extensions;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.MemoryMap.Converters
{
    /// <summary>
    /// Functions as a validator and converter for a bit stream (register) that is looked at in a ranged view.
    /// </summary>
    /// <typeparam name="TData">Range type, fully specifies the type of value expected by this converter.</typeparam>
    public abstract class RangeConverter<TData> : RangeValidator<TData>, IBitConverter<TData>, INativeBitConverter<TData> where TData : IComparable<TData>
    {
        /// <summary>
        /// The maximum index (inclusive) of the bits that will be looked at in the register.  MSB+1 represents the width of the register.
        /// </summary>
        private readonly int msbIndex;

        /// <summary>
        /// Holds the display offset.  Used in computing the display value of data.
        /// </summary>
        private readonly TData displayOffset;

        /// <summary>
        /// Holds the display scale.  Used in computing the display value of data.
        /// </summary>
        private readonly TData displayScale;

        /// <summary>
        /// Holds the bit increment.  Used in verifying data.
        /// </summary>
        private readonly BigInteger bitIncrement;

        /// <summary>
        /// Holds the bit minimum.  Used in verifying data.
        /// </summary>
        private readonly BigInteger bitMin;

        /// <summary>
        /// Holds the bit maximum.  Used in verifying data.
        /// </summary>
        private readonly BigInteger bitMax;

        /// <summary>
        /// Holds the range data format type.  Used to perform twos complement or sign magnitude conversion and validation.
        /// </summary>
        private readonly RangeDataFormatType rangeDataFormatType;

        /// <summary>
        /// Makes a converter between the raw bits of a bit field and the value shown: shown = raw * displayScale +
        /// displayOffset, the raw value read as <paramref name="rangeDataFormatType"/>. The shown range is the
        /// conversion of bitMin and bitMax, the lower one first.
        /// </summary>
        protected RangeConverter(int bitWidth, BigInteger bitMin, BigInteger bitMax, BigInteger bitIncrement, BigInteger bitIncrementStart,
            TData displayOffset, TData displayScale, Prefixes prefix, Units unit, RangeDataFormatType rangeDataFormatType)
            : base(default(TData), default(TData), default(TData), prefix, unit)
        {
            this.msbIndex = bitWidth - 1;
            this.bitMin = bitMin;
            this.bitMax = bitMax;
            this.bitIncrement = bitIncrement;
            this.displayOffset = displayOffset;
            this.displayScale = displayScale;
            this.rangeDataFormatType = rangeDataFormatType;

            var first = this.ConvertFromBigInteger(bitMin);
            var last = this.ConvertFromBigInteger(bitMax);
            this.Min = first.CompareTo(last) <= 0 ? first : last;
            this.Max = first.CompareTo(last) <= 0 ? last : first;
            this.IncrementStart = this.ConvertFromBigInteger(bitIncrementStart);
        }

        /// <summary>
        /// Gets the display offset.
        /// </summary>
        public TData DisplayOffset
        {
            get { return this.displayOffset; }
        }

        /// <summary>
        /// Gets the display scale.
        /// </summary>
        public TData DisplayScale
        {
            get { return this.displayScale; }
        }

        /// <summary>
        /// Gets the display range.
        /// </summary>
        public Range<TData> DisplayRange
        {
            get { return Range<TData>.Create(Min, Max); }
        }

        /// <summary>
        /// Gets the bit increment.  Used in verifying data.
        /// </summary>
        protected BigInteger BitIncrement { get { return this.bitIncrement; } }

        /// <summary>
        /// Gets the bit min.  Used in verifying data.
        /// </summary>
        protected BigInteger BitMin { get { return this.bitMin; } }

        /// <summary>
        /// Gets the bit max.  Used in verifying data.
        /// </summary>
        protected BigInteger BitMax { get { return this.bitMax; } }

        /// <summary>
        /// Gets the bit range.  Used in verifying data.
        /// </summary>
        protected Range<BigInteger> BitRange { get { return Range<BigInteger>.Create(this.bitMin, this.bitMax); } }

        /// <summary>
        /// Gets the type of the range data format for this register.
        /// </summary>
        protected RangeDataFormatType RangeDataFormatType { get { return this.rangeDataFormatType; } }

        /// <summary>
        /// Gets the msb index indicating the maximum index (inclusive) of the bits that will be display in the register.  MSB+1 represents the width of the register.
        /// </summary>
        protected int MsbIndex { get { return this.msbIndex; } }

        /// <summary>
        /// Validates the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Returns null if valid, otherwise the reason the data is not valid within the range.</returns>
        public ValidationResult Validate(BigInteger data)
        {
            // The value is validated in three stages: conversion, then range, then increment grid.
            // The first failure ends the check.
            TData convertedData;
            // A failed conversion result short-circuits the range and increment checks.
            var result = this.TryConvert(data, out convertedData);
            result = result != ValidationResult.Success ? result : this.Validate(convertedData);
            if (result == ValidationResult.Success)
            {
                // An off-grid value is reported only as a warning, so a caller may still accept
                // it.
                if (!this.IsValueIncrementallyValid(convertedData))
                {
                    return new ValidationResult(ValidationMessageType.Warning, ValidationMessageCode.ValueNotIncrementallyValid,
                        string.Format("Value is not a complete increment of {0} from {1}", this.Increment, this.IncrementStart));
                }
                // The value passed conversion, range and increment checks.
                return ValidationResult.Success;
            }
            // This is the conversion or range error found first.
            return result;
        }

        /// <summary>
        /// Converts the specified value from this display representation to a <see cref="BigInteger" /> representing <see cref="BitElement" /> data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Returns a <see cref="BigInteger" />.</returns>
        public abstract BigInteger ConvertToBigInteger(TData data);

        /// <summary>
        /// Converts the specified value from a <see cref="BigInteger" /> representing <see cref="BitElement" /> data to this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Returns a T.</returns>
        public abstract TData ConvertFromBigInteger(BigInteger data);

        /// <summary>
        /// Converts the specified value from a 64-bit integer representing <see cref="BitElement" /> data to this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        public virtual TData ConvertFromUInt64(ulong data) => ConvertFromBigInteger((BigInteger)data);

        /// <summary>
        /// Converts the specified value from this display representation to a 64-bit integer representing <see cref="BitElement" /> data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        public virtual ulong ConvertToUInt64(TData data) => (ulong)ConvertToBigInteger(data);

        /// <summary>
        /// Converts the specified value from a 32-bit integer representing <see cref="BitElement" /> data to this display representation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        public virtual TData ConvertFromUInt32(uint data) => ConvertFromBigInteger((BigInteger)data);

        /// <summary>
        /// Converts the specified value from this display representation to a 32-bit integer representing <see cref="BitElement" /> data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        public virtual uint ConvertToUInt32(TData data) => (uint)ConvertToBigInteger(data);

        /// <summary>
        /// Creates the display increment.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Value semantically equivalent to "data".</returns>
        public abstract TData CreateDisplayIncrement(BigInteger data);

        /// <summary>
        /// Determines whether the specified value is incrementally valid based on <see cref="RangeConverter{TData}.IncrementStart"/> and
        /// <see cref="RangeConverter{TData}.Increment"/>.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>True if the value is incrementally valid, otherwise false.</returns>
        protected abstract bool IsValueIncrementallyValid(TData value);
    }
}
