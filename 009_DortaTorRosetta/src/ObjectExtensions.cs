using System;

namespace DortaTor.Rosetta
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Returns true iff the object is convertible to a double and equals
        /// zero
        /// </summary>
        public static bool IsZero(this object self)
        {
            // Accepts any IConvertible, so false and the string "0" count as zero; null gives
            // false, and a value that cannot be converted, such as a non-numeric string, gives false.
            if (!(self is IConvertible doubleLike))
                return false;

            try
            {
                return 0.0 == (double)System.Convert.ChangeType(doubleLike, typeof(double));
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                return false;
            }
        }

        public static bool IsDefaultConstructor(this object self, Type type)
        {
            // Value types never match; only classes are compared.
            if (!type.IsClass)
                return false;

            try
            {
                // Any failure to construct, such as no parameterless constructor, counts as not
                // default. Equality uses the type's Equals, which is reference equality unless
                // overridden.
                return Activator.CreateInstance(type).Equals(self);
            }
            catch { }

            return false;
        }
    }
}
