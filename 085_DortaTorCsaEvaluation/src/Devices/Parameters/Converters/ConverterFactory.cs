/*
 * Picks a DeviceParameterConverter for a pair of runtime types by comparing them with a fixed set
 * of types. An outer if chain matches the source type, and an inner chain matches the target type.
 * The first exact match returns a newly constructed converter. Ten source types (byte, bool, int,
 * short, long, BigInteger, decimal, double, float and uint) each accept the same ten targets:
 * byte, sbyte, bool, int, decimal, double, float, short, long and string. A string source accepts
 * only string and decimal. Every other pair, including any with uint or BigInteger as the target,
 * reaches the final return of null, so callers must check the result before using it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DortaTor.Csa.Exceptions;
using BigInteger = System.Numerics.BigInteger;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// Holds no state and has no fields. Every successful branch builds a new converter with new,
    /// so two calls with the same pair of types never share a converter object.
    /// </summary>
    public static class ConverterFactory
    {
        /// <summary>
        /// Returns the converter for sourceType to targetType, or null when no branch below matches
        /// the pair. The SuppressMessage attribute only silences a code-analysis warning about the
        /// long if chains; it has no effect on what the method returns.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "This is not very complex")]
        public static DeviceParameterConverter GetConverter(Type sourceType, Type targetType)
        {
            // Both types go through ExceptionHelpers.AssertParameterNotNull, with their parameter
            // names, before any type comparison runs.
            ExceptionHelpers.AssertParameterNotNull(sourceType, "sourceType");
            ExceptionHelpers.AssertParameterNotNull(targetType, "targetType");

            // Matching uses exact Type equality, not assignability or underlying type. So
            // typeof(int?) or an enum whose underlying type is int does not equal typeof(int), and
            // such pairs fall through to null. Example: (typeof(byte), typeof(int)) enters this
            // block, skips the byte, sbyte and bool tests, and returns a ByteToIntConverter.
            if (sourceType == typeof(byte))
            {
                // Each inner block tests its targets in the same order: byte, sbyte, bool, int,
                // decimal, double, float, short, long, string. The targets are all distinct, so
                // the order only changes how many comparisons run, never which converter is
                // chosen. A same-type pair such as byte to byte still gets a converter rather than
                // null.
                if (targetType == typeof(byte))
                {
                    return new ByteToByteConverter();
                }
                if (targetType == typeof(sbyte))
                {
                    return new ByteToSByteConverter();
                }
                if (targetType == typeof(bool))
                {
                    // ByteToBoolConverter turns 0 into false and any other byte into true; in the
                    // reverse direction it writes 1 or 0.
                    return new ByteToBoolConverter();
                }
                if (targetType == typeof(int))
                {
                    // The reverse direction of ByteToIntConverter casts the int to a byte. In an
                    // unchecked context, a target value of 300 therefore comes back as 44.
                    return new ByteToIntConverter();
                }
                if (targetType == typeof(decimal))
                {
                    // A decimal coming back from the target is truncated toward zero by the cast.
                    // It throws OverflowException when the truncated value lies outside 0 to 255.
                    return new ByteToDecimalConverter();
                }
                if (targetType == typeof(double))
                {
                    // Widening a byte to a double is exact. A double coming back is truncated
                    // toward zero, so 12.9 returns as 12.
                    return new ByteToDoubleConverter();
                }
                if (targetType == typeof(float))
                {
                    return new ByteToFloatConverter();
                }
                if (targetType == typeof(short))
                {
                    return new ByteToShortConverter();
                }
                if (targetType == typeof(long))
                {
                    return new ByteToLongConverter();
                }
                if (targetType == typeof(string))
                {
                    // string is the last target tested. A byte source with any target not listed,
                    // such as uint or BigInteger, leaves this block and reaches the null return.
                    return new ByteToStringConverter();
                }
            }
            else if (sourceType == typeof(bool))
            {
                // BoolToByteConverter writes 1 for true and 0 for false, and reads any nonzero
                // byte back as true.
                if (targetType == typeof(byte))
                {
                    return new BoolToByteConverter();
                }
                if (targetType == typeof(sbyte))
                {
                    return new BoolToSByteConverter();
                }
                if (targetType == typeof(bool))
                {
                    // BoolToBoolConverter passes the value through unchanged. The negating
                    // InverseBoolToBoolConverter is not returned by any branch of this method.
                    return new BoolToBoolConverter();
                }
                if (targetType == typeof(int))
                {
                    // Writes 1 or 0 toward the target. Any nonzero int from the target, including
                    // a negative one, comes back as true.
                    return new BoolToIntConverter();
                }
                if (targetType == typeof(decimal))
                {
                    // Writes 1.0M or 0.0M. On the way back, only a zero decimal gives false.
                    return new BoolToDecimalConverter();
                }
                if (targetType == typeof(double))
                {
                    // The reverse direction uses a tolerance. A double whose magnitude is 0.0001
                    // or less, and NaN, come back as false.
                    return new BoolToDoubleConverter();
                }
                if (targetType == typeof(float))
                {
                    return new BoolToFloatConverter();
                }
                if (targetType == typeof(short))
                {
                    return new BoolToShortConverter();
                }
                if (targetType == typeof(long))
                {
                    return new BoolToLongConverter();
                }
                if (targetType == typeof(string))
                {
                    return new BoolToStringConverter();
                }
            }
            else if (sourceType == typeof(int))
            {
                // IntToByteConverter casts the int to a byte, which keeps the low 8 bits in an
                // unchecked context: 256 gives 0 and -1 gives 255. The byte widens back to an int
                // exactly.
                if (targetType == typeof(byte))
                {
                    return new IntToByteConverter();
                }
                if (targetType == typeof(sbyte))
                {
                    return new IntToSByteConverter();
                }
                if (targetType == typeof(bool))
                {
                    // Any nonzero int becomes true, and true comes back as 1, so -5 returns from a
                    // round trip as 1.
                    return new IntToBoolConverter();
                }
                if (targetType == typeof(int))
                {
                    // IntToIntConverter copies the int unchanged both ways.
                    return new IntToIntConverter();
                }
                if (targetType == typeof(decimal))
                {
                    // Widening an int to a decimal is exact. A decimal coming back is truncated,
                    // so 7.9M gives 7, and OverflowException is thrown beyond the int range.
                    return new IntToDecimalConverter();
                }
                if (targetType == typeof(double))
                {
                    // Every int fits exactly in a double. A double coming back is truncated toward
                    // zero, so -2.7 gives -2.
                    return new IntToDoubleConverter();
                }
                if (targetType == typeof(float))
                {
                    return new IntToFloatConverter();
                }
                if (targetType == typeof(short))
                {
                    return new IntToShortConverter();
                }
                if (targetType == typeof(long))
                {
                    return new IntToLongConverter();
                }
                if (targetType == typeof(string))
                {
                    return new IntToStringConverter();
                }
            }
            else if (sourceType == typeof(short))
            {
                // The short, long, BigInteger, float and uint blocks repeat the same ten target
                // tests in the same order; only the converter class chosen differs.
                if (targetType == typeof(byte))
                {
                    return new ShortToByteConverter();
                }
                if (targetType == typeof(sbyte))
                {
                    return new ShortToSByteConverter();
                }
                if (targetType == typeof(bool))
                {
                    return new ShortToBoolConverter();
                }
                if (targetType == typeof(int))
                {
                    return new ShortToIntConverter();
                }
                if (targetType == typeof(decimal))
                {
                    return new ShortToDecimalConverter();
                }
                if (targetType == typeof(double))
                {
                    return new ShortToDoubleConverter();
                }
                if (targetType == typeof(float))
                {
                    return new ShortToFloatConverter();
                }
                if (targetType == typeof(short))
                {
                    return new ShortToShortConverter();
                }
                if (targetType == typeof(long))
                {
                    return new ShortToLongConverter();
                }
                if (targetType == typeof(string))
                {
                    return new ShortToStringConverter();
                }
            }
            else if (sourceType == typeof(long))
            {
                if (targetType == typeof(byte))
                {
                    return new LongToByteConverter();
                }
                if (targetType == typeof(sbyte))
                {
                    return new LongToSByteConverter();
                }
                if (targetType == typeof(bool))
                {
                    return new LongToBoolConverter();
                }
                if (targetType == typeof(int))
                {
                    return new LongToIntConverter();
                }
                if (targetType == typeof(decimal))
                {
                    return new LongToDecimalConverter();
                }
                if (targetType == typeof(double))
                {
                    return new LongToDoubleConverter();
                }
                if (targetType == typeof(float))
                {
                    return new LongToFloatConverter();
                }
                if (targetType == typeof(short))
                {
                    return new LongToShortConverter();
                }
                if (targetType == typeof(long))
                {
                    return new LongToLongConverter();
                }
                if (targetType == typeof(string))
                {
                    return new LongToStringConverter();
                }
            }
            else if (sourceType == typeof(BigInteger))
            {
                // BigInteger here is System.Numerics.BigInteger, through the using alias at the
                // top of the file. It is a source only: no inner block tests for it as a target.
                if (targetType == typeof(byte))
                {
                    return new BigIntToByteConverter();
                }
                if (targetType == typeof(sbyte))
                {
                    return new BigIntToSByteConverter();
                }
                if (targetType == typeof(bool))
                {
                    return new BigIntToBoolConverter();
                }
                if (targetType == typeof(int))
                {
                    return new BigIntToIntConverter();
                }
                if (targetType == typeof(decimal))
                {
                    return new BigIntToDecimalConverter();
                }
                if (targetType == typeof(double))
                {
                    return new BigIntToDoubleConverter();
                }
                if (targetType == typeof(float))
                {
                    return new BigIntToFloatConverter();
                }
                if (targetType == typeof(short))
                {
                    return new BigIntToShortConverter();
                }
                if (targetType == typeof(long))
                {
                    return new BigIntToLongConverter();
                }
                if (targetType == typeof(string))
                {
                    return new BigIntToStringConverter();
                }
            }
            else if (sourceType == typeof(decimal))
            {
                if (targetType == typeof(byte))
                {
                    // DecimalToByteConverter truncates toward zero, so 255.9M gives 255. It throws
                    // OverflowException for 256M or for negatives of -1M and below.
                    return new DecimalToByteConverter();
                }
                if (targetType == typeof(sbyte))
                {
                    return new DecimalToSByteConverter();
                }
                if (targetType == typeof(bool))
                {
                    // Only a zero decimal gives false, whatever its scale, so 0.00M is false. true
                    // comes back as 1.0M.
                    return new DecimalToBoolConverter();
                }
                if (targetType == typeof(int))
                {
                    // Truncates toward zero, so -3.9M gives -3. Values outside the int range throw
                    // OverflowException.
                    return new DecimalToIntConverter();
                }
                if (targetType == typeof(decimal))
                {
                    // DecimalToDecimalConverter copies the decimal unchanged both ways.
                    return new DecimalToDecimalConverter();
                }
                if (targetType == typeof(double))
                {
                    // Precision can drop, since double holds about 15 to 17 significant digits
                    // against decimal's 28 or 29. Casting back throws OverflowException for NaN,
                    // infinities and magnitudes beyond decimal's range.
                    return new DecimalToDoubleConverter();
                }
                if (targetType == typeof(float))
                {
                    return new DecimalToFloatConverter();
                }
                if (targetType == typeof(short))
                {
                    return new DecimalToShortConverter();
                }
                if (targetType == typeof(long))
                {
                    return new DecimalToLongConverter();
                }
                if (targetType == typeof(string))
                {
                    return new DecimalToStringConverter();
                }
            }
            else if (sourceType == typeof(double))
            {
                if (targetType == typeof(byte))
                {
                    // Truncates the double toward zero, so 254.9 gives 254. The cast has no range
                    // check in front of it.
                    return new DoubleToByteConverter();
                }
                if (targetType == typeof(sbyte))
                {
                    return new DoubleToSByteConverter();
                }
                if (targetType == typeof(bool))
                {
                    // Uses the 0.0001 tolerance, so 0.00005 reads as false and 0.5 as true. true
                    // comes back as 1.0.
                    return new DoubleToBoolConverter();
                }
                if (targetType == typeof(int))
                {
                    // Truncates toward zero; an int coming back from the target widens to a double
                    // exactly.
                    return new DoubleToIntConverter();
                }
                if (targetType == typeof(decimal))
                {
                    // Casting a double to a decimal throws OverflowException for NaN, infinities
                    // and magnitudes above decimal's range.
                    return new DoubleToDecimalConverter();
                }
                if (targetType == typeof(double))
                {
                    // DoubleToDoubleConverter copies the double unchanged both ways.
                    return new DoubleToDoubleConverter();
                }
                if (targetType == typeof(float))
                {
                    return new DoubleToFloatConverter();
                }
                if (targetType == typeof(short))
                {
                    return new DoubleToShortConverter();
                }
                if (targetType == typeof(long))
                {
                    return new DoubleToLongConverter();
                }
                if (targetType == typeof(string))
                {
                    return new DoubleToStringConverter();
                }
            }
            else if (sourceType == typeof(float))
            {
                if (targetType == typeof(byte))
                {
                    return new FloatToByteConverter();
                }
                if (targetType == typeof(sbyte))
                {
                    return new FloatToSByteConverter();
                }
                if (targetType == typeof(bool))
                {
                    return new FloatToBoolConverter();
                }
                if (targetType == typeof(int))
                {
                    return new FloatToIntConverter();
                }
                if (targetType == typeof(decimal))
                {
                    return new FloatToDecimalConverter();
                }
                if (targetType == typeof(double))
                {
                    return new FloatToDoubleConverter();
                }
                if (targetType == typeof(float))
                {
                    return new FloatToFloatConverter();
                }
                if (targetType == typeof(short))
                {
                    return new FloatToShortConverter();
                }
                if (targetType == typeof(long))
                {
                    return new FloatToLongConverter();
                }
                if (targetType == typeof(string))
                {
                    return new FloatToStringConverter();
                }
            }
            else if (sourceType == typeof(uint))
            {
                if (targetType == typeof(byte))
                {
                    // A uint source has its own block, but uint is never a target, so a pair such
                    // as (int, uint) returns null.
                    return new UIntToByteConverter();
                }
                if (targetType == typeof(sbyte))
                {
                    return new UIntToSByteConverter();
                }
                if (targetType == typeof(bool))
                {
                    return new UIntToBoolConverter();
                }
                if (targetType == typeof(int))
                {
                    return new UIntToIntConverter();
                }
                if (targetType == typeof(decimal))
                {
                    return new UIntToDecimalConverter();
                }
                if (targetType == typeof(double))
                {
                    return new UIntToDoubleConverter();
                }
                if (targetType == typeof(float))
                {
                    return new UIntToFloatConverter();
                }
                if (targetType == typeof(short))
                {
                    return new UIntToShortConverter();
                }
                if (targetType == typeof(long))
                {
                    return new UIntToLongConverter();
                }
                if (targetType == typeof(string))
                {
                    return new UIntToStringConverter();
                }
            }
            else if (sourceType == typeof(string))
            {
                // A string source supports only two targets. String goes through the generic
                // DirectConverter<string>, and decimal through StringToDecimalConverter. Pairs
                // such as string to int or string to bool return null.
                if (targetType == typeof(string))
                {
                    return new DirectConverter<string>();
                }
                if (targetType == typeof(decimal))
                {
                    return new StringToDecimalConverter();
                }
            }

            // Reached for any pair without a matching branch. This covers unknown source types,
            // nullable or enum types, and unsupported targets.
            return null;
        }
    }
}
