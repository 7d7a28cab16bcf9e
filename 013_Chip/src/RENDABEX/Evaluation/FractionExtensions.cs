using System;



namespace RENDABEX.Evaluation
{
    /// <summary>
    /// Collection of extensions that can be used to get <see cref="fraction"/> representations of values.
    /// </summary>
    public static class FractionExtensions
    {
        /// <summary>
        /// Converts the given value into a <see cref="fraction"/>
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <returns>The fractional equivalent.</returns>
        public static fraction ToFraction(this double value)
        {
            // The loop scales by 10 until the value is whole. For example, 0.25 becomes 25/100,
            // which reduces to 1/4. This assumes the decimal form of the double ends after a few
            // digits.
            decimal numerator = (decimal)value;
            decimal denominator = 1;

            // A decimal holds at most 28 to 29 significant digits, so repeated scaling eventually
            // overflows or the loop stops.
            while (numerator != Math.Truncate(numerator))
            {
                denominator = denominator * 10;
                numerator = (decimal)value * denominator;
            }

            return new fraction(numerator, denominator).Reduced;
        }

        /// <summary>
        /// Converts the given value into a <see cref="fraction"/>
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <returns>The fractional equivalent.</returns>
        public static fraction ToFraction(this float value)
        {
            decimal numerator = (decimal)value;
            decimal denominator = 1;

            while (numerator != Math.Truncate(numerator))
            {
                denominator = denominator * 10;
                numerator = (decimal)value * denominator;
            }

            // Unlike the double overload, this result is not reduced. For example, 0.5f gives
            // 5/10.
            return new fraction(numerator, denominator);
        }

        /// <summary>
        /// Converts the given value into a <see cref="fraction"/>
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <returns>The fractional equivalent.</returns>
        public static fraction ToFraction(this decimal value)
        {
            decimal numerator = value;
            decimal denominator = 1;

            while (numerator != Math.Truncate(numerator))
            {
                denominator = denominator * 10;
                numerator = value * denominator;
            }

            // This result is not reduced either.
            return new fraction(numerator, denominator);
        }

        /// <summary>
        /// Converts the given value into a <see cref="fraction"/>
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <returns>The fractional equivalent.</returns>
        public static fraction ToFraction(this long value)
        {
            return new fraction(value, 1);
        }



        /// <summary>
        /// Returns the <see cref="fraction"/> as a string formatted using the given <see cref="fractionStringFormat"/>
        /// </summary>
        /// <param name="value">The fraction to convert</param>
        /// <param name="fmt">The format to use when interpreting <paramref name="value"/></param>
        /// <returns>The string representation of the <paramref name="value"/> using the given format.</returns>
        public static string ToStringFormat(this fraction value, fractionStringFormat fmt)
        {

            string s = "";

            // The decimal format always wins, regardless of whether the value is whole.
            if (fmt == fractionStringFormat.Decimal_Number)
            {
                s = ((double)value).ToString();
            }
            else if (value.Reduced.Denominator == 1)
            {
                // This prints the reduced numerator. For example, 4/2 prints as "2".
                s = value.Reduced.Numerator.ToString();
            }
            else if ((value.Numerator > value.Denominator) && ((fmt == fractionStringFormat.Mixed_Number)))
            {
                //This is a mixed value
                decimal a = Math.Truncate((decimal)value);
                // For example, 7/2 gives 3 and a remainder of 1, which prints as "3 1/2". The
                // denominator is shown unreduced.
                decimal num = value.Numerator % value.Denominator;
                s = a.ToString() + " " + num.ToString() + "/" + value.Denominator.ToString();
            }
            else
            {
                s = (value.ToString());
            }

            return s;
        }

        /// <summary>
        /// Converts the given <see cref="fraction"/> into a decimal.
        /// </summary>
        /// <param name="value">The fractional value to convert.</param>
        /// <returns>The decimal representation of the value.</returns>
        public static decimal ToDecimal(this fraction value)
        {
            // Dividing by a zero denominator throws DivideByZeroException.
            return value.Numerator / value.Denominator;
        }
    }
}
