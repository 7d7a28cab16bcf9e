namespace DortaTor.Csa.Exceptions
{
    using System;

    using DortaTor.Csa.Extensions;

    /// <summary>
    /// The exception helpers class.
    /// </summary>
    public static class ExceptionHelpers
    {
        /// <summary>The assert parameter not null.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="paramName">The parameter name.</param>
        /// <exception cref="ArgumentNullException">Thrown if the parameter value is null.</exception>
        public static void AssertParameterNotNull(this object parameter, string paramName)
        {
            // The parameter is typed as object, so a value-type argument arrives boxed and never
            // fails this check.
            if (parameter == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        /// <summary>The assert parameter not null.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="paramName">The parameter name.</param>
        /// <param name="message">The message.</param>
        /// <exception cref="ArgumentNullException">Thrown if the parameter value is null.</exception>
        public static void AssertParameterNotNull(this object parameter, string paramName, string message)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(paramName, message);
            }
        }

        /// <summary>The assert string not null or empty.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="paramName">The parameter name.</param>
        /// <exception cref="ArgumentNullException">Thrown if the parameter is null.</exception>
        /// <exception cref="ArgumentException">Thrown if the parameter length equals zero.</exception>
        public static void AssertStringNotNullOrEmpty(string parameter, string paramName)
        {
            // Null and empty share one branch. The nested call throws ArgumentNullException for
            // null, so only an empty string reaches the ArgumentException. For example, null gives
            // ArgumentNullException and "" gives ArgumentException("Parameter cannot be empty.").
            if (string.IsNullOrEmpty(parameter))
            {
                AssertParameterNotNull(parameter, paramName);
                throw new ArgumentException("Parameter cannot be empty.", paramName);
            }
        }

        /// <summary>The assert string not null or empty.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="paramName">The parameter name.</param>
        /// <param name="message">The message.</param>
        /// <exception cref="ArgumentNullException">Thrown if the parameter is null.</exception>
        /// <exception cref="ArgumentException">Thrown if the parameter length equals zero.</exception>
        public static void AssertStringNotNullOrEmpty(string parameter, string paramName, string message)
        {
            if (string.IsNullOrEmpty(parameter))
            {
                // Same split as above, but the caller's message is used for both the null case and
                // the empty case.
                AssertParameterNotNull(parameter, paramName, message);
                throw new ArgumentException(message, paramName);
            }
        }

        /// <summary>The assert parameter in range.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="min">The min value.</param>
        /// <param name="max">The max value.</param>
        /// <param name="paramName">The parameter name.</param>
        /// <typeparam name="TParameter">Type of the parameter.</typeparam>
        /// <exception cref="ArgumentNullException">Thrown if the parameter is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if the parameter is below the minimum range or above the maximum range values.</exception>
        public static void AssertParameterInRange<TParameter>(TParameter parameter, TParameter min, TParameter max, string paramName) where TParameter : IComparable<TParameter>
        {
            // Only a null reference type fails here. Without this check, the CompareTo call below
            // would throw NullReferenceException.
            AssertParameterNotNull(parameter, paramName);

            // Both bounds are inclusive. With min 1 and max 10, the values 1 and 10 pass and 0 and
            // 11 throw. min and max are not compared with each other, so min greater than max
            // rejects every value.
            if (parameter.CompareTo(min) < 0 || parameter.CompareTo(max) > 0)
            {
                throw new ArgumentOutOfRangeException(paramName, "Parameter {0} must be in the range of {1} and {2}. Actual value = {3}".FormatCurrent(paramName, min, max, parameter));
            }
        }

        /// <summary>The assert parameter greater than.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="min">The value to compare.</param>
        /// <param name="paramName">The parameter name.</param>
        /// <typeparam name="TParameter">Type of the parameter.</typeparam>
        /// <exception cref="ArgumentNullException">Thrown if the parameter is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if the parameter is below or equal to the value.</exception>
        public static void AssertParameterGreaterThan<TParameter>(this TParameter parameter, TParameter min, string paramName) where TParameter : IComparable<TParameter>
        {
            AssertParameterNotNull(parameter, paramName);

            // Strict comparison: the value must be above min. With min 0, 0 throws and 1 passes.
            if (parameter.CompareTo(min) <= 0)
            {
                throw new ArgumentOutOfRangeException(paramName, "Parameter {0} must be greater than {1}. Actual value = {2}".FormatCurrent(paramName, min, parameter));
            }
        }

        /// <summary>The assert parameter greater than or equal.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="min">The value to compare.</param>
        /// <param name="paramName">The parameter name.</param>
        /// <typeparam name="TParameter">Type of the parameter.</typeparam>
        /// <exception cref="ArgumentNullException">Thrown if the parameter is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if the parameter is below the value.</exception>
        public static void AssertParameterGreaterThanOrEqualTo<TParameter>(TParameter parameter, TParameter min, string paramName) where TParameter : IComparable<TParameter>
        {
            AssertParameterNotNull(parameter, paramName);

            // Inclusive comparison: with min 0, 0 passes and -1 throws.
            if (parameter.CompareTo(min) < 0)
            {
                throw new ArgumentOutOfRangeException(paramName, "Parameter {0} must be greater than or equal to {1}. Actual value = {2}".FormatCurrent(paramName, min, parameter));
            }
        }

        /// <summary>
        /// The assert parameter less than.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="max">
        /// The value to compare.
        /// </param>
        /// <param name="paramName">
        /// The parameter name.
        /// </param>
        /// <typeparam name="TParameter">
        /// Type of the parameter.
        /// </typeparam>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the parameter is null.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown if the parameter is above or equal to the value.
        /// </exception>
        public static void AssertParameterLessThan<TParameter>(TParameter parameter, TParameter max, string paramName) where TParameter : IComparable<TParameter>
        {
            AssertParameterNotNull(parameter, paramName);

            // Strict comparison: with max 10, 10 throws and 9 passes.
            if (parameter.CompareTo(max) >= 0)
            {
                throw new ArgumentOutOfRangeException(paramName, "Parameter {0} must be less than {1}. Actual value = {2}".FormatCurrent(paramName, max, parameter));
            }
        }

        /// <summary>
        /// The assert parameter less than or equal to.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="max">
        /// The value to compare.
        /// </param>
        /// <param name="paramName">
        /// The parameter name.
        /// </param>
        /// <typeparam name="TParameter">
        /// Type of the parameter.
        /// </typeparam>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the parameter is null.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown if the parameter is above the value.
        /// </exception>
        public static void AssertParameterLessThanOrEqualTo<TParameter>(TParameter parameter, TParameter max, string paramName) where TParameter : IComparable<TParameter>
        {
            AssertParameterNotNull(parameter, paramName);

            // Inclusive comparison: with max 10, 10 passes and 11 throws.
            if (parameter.CompareTo(max) > 0)
            {
                throw new ArgumentOutOfRangeException(paramName, "Parameter {0} must be less than or equal to {1}. Actual value = {2}".FormatCurrent(paramName, max, parameter));
            }
        }
    }
}
