using System;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Validation
{
    /// <summary>
    /// Validates a <see cref="double"/> against a minimum and maximum range.
    /// </summary>
    public class DoubleRangeValidator : VirtualRangeValidator<double>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleRangeValidator"/> class with the prefix
        /// set to <see cref="Prefixes.None"/> and units set to <see cref="Units.None"/>.
        /// </summary>
        /// <param name="min">
        /// The minimum value.
        /// </param>
        /// <param name="max">
        /// The maximum value.
        /// </param>
        /// <param name="increment">
        /// The increment value.
        /// </param>
        public DoubleRangeValidator(double min, double max, double increment, bool ignoreNan = false)
            : this(min, max, increment, Prefixes.None, Units.None, ignoreNan)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleRangeValidator"/> class.
        /// </summary>
        /// <param name="min">
        /// The minimum value.
        /// </param>
        /// <param name="max">
        /// The maximum value.
        /// </param>
        /// <param name="increment">
        /// The increment value.
        /// </param>
        /// <param name="prefix">
        /// The unit prefix.
        /// </param>
        /// <param name="units">
        /// The unit.
        /// </param>
        public DoubleRangeValidator(double min, double max, double increment, Prefixes prefix, Units units, bool ignoreNan = false)
            : base(min, max, increment, prefix, units, ignoreNan)
        {
            // The range check runs after the base constructor, so the base sees the arguments
            // first; equal bounds are allowed, giving a range of a single value such as 5 to 5.
            if (min.CompareTo(max) > 0)
            {
                // Only min greater than max is rejected; increment and the NaN flag are passed to
                // the base without further checks here.
                throw new ArgumentOutOfRangeException("max", max, "Maximum value must be greater than or equal to minimum value.");
            }
        }
    }
}
