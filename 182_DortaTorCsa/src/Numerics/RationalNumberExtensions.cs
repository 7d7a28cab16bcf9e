using System;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Extension methods for the rational number class
    /// </summary>
    public static class RationalNumberExtensions
    {
        /// <summary>
        /// Invert a rational number
        /// </summary>
        /// <param name="number">The rational number to invert</param>
        /// <returns>The inverted number</returns>
        public static RationalNumber Invert(this RationalNumber number)
        {
            number.AssertNotNull(nameof(number));

            // Inverting a zero numerator throws DivideByZeroException from the constructor.
            return new RationalNumber(number.Denominator, number.Numerator);
        }

        /// <summary>
        /// Multiply one rational number by another
        /// </summary>
        /// <param name="number">The starting number</param>
        /// <param name="by">The number to multiply by</param>
        /// <returns>The product of the two numbers</returns>
        public static RationalNumber MultiplyBy(this RationalNumber number, RationalNumber by)
        {
            number.AssertNotNull(nameof(number));
            by.AssertNotNull(nameof(by));

            checked {
                // The products are formed before reduction, and an overflow of either one throws
                // OverflowException.
                return new RationalNumber(number.Numerator * by.Numerator, number.Denominator * by.Denominator);
            }
        }

        /// <summary>
        /// Divide one rational number by another
        /// </summary>
        /// <param name="number">The dividend as a rational number</param>
        /// <param name="by">The divisor as a rational number</param>
        /// <returns>The product as a rational number</returns>
        public static RationalNumber DivideBy(this RationalNumber number, RationalNumber by)
        {
            number.AssertNotNull(nameof(number));
            by.AssertNotNull(nameof(by));

            // Dividing by zero throws when the divisor is inverted.
            return number.MultiplyBy(by.Invert());
        }

        /// <summary>
        /// Add a rational number to another rational number
        /// </summary>
        /// <param name="number">The first rational number</param>
        /// <param name="delta">The rational number to add</param>
        /// <returns>The sum as a rational number</returns>
        public static RationalNumber Add(this RationalNumber number, RationalNumber delta)
        {
            number.AssertNotNull(nameof(number));
            delta.AssertNotNull(nameof(delta));

            checked {
                // Checked applies only to the arithmetic written in this block, not to the code
                // inside FindLeastCommonMultiple. For 1/4 + 1/6 the common denominator is 12,
                // which gives 3 + 2 = 5 and so 5/12.
                var common = Common.FindLeastCommonMultiple(number.Denominator, delta.Denominator);
                var b = number.Numerator * (common / number.Denominator);
                var a = delta.Numerator * (common / delta.Denominator);

                return new RationalNumber(b + a, common);
            }
        }

        /// <summary>
        /// Substract one rational number by another
        /// </summary>
        /// <param name="number">The starting number</param>
        /// <param name="delta">The number to substract</param>
        /// <returns>The result of substracting one rational number from another as a rational number</returns>
        public static RationalNumber Subtract(this RationalNumber number, RationalNumber delta)
        {

            number.AssertNotNull(nameof(number));
            delta.AssertNotNull(nameof(delta));

            // The subtrahend is negated in its numerator only, and its denominator is kept.
            return number.Add(new RationalNumber(-1 * delta.Numerator, delta.Denominator));
        }

        /// <summary>
        /// Raise a rational number to a power
        /// </summary>
        /// <param name="number">The rational number (base)</param>
        /// <param name="power">The power rational number</param>
        /// <returns></returns>
        public static RationalNumber Power(this RationalNumber number, RationalNumber power)
        {
            number.AssertNotNull(nameof(number));
            power.AssertNotNull(nameof(power));

            checked {
                // Numerator and denominator are both raised to power.Numerator. Math.Pow works in
                // double, so results above 2^53 may lose precision before the checked cast, which
                // throws when the value is outside the long range.
                return new RationalNumber((long)Math.Pow(number.Numerator, power.Numerator),
                    (long)Math.Pow(number.Denominator, power.Numerator));
            }
        }
    }
}
