using System;
using System.Globalization;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Represents a rational number;  Used for determining lowest common multiple in
    /// sample rates
    /// </summary>
    public class RationalNumber
    {
        private long numerator;
        private long denominator;
        /// <summary>
        /// The value is computed once when the fraction is reduced and is never recalculated.
        /// </summary>
        private decimal value;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="numerator">The numerator</param>
        /// <param name="denominator">The denominator</param>
        public RationalNumber(long numerator, long denominator)
        {
            SetValues(numerator, denominator);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">The value represented as a rational number</param>
        public RationalNumber(decimal value)
        {
            // Formatting and DecimalChar both depend on the current culture. DecimalChar is
            // captured once when Common initializes. 12.50m becomes "12.50", which has 2 places,
            // so it is 1250/100, reduced to 25/2.
            var strValue = $"{value}";
            var decIndex = strValue.IndexOf(Common.DecimalChar);
            var decLength = decIndex < 0 ? 0 : strValue.Length - decIndex - 1;

            if (decLength <= 0)
            {
                SetValues(long.Parse(strValue, NumberStyles.Any, CultureInfo.CurrentCulture), 1);
            }
            else
            {
                strValue = strValue.Remove(decIndex, 1);
                // Math.Pow works in double and the cast is checked, so more than 18 decimal places
                // throws OverflowException. Long.Parse also throws for too many digits.
                SetValues(long.Parse(strValue, NumberStyles.Any, CultureInfo.CurrentCulture), checked((long)Math.Pow(10, decLength)));
            }
        }

        /// <summary>
        /// The numerator
        /// </summary>
        public long Numerator => numerator;

        /// <summary>
        /// The denominator
        /// </summary>
        public long Denominator => denominator;

        /// <summary>
        /// The decimal value represented by numerator/denominator
        /// </summary>
        public decimal Value => value;

        /// <summary>
        /// Attempts to convert a string representing a rational number to a RationalNumber instance
        /// </summary>
        /// <param name="numberString">The number represented as a string</param>
        /// <returns>The rational representation of the string</returns>
        public static RationalNumber Parse(string numberString)
        {
            return new RationalNumber(decimal.Parse(numberString, NumberStyles.Any, CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Converts a string representing a rational number to a RationalNumber instance
        /// </summary>
        /// <param name="numberString">The number represented as a string</param>
        /// <param name="number">The rational representation of the string</param>
        ///<returns>True if the conversion is successful, otherwise false</returns>
        public static bool TryParse(string numberString, out RationalNumber number)
        {
            // Only the listed exception types give false. Any other exception propagates.
            try
            {
                number = Parse(numberString);
                return true;
            }
            catch (ArgumentNullException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            catch (DivideByZeroException)
            {
            }

            number = null;
            return false;
        }

        /// <summary>
        /// Convert the number info a string value
        /// </summary>
        /// <returns>Returns the string value of the number</returns>
        public override string ToString()
        {
            return $"{Numerator} / {Denominator}";
        }

        /// <summary>
        /// Sets the members of the rational by finding the greatest common divisor between
        /// the initial values and reducing each value by that divisor
        /// </summary>
        /// <param name="initialNumerator">The initial numerator</param>
        /// <param name="initialDenominator">The initial denominator</param>
        private void SetValues(long initialNumerator, long initialDenominator)
        {
            // A zero denominator is rejected here, so every constructor path throws
            // DivideByZeroException for it.
            if (initialDenominator == 0)
            {
                throw new DivideByZeroException();
            }

            // The GCD is never negative, so signs are kept as given and a negative denominator
            // stays negative. 3/-6 becomes 1/-2, and 0/5 becomes 0/1.
            var gcd = Common.FindGreatestCommonDivisor(initialNumerator, initialDenominator);
            numerator = initialNumerator / gcd;
            denominator = initialDenominator / gcd;
            value = (decimal)Numerator / Denominator;
        }
    }
}
