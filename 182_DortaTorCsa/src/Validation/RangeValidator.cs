using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation.ViewModels;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Validation
{
    /// <summary>
    /// A generic validator for comparables.
    /// </summary>
    /// <typeparam name="TData">
    /// The type being validated.
    /// </typeparam>
    public abstract class RangeValidator<TData> : IValidator<TData>, IRangeValidator
        where TData : IComparable<TData>
        {
        /// <summary>
        /// When true, Validate accepts a double NaN without checking it against Min or Max.
        /// </summary>
        private readonly bool ignoreNan;

        /// <summary>
        /// A validator with a range and an increment value.
        /// </summary>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="increment">The control increment.</param>
        /// <param name="prefix">Metric prefix of min, max, and increment type,</param>
        /// <param name="units">Unit of the min, max and increment type.</param>
        protected RangeValidator(TData min, TData max, TData increment, Prefixes prefix, Units units) : this(min, max, increment, prefix, units, false) {}

        /// <summary>
        /// A validator with a range and an increment value.
        /// </summary>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="increment">The control increment.</param>
        /// <param name="prefix">Metric prefix of min, max, and increment type,</param>
        /// <param name="units">Unit of the min, max and increment type.</param>
        /// <param name="ignoreNan">Whether NaN values are accepted.</param>
        protected RangeValidator(
            TData min, 
            TData max, 
            TData increment, 
            Prefixes prefix, 
            Units units, 
            bool ignoreNan)
        {
            Min = min;
            Max = max;
            Increment = increment;
            // Increment steps start from Min unless a subclass sets IncrementStart to another
            // value.
            IncrementStart = min;
            Prefix = prefix;
            Units = units;
            this.ignoreNan = ignoreNan;
        }

        /// <summary>
        /// Type of validator
        /// </summary>
        public ValidatorType Type => ValidatorType.Range;

        /// <summary>
        /// NumericUpDown is always offered. Distinct drops it if the type's own list already has
        /// it, and the result is sorted by enum name.
        /// </summary>
        public IEnumerable<Widgets> CompatibleWidgets =>
            ValidatorWidgets.SupportingWidgets(typeof(TData))
                            .Append(Widgets.NumericUpDown)
                            .Distinct()
                            .OrderBy(w=>Enum.GetName(typeof(Widgets), w));

        /// <summary>
        /// Gets the minimum
        /// </summary>
        public TData Min { get; protected set; }

        /// <summary>
        /// Gets the maximum.
        /// </summary>
        public TData Max { get; protected set; }

        /// <summary>
        /// Gets the number increment value.
        /// </summary>
        public TData Increment { get; protected set; }

        /// <summary>
        /// Gets the initial value for which increment values are applied. 
        /// </summary>
        /// <remarks>
        /// The default is the Min value.
        /// </remarks>
        public TData IncrementStart { get; protected set; }

        /// <summary>
        /// Metric prefix value of the validated object
        /// </summary>
        public Prefixes Prefix { get; private set; }

        /// <summary>
        /// Unit for the validated object.
        /// </summary>
        public Units Units { get; private set; }

        public ValidationViewModel CreateValidationViewModel()
        {
            // The view model is built on this validator instance.
            return new RangeValidationViewModel<TData>(this);
        }

        /// <summary>
        /// Validates the object against the Min, Max.
        /// </summary>
        /// <param name="data">The value to validate.</param>
        /// <returns>
        /// An null if the data is in range.
        /// An object describing the error if the data is out of range.
        /// </returns>
        public virtual ValidationResult Validate(TData data)
        {
            if(ignoreNan) {
                // Boxing data into Equals makes this true only when TData is double and the value
                // is NaN. Any other type falls through to the range check.
                if(double.NaN.Equals(data)) {
                    return ValidationResult.Success;
                }
            }
            // Both bounds are inclusive, so Min and Max themselves pass.
            if (data.CompareTo(Min) >= 0 && data.CompareTo(Max) <= 0)
            {
                return ValidationResult.Success;
            }
            return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueOutOfRange, $"Value must be between {Min} and {Max}");
        }

        /// <summary>
        /// Increments the validator and returns the result.
        /// </summary>
        /// <param name="toInc">The value to increment.</param>
        /// <returns>The incremented value.</returns>
        public virtual TData ApplyIncrement(TData toInc)
        {
            dynamic curVal = toInc;
            try
            {
                checked
                {
                    // Steps snap to the grid that starts at IncrementStart. With start 0,
                    // increment 5 and value 7, the offset is 2 and the result is 10. A value
                    // already on the grid, such as 10, moves on to 15. The checked block makes
                    // integer overflow throw, so the catch below can return Max.
                    dynamic offsetVal = GridOffset(curVal);
                    dynamic nextVal = curVal - offsetVal + Increment;

                    // For double, a zero Increment makes % yield NaN instead of throwing. The NaN
                    // check turns that case into Max, while integer types take the
                    // DivideByZeroException path instead.
                    if (nextVal > Max || double.NaN.Equals(nextVal))
                    {
                        return Max;
                    }

                    // Dynamic byte arithmetic yields int, and a boxed int cannot be cast to TData
                    // when TData is byte. Narrowing back to byte first lets the cast succeed.
                    return (TData)(typeof(TData) == typeof(byte) ? (byte)nextVal : nextVal);
                }
            }
            catch (OverflowException)
            {
                // If we overflow, hit Max
                return Max;
            }
            catch (DivideByZeroException e)
            {
                // Nothing to report but this may help for debugging
                TraceLogger.WriteLine("Cannot increment by 0. Returning original value.\n\t{0}", e);

                // No modification
                return toInc;
            }
        }

        /// <summary>
        /// Decrements the validator and returns the result.
        /// </summary>
        /// <param name="toDec">The value to decrement.</param>
        /// <returns>The decremented value.</returns>
        public virtual TData ApplyDecrement(TData toDec)
        {
           dynamic curVal = toDec;
            try
            {
                checked
                {
                    // An off-grid value first drops to the grid line below it, so 7 becomes 5. An
                    // on-grid value drops a whole increment, so 10 also becomes 5 when the start
                    // is 0 and the increment is 5.
                    dynamic offsetVal = GridOffset(curVal);
                    dynamic nextVal = offsetVal == 0 ? curVal - Increment : curVal - offsetVal;

                    // For double, a zero Increment gives NaN here. This check returns Min in that
                    // case, the same way the increment path returns Max.
                    if (nextVal < Min || double.NaN.Equals(nextVal))
                    {
                        return Min;
                    }

                    // The value is narrowed to byte for the same reason as in ApplyIncrement, so
                    // the boxed result matches TData.
                    return (TData)(typeof(TData) == typeof(byte) ? (byte)nextVal : nextVal);
                }
            }
            catch (OverflowException)
            {
                // If we overflow, hit Min
                return Min;
            }
            catch (DivideByZeroException e)
            {
                // Nothing to report but this may help for debugging
                TraceLogger.WriteLine("Cannot decrement by 0. Returning original value.\n\t{0}", e);

                // No modification
                return toDec;
            }
        }

        /// <summary>
        /// Offset of the value from the increment grid, taken in decimal for integer types.
        /// </summary>
        private dynamic GridOffset(dynamic curVal)
        {
            if (!(curVal is sbyte || curVal is byte || curVal is short || curVal is ushort
                  || curVal is int || curVal is uint || curVal is long || curVal is ulong))
            {
                return checked((curVal - IncrementStart) % Increment);
            }
            decimal offset = ((decimal)curVal - (decimal)(dynamic)IncrementStart) % (decimal)(dynamic)Increment;
            Type target = curVal is int || curVal is uint || curVal is long || curVal is ulong ? (Type)curVal.GetType() : typeof(int);
            return Convert.ChangeType(offset, target);
        }

        public object GetMinValue() => Min;

        public object GetMaxValue() => Max;

        public object GetIncrementValue() => Increment;

        public object GetIncrementStartValue() => IncrementStart;
    }
}
