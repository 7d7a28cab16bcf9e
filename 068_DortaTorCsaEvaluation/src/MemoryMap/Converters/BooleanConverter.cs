using System;
using System.Collections.Generic;
using System.Numerics;

using DortaTor.Csa.Evaluation.MemoryMap.Extensions;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Evaluation.MemoryMap.Converters
{
    /// <summary>
    /// Defines a <see cref="IBitConverter"/> and <see cref="IValidator{T}"/> for a boolean data.
    /// </summary>
    internal sealed class BooleanConverter : EmptyValidator<bool>, IBitConverter<bool>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="BooleanConverter"/>.
        /// </summary>
        /// <param name="isInverted">A value indicating if the boolean value is inverted.</param>
        public BooleanConverter(bool isInverted)
        {
            // When inverted, true maps to a zero bit and false to one.
            this.isInverted = isInverted;
        }

        #endregion
        
        public override IEnumerable<Widgets> CompatibleWidgets
        {
            get { return ValidatorWidgets.SupportingWidgets(typeof(bool)); }
        }

        /// <summary>
        /// Gets a value indicating if the boolean value is inverted.
        /// </summary>
        public bool IsInverted
        {
            get { return this.isInverted; }
        }

        #region IValidator<bool>

        /// <summary>
        /// Validates the given <paramref name="data"/> representing a boolean value. 
        /// </summary>
        /// <param name="data">Data to be validated</param>
        /// <returns>A <see cref="ValidationResult"/> indicating if the given <paramref name="data"/> is compatible with this element.</returns>
        public new ValidationResult Validate(BigInteger data)
        {
            bool boolValue;
            // Data that fails conversion returns that error; only converted values reach the base
            // validation.
            ValidationResult conversionStatus = this.TryConvert(data, out boolValue);

            return conversionStatus.IsError
              ? conversionStatus
              : base.Validate(boolValue);
        }
        #endregion

        #region IBitConverter<bool>

        /// <summary>
        /// Converts the given boolean <paramref name="data"/> to a <see cref="BigInteger"/> representing the given <paramref name="data"/>.
        /// </summary>
        /// <param name="data">The boolean data to be converted</param>
        /// <returns>A <see cref="BigInteger"/> representing the given <paramref name="data"/>.</returns>
        public BigInteger ConvertToBigInteger(bool data)
        {
            BigInteger convertedValue = 0;

            if (!this.isInverted)
            {
                convertedValue = data ? BigInteger.One : BigInteger.Zero;
            }
            else
            {
                convertedValue = data ? BigInteger.Zero : BigInteger.One;
            }

            return convertedValue;
        }

        /// <summary>
        /// Converts a the given <paramref name="data"/> representing a boolean to a boolean.
        /// </summary>
        /// <param name="data">The data representing a boolean</param>
        /// <returns>A boolean representing the given <paramref name="data"/>.</returns>
        public bool ConvertFromBigInteger(BigInteger data)
        {
            bool convertedValue = false;

            if (!this.isInverted)
            {
                // Any non-zero value counts as set, not just 1; e.g. 2 reads as true, or false
                // when inverted.
                convertedValue = !data.IsZero ? true : false;
            }
            else
            {
                convertedValue = data.IsZero ? true : false;
            }

            return convertedValue;
        }

        /// <summary>
        /// Converts the given boolean <paramref name="data"/> to a <see cref="UInt64"/> representing the given <paramref name="data"/>.
        /// </summary>
        /// <param name="data">The boolean data to be converted</param>
        /// <returns>A <see cref="UInt64"/> representing the given <paramref name="data"/>.</returns>
        public ulong ConvertToUInt64(bool data)
        {
            // Always 0 or 1, so the cast cannot overflow.
            return (ulong)this.ConvertToBigInteger(data);
        }

        /// <summary>
        /// Converts the given <see cref="UInt64"/> <paramref name="data"/> to a boolean representing the given <paramref name="data"/>.
        /// </summary>
        /// <param name="data">The <see cref="UInt64"/> data to be converted</param>
        /// <returns>A boolean representing the given <paramref name="data"/>.</returns>
        public bool ConvertFromUInt64(ulong data)
        {
            // The value is implicitly widened to BigInteger, so the same zero/non-zero rule
            // applies.
            return this.ConvertFromBigInteger(data);
        }

        /// <summary>
        /// Converts the given boolean <paramref name="data"/> to a <see cref="uint"/> representing the given <paramref name="data"/>.
        /// </summary>
        /// <param name="data">The boolean data to be converted</param>
        /// <returns>A <see cref="uint"/> representing the given <paramref name="data"/>.</returns>
        public uint ConvertToUInt32(bool data)
        {
            return (uint)this.ConvertToBigInteger(data);
        }

        /// <summary>
        /// Converts the given <see cref="uint"/> <paramref name="data"/> to a boolean representing the given <paramref name="data"/>.
        /// </summary>
        /// <param name="data">The <see cref="uint"/> data to be converted</param>
        /// <returns>A boolean representing the given <paramref name="data"/>.</returns>
        public bool ConvertFromUInt32(uint data)
        {
            return this.ConvertFromBigInteger(data);
        }

        #endregion

        #region Fields

        private bool isInverted;

        #endregion
    }
}
