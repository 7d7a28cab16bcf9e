/*
 * Works on a value of some integral type through three delegates given to the constructor: one
 * converts a string in a given base, one adds an int and one multiplies by an int. Add and
 * Multiply pass the value in as object and unbox the result back to T.
 */
namespace DortaTor.Csa.Numerics
{
    using System;

    public class IntegralTypeHelper
    {
        #region Fields

        private readonly Func<string, int, object> convert;
        private readonly Func<object, int, object> add;
        private readonly Func<object, int, object> multiply;

        #endregion

        #region Constructors and Destructor

        public IntegralTypeHelper(Func<string, int, object> converter, Func<object, int, object> adder, Func<object, int, object> multiplier)
        {
            this.convert = converter;
            this.add = adder;
            this.multiply = multiplier;
        }

        #endregion

        #region Public Methods and Operators

        public T Add<T>(T value, int i)
        {
            // The unboxing cast throws InvalidCastException unless the adder returns a boxed value
            // of exactly type T.
            return (T)this.add(value, i);
        }

        public T Multiply<T>(T value, int i)
        {
            return (T)this.multiply(value, i);
        }

        public object Convert(string value, int numericBase)
        {
            // The result comes back as object and is not cast, so the caller picks the target
            // type.
            return this.convert(value, numericBase);
        }

        #endregion
    }
}
