/*
 * Defines the fixed set of binary arithmetic operators on RationalNumber, each with its symbol,
 * precedence, operand count and calculation. The constructor is private, so only these five
 * instances exist.
 */
using System;

namespace DortaTor.Csa.Numerics.Evaluator
{
    public class Operation
    {
         private Operation(string token, int relativePriority, int numParameters, Func<RationalNumber[], RationalNumber> calculation)
         {
             Token = token;
             RelativePriority = relativePriority;
             NumberOfParameters = numParameters;
             Calculation = calculation;
         }

        public string Token { get; }

        public int RelativePriority { get; }

        public int NumberOfParameters { get; }

        public Func<RationalNumber[], RationalNumber> Calculation { get; }

        /// <summary>
        /// A higher RelativePriority binds tighter. In 2+3*4, Multiply (2) outranks Add (1), and
        /// Power (3) outranks both. numbers[0] is the left operand and numbers[1] the right.
        /// </summary>
        public static readonly Operation Add      = new Operation( "+", 1, 2, numbers => numbers[0].Add(numbers[1]));
        public static readonly Operation Subtract = new Operation("-", 1, 2, numbers => numbers[0].Subtract(numbers[1]));
        public static readonly Operation Multiply = new Operation("*", 2, 2, numbers => numbers[0].MultiplyBy(numbers[1]));
        public static readonly Operation Divide   = new Operation("/", 2, 2, numbers => numbers[0].DivideBy(numbers[1]));
        public static readonly Operation Power    = new Operation("^", 3, 2, numbers => numbers[0].Power(numbers[1]));
    }
}
