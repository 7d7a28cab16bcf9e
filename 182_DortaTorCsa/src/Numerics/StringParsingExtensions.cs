using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Parses integral numbers written in decimal, hex ("0x1F") or Verilog form ("8'h1F", "'b1010"),
    /// and comma separated lists of values.
    /// </summary>
    public static class StringParsingExtensions
    {
        private static readonly Dictionary<Type, IntegralTypeHelper> Helpers = new Dictionary<Type, IntegralTypeHelper>
        {
            { typeof(byte), new IntegralTypeHelper((s, b) => b == 10 ? byte.Parse(s, CultureInfo.InvariantCulture) : Convert.ToByte(s, b), (v, i) => checked((byte)((byte)v + i)), (v, i) => checked((byte)((byte)v * i))) },
            { typeof(sbyte), new IntegralTypeHelper((s, b) => b == 10 ? sbyte.Parse(s, CultureInfo.InvariantCulture) : Convert.ToSByte(s, b), (v, i) => checked((sbyte)((sbyte)v + i)), (v, i) => checked((sbyte)((sbyte)v * i))) },
            { typeof(short), new IntegralTypeHelper((s, b) => b == 10 ? short.Parse(s, CultureInfo.InvariantCulture) : Convert.ToInt16(s, b), (v, i) => checked((short)((short)v + i)), (v, i) => checked((short)((short)v * i))) },
            { typeof(ushort), new IntegralTypeHelper((s, b) => b == 10 ? ushort.Parse(s, CultureInfo.InvariantCulture) : Convert.ToUInt16(s, b), (v, i) => checked((ushort)((ushort)v + i)), (v, i) => checked((ushort)((ushort)v * i))) },
            { typeof(int), new IntegralTypeHelper((s, b) => b == 10 ? int.Parse(s, CultureInfo.InvariantCulture) : Convert.ToInt32(s, b), (v, i) => checked((int)v + i), (v, i) => checked((int)v * i)) },
            { typeof(uint), new IntegralTypeHelper((s, b) => b == 10 ? uint.Parse(s, CultureInfo.InvariantCulture) : Convert.ToUInt32(s, b), (v, i) => checked((uint)((uint)v + i)), (v, i) => checked((uint)((uint)v * i))) },
            { typeof(long), new IntegralTypeHelper((s, b) => b == 10 ? long.Parse(s, CultureInfo.InvariantCulture) : Convert.ToInt64(s, b), (v, i) => checked((long)v + i), (v, i) => checked((long)v * i)) },
            { typeof(ulong), new IntegralTypeHelper((s, b) => b == 10 ? ulong.Parse(s, CultureInfo.InvariantCulture) : Convert.ToUInt64(s, b), (v, i) => checked((ulong)v + (ulong)i), (v, i) => checked((ulong)v * (ulong)i)) },
            { typeof(BigInteger), new IntegralTypeHelper(ParseBigInteger, (v, i) => (BigInteger)v + i, (v, i) => (BigInteger)v * i) },
        };

        /// <summary>
        /// Determines whether the type is one of the integral types that <see cref="ParseNumber(string, Type)"/> reads.
        /// </summary>
        public static bool IsIntegralValueType(this Type type)
        {
            return type != null && Helpers.ContainsKey(type);
        }

        public static object ParseNumber(this string value, Type type)
        {
            return value.ParseNumber(true, type);
        }

        /// <summary>
        /// Parses an integral number; with <paramref name="allowVerilog"/> false only decimal and "0x" forms are read.
        /// </summary>
        public static object ParseNumber(this string value, bool allowVerilog, Type type)
        {
            value.AssertNotNull(nameof(value));
            if (!Helpers.TryGetValue(type, out var helper))
            {
                throw new ArgumentException($"{type} is not an integral type", nameof(type));
            }

            var text = value.Trim().Replace("_", string.Empty);
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return helper.Convert(text.Substring(2), 16);
            }

            var specifier = allowVerilog ? VerilogSpecifiers.Specifiers.FirstOrDefault(s => text.IndexOf(s.Prefix, StringComparison.OrdinalIgnoreCase) >= 0) : null;
            if (specifier != null)
            {
                // Any width before the specifier (the 8 of 8'hFF) does not change the value.
                var digits = text.Substring(text.IndexOf(specifier.Prefix, StringComparison.OrdinalIgnoreCase) + specifier.Prefix.Length);
                return helper.Convert(digits, specifier.Base);
            }

            return helper.Convert(text, 10);
        }

        public static T ParseNumber<T>(this string value)
        {
            return (T)value.ParseNumber(typeof(T));
        }

        /// <summary>
        /// Parses an integral number into <paramref name="result"/>, leaving it unchanged if the text is no such number.
        /// </summary>
        public static bool TryParseNumber<T>(this string value, ref T result)
        {
            try
            {
                result = value.ParseNumber<T>();
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Parses a comma separated list, trimmed and without empty values, into an array.
        /// </summary>
        /// <param name="list">The values.</param>
        /// <param name="type">The array type or its element type.</param>
        public static Array ParseCsvArrayV2(this string list, Type type)
        {
            type.AssertNotNull(nameof(type));
            return list.ParseCsvArrayV2(type.IsArray ? type.GetElementType() : type, true, true, null);
        }

        /// <summary>
        /// Parses a comma separated list into an array of <paramref name="elementType"/>.
        /// </summary>
        /// <param name="list">The values, separated by commas; a value in quotes may hold a comma.</param>
        /// <param name="elementType">The type of the array elements.</param>
        /// <param name="trimWhitespace">Whether spaces around each value are dropped.</param>
        /// <param name="skipEmptyEntries">Whether empty values are left out.</param>
        /// <param name="parser">Parses one value; when null, integral values go through ParseNumber, enums
        /// through Enum.Parse and the rest through Convert.ChangeType.</param>
        public static Array ParseCsvArrayV2(this string list, Type elementType, bool trimWhitespace, bool skipEmptyEntries, Func<string, object> parser)
        {
            list.AssertNotNull(nameof(list));
            elementType.AssertNotNull(nameof(elementType));
            parser = parser ?? (s => ParseElement(s, elementType));

            var values = list.GetFlatCsvValues(trimWhitespace, skipEmptyEntries).Select(parser).ToList();
            var array = Array.CreateInstance(elementType, values.Count);
            for (int i = 0; i < values.Count; i++)
            {
                array.SetValue(values[i], i);
            }

            return array;
        }

        private static object ParseElement(string value, Type elementType)
        {
            if (elementType.IsIntegralValueType())
            {
                return value.ParseNumber(elementType);
            }

            return elementType.IsEnum ? Enum.Parse(elementType, value.Trim()) : Convert.ChangeType(value, elementType, CultureInfo.InvariantCulture);
        }

        private static object ParseBigInteger(string digits, int numericBase)
        {
            if (numericBase == 10)
            {
                return BigInteger.Parse(digits, CultureInfo.InvariantCulture);
            }

            var helper = Helpers[typeof(BigInteger)];
            object result = BigInteger.Zero;
            foreach (var digit in digits)
            {
                var digitValue = Convert.ToInt32(digit.ToString(), 16);
                if (digitValue >= numericBase)
                {
                    throw new FormatException($"{digit} is no digit of base {numericBase}");
                }

                result = helper.Add(helper.Multiply(result, numericBase), digitValue);
            }

            return result;
        }
    }
}
