using System;
using System.Globalization;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Library-wide constants and common methods
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// The decimal character used for this cultures input/output
        /// </summary>
        public static readonly char DecimalChar = Char.Parse(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

        /// <summary>
        /// Calculates the least common multiple between two nubers
        /// </summary>
        /// <param name="num1">The first number</param>
        /// <param name="num2">The second number</param>
        /// <returns>The least common multiple of the two numbers</returns>
        public static long FindLeastCommonMultiple(long num1, long num2)
        {
            var a = Math.Abs(num1);
            var b = Math.Abs(num2);

            // a * b is formed before the division, so it must fit in a long. 4 and 6 give 24 / 2 =
            // 12. A zero input gives 0, and both inputs zero give a zero divisor, which throws
            // DivideByZeroException.
            return a * b / FindGreatestCommonDivisor(a, b);
        }

        /// <summary>
        /// Calculates the greatest common divisor between two nubers
        /// </summary>
        /// <param name="num1">The first number</param>
        /// <param name="num2">The second number</param>
        /// <returns>The greatest common divisor of the two numbers</returns>
        public static long FindGreatestCommonDivisor(long num1, long num2)
        {
            var a = Math.Abs(num1);
            var b = Math.Abs(num2);

            // This is Euclid's algorithm by remainder. 12 and 18 give b = 6 and a = 0, so the
            // result is 6. Math.Abs throws OverflowException for long.MinValue.
            while (a != 0 && b != 0)
            {
                if (a > b)
                    a %= b;
                else
                    b %= a;
            }

            // When one value is zero the result is the other value, so gcd(0, n) = n and gcd(0, 0)
            // = 0.
            return a == 0 ? b : a;
        }

        /// <summary>
        /// Returns true if this number is a power of two
        /// </summary>
        /// <param name="x">the number to test against</param>
        /// <returns>true if a power of two, false if not</returns>
        public static bool IsPowerOfTwo(this int x)
        {
            return IsPowerOfTwo((long)x);
        }


        /// <summary>
        /// Returns true if this number is a power of two
        /// </summary>
        /// <param name="x">the number to test against</param>
        /// <returns>true if a power of two, false if not</returns>
        public static bool IsPowerOfTwo(this long x)
        {
            // x & (x - 1) clears the lowest set bit, so it is zero only when exactly one bit is
            // set. 8 & 7 = 0 but 6 & 5 = 4. Negative ints widen to longs with many bits set and
            // return false.
            return x != 0 && (x & (x - 1)) == 0;
        }
    }
}
