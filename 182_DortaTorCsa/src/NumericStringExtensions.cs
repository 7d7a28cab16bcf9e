using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Numerics;
using System.Reflection;
using System.Text.RegularExpressions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa
{
    /// <summary>
    /// Collection of helpful string related extensions
    /// </summary>
    public static class NumericStringExtensions
    {
        /// <summary>
        /// Used for parsing optional decimal places to not assume US decimal "."
        /// </summary>
        public static readonly char DecimalSymbol = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
        /// <summary>
        /// Cache of static TryParse(string, out T) methods per type; a type with no such method is
        /// cached as null, so that lookup is never retried.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, MethodInfo> TryParsers = new ConcurrentDictionary<Type, MethodInfo>();
        /// <summary>
        /// Accepts only ASCII digits with at most one "." between them, so the empty string and "."
        /// alone also match; the culture decimal symbol is not used here.
        /// </summary>
        private static readonly Regex NumberRegex = new Regex(@"^(\d*)\.?(\d*)$");


        /// <summary>
        /// Checks in a engineering notation is valid. Valid example: 120pF
        /// </summary>
        /// <typeparam name="T">Target value type</typeparam>
        /// <param name="value">Value with engineering notation</param>
        /// <param name="units">Units typecast to string (Hz, Farad, F, etc.)</param>
        /// <param name="result">Parsed value (numbers multiplied with prefix)</param>
        /// <returns></returns>
        public static bool TryParseEngineeringNotation<T>(this string value, string units, out T result)
        {
            return TryParseEngineeringNotation<T>(value, units, Prefixes.None, out result);
        }

        /// <summary>
        /// Checks in a engineering notation is valid. Valid example: 120pF
        /// </summary>
        /// <typeparam name="T">Target value type</typeparam>
        /// <param name="value">Value with engineering notation</param>
        /// <param name="units">Units typecast to string (Hz, Farad, F, etc.)</param>
        /// <param name="targetPrefix">Prefix of the result type (i.e. to return Gigahertz set targetPrefix=Prefixes.Giga or "G")</param>
        /// <param name="result">Parsed value (numbers multiplied with prefix)</param>
        /// <returns></returns>
        public static bool TryParseEngineeringNotation<T>(this string value, string units, string targetPrefix, out T result)
        {
            if (string.IsNullOrEmpty(targetPrefix))
            {
                return TryParseEngineeringNotation(value, units, Prefixes.None, out result);
            }
            PrefixesInformation prefix;
            if (PrefixesInformation.TryFindMatchingEngineeringPrefix(targetPrefix, out prefix))
            {
                return TryParseEngineeringNotation(value, units, prefix.Prefix, out result);
            }
            result = default(T);
            return false;
        }

        /// <summary>
        /// Checks in a engineering notation is valid. Valid example: 120pF
        /// </summary>
        /// <typeparam name="T">Target value type</typeparam>
        /// <param name="value">Value with engineering notation</param>
        /// <param name="units">Units typecast to string (Hz, Farad, F, etc.)</param>
        /// <param name="targetPrefix">Prefix of the result type (i.e. to return Gigahertz set targetPrefix=Prefixes.Giga)</param>
        /// <param name="result">Parsed value (numbers multiplied with prefix)</param>
        /// <returns></returns>
        public static bool TryParseEngineeringNotation<T>(this string value, string units, Prefixes targetPrefix, out T result)
        {
            // Null or empty input parses as "0", and every space is removed, so "20 MHz" and
            // "20MHz" read the same.
            var str = string.IsNullOrEmpty(value) ? "0" : (value.Replace(" ", string.Empty).Trim());
            // The unit is matched at the end with ordinal, case-sensitive comparison; a unit that
            // is missing or differs only in case is left in and read as part of the prefix text.
            if (!string.IsNullOrEmpty(units) && str.EndsWithOrdinal(units))
            {
                str = str.Remove(str.Length - units.Length);
            }

            // Takes every trailing non-digit character as the prefix text, e.g. "120p" gives "p"
            // and "1.5k" gives "k".
            var prefixTxt = new string(str.Reverse().TakeWhile(c => !char.IsNumber(c)).Reverse().ToArray());
            PrefixesInformation prefix = null;
            // Trailing text that is not a known engineering prefix fails the whole parse instead
            // of being ignored.
            if (!string.IsNullOrEmpty(prefixTxt) && !PrefixesInformation.TryFindMatchingEngineeringPrefix(prefixTxt, out prefix))
            {
                result = default(T);
                return false;
            }

            // The mantissa is what remains before the prefix, and it is parsed by T's own TryParse
            // with the current culture.
            string resultValue = new string(str.Take(str.Length - prefixTxt.Length).ToArray()).Trim();
            if (!TryParse(resultValue, out result))
            {
                result = default(T);
                return false;
            }

            // With no source prefix and a target of None or Auto no scaling is needed, which keeps
            // the value free of floating-point error.
            if (prefix == null && (targetPrefix == Prefixes.None || (targetPrefix == Prefixes.Auto)))
            {
                return true;
            }

            try
            {
                var targetPrefixInfo = PrefixesInformation.GetInfo(targetPrefix);
                var sourceExponent = prefix == null ? 0 : prefix.Exponent;
                // Scales by 10^(source - target); e.g. "120p" read with target Nano gives 120 *
                // 10^(-12 - -9) = 0.12. The factor passes through double before the cast to T; a
                // negative power is applied as a division, so an integer T keeps its whole part,
                // and a failed cast or multiply lands in the catch.
                var scale = sourceExponent - targetPrefixInfo.Exponent;
                result = scale >= 0
                    ? (dynamic)result * (T)(dynamic)Math.Pow(10, scale)
                    : (dynamic)result / (T)(dynamic)Math.Pow(10, -scale);
                return true;
            }
            catch
            {
                result = default(T);
                return false;
            }
        }


        /// <summary>
        /// Checks in a engineering notation is valid. Valid example: 120pF
        /// </summary>
        /// <param name="value">Value with engineering notation</param>
        /// <param name="units">Units typecast to string (Hz, Farad, F, etc.)</param>
        /// <param name="targetPrefix">Prefix of the result type (i.e. to return Gigahertz set targetPrefix=Prefixes.Giga)</param>
        /// <param name="targetType">Type of result (probably best to use something that has .Parse(string) or .Parse(string, IFormatProvider)</param>
        /// <param name="result">Parsed untyped value (numbers multiplied with prefix)</param>
        /// <returns></returns>
        public static bool TryParseEngineeringNotation(this string value, string units, string targetPrefix, Type targetType, out object result)
        {
            if (targetType == null)
            {
                result = null;
                return false;
            }
            if (string.IsNullOrEmpty(targetPrefix))
            {
                return TryParseEngineeringNotation(value, units, Prefixes.None, targetType, out result);
            }
            PrefixesInformation prefix;
            if (PrefixesInformation.TryFindMatchingEngineeringPrefix(targetPrefix, out prefix))
            {
                return TryParseEngineeringNotation(value, units, prefix.Prefix, targetType, out result);
            }
            // On failure a value type gets its default instance and a reference type gets null,
            // the same as default(T) would give.
            result = targetType.IsValueType ? Activator.CreateInstance(targetType) : null;
            return false;
        }

        /// <summary>
        /// Checks in a engineering notation is valid. Valid example: 120pF
        /// </summary>
        /// <param name="value">Value with engineering notation</param>
        /// <param name="units">Units typecast to string (Hz, Farad, F, etc.)</param>
        /// <param name="targetPrefix">Prefix of the result type (i.e. to return Gigahertz set targetPrefix=Prefixes.Giga)</param>
        /// <param name="targetType">Type of result</param>
        /// <param name="result">Parsed value (numbers multiplied with prefix)</param>
        /// <returns></returns>
        public static bool TryParseEngineeringNotation(this string value, string units, Prefixes targetPrefix, Type targetType, out object result)
        {
            if (targetType == null)
            {
                result = null;
                return false;
            }

            // Only double and float are parsed natively; every other target type goes through
            // decimal and Convert.ChangeType.
            if (targetType == typeof(double))
            {
                double dblResult;
                if (TryParseEngineeringNotation(value, units, targetPrefix, out dblResult))
                {
                    // if the user asked for a double, then just return it and skips any nasty precision problems
                    result = dblResult;
                    return true;
                }
            }
            else if (targetType == typeof(float))
            {
                float fltResult;
                if (TryParseEngineeringNotation(value, units, targetPrefix, out fltResult))
                {
                    result = fltResult;
                    return true;
                }
            }
            else
            {
                decimal decResult;
                if (TryParseEngineeringNotation(value, units, targetPrefix, out decResult))
                {
                    if (targetType == typeof (decimal))
                    {
                        result = decResult;
                        return true;
                    }

                    try
                    {
                        // Conversion to an integer type rounds the fractional part, and a value
                        // out of range throws, which is logged and reported as false.
                        result = Convert.ChangeType(decResult, targetType);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        TraceLogger.WriteLine("Failed to convert value {0} to type {1} with exception {2}", value, targetType, ex);
                    }
                }
            }
            result = targetType.IsValueType ? Activator.CreateInstance(targetType) : null;
            return false;
        }

        /// <summary>
        /// Checks if the value string can be parsed as the generic type
        /// </summary>
        /// <typeparam name="T">Type to be parsed as</typeparam>
        /// <param name="value">Value to be parsed against type</param>
        /// <param name="result">Successfully parsed value</param>
        /// <returns>True if value can be parsed as type</returns>
        public static bool TryParse<T>(this string value, out T result)
        {
            var type = typeof(T);
            // Only an exact public static TryParse(string, out T) signature is found; overloads
            // taking a culture or NumberStyles are not used.
            var mi = TryParsers.GetOrAdd(type, t => t.GetMethod("TryParse", new[] { typeof(string), t.MakeByRefType() }));
            if (mi != null)
            {
                object[] parameters = new object[] { value, null };
                // The out argument is written back into the parameters array by Invoke, which is
                // why the result is read from its last slot.
                if ((bool)mi.Invoke(null, parameters))
                {
                    result = (T)parameters.Last();
                    return true;
                }
            }

            result = default(T);
            return false;
        }

        /// <summary>
        /// Returns 3 char suffix KMG (do not forget to remove this suffix if parsing back to number)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="units"></param>
        /// <param name="decimalPlaces"></param>
        /// <returns></returns>
        public static string ConvertToEngineeringNotation(object value, string units, int decimalPlaces)
        {
            value.AssertNotNull("value");
            decimalPlaces.AssertLessThanOrEqualTo(99, "decimalPlaces");
            return ConvertToEngineeringNotation(value, value.GetType(), units, decimalPlaces, Prefixes.None);
        }

        /// <summary>
        /// Returns 3 char suffix KMG (do not forget to remove this suffix if parsing back to number)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="valueType">Type of value (i.e. decimal)</param>
        /// <param name="units"></param>
        /// <param name="decimalPlaces"></param>
        /// <param name="sourcePrefix">Indicates the prefix of the value</param>
        /// <returns></returns>
        public static string ConvertToEngineeringNotation(object value, Type valueType, string units, int decimalPlaces, Prefixes sourcePrefix)
        {
            value.AssertNotNull("value");
            valueType.AssertNotNull("valueType");
            decimalPlaces.AssertLessThanOrEqualTo(99, "decimalPlaces");
            return ConvertToKmg(value, valueType, units, decimalPlaces, sourcePrefix, true);
        }

        /// <summary>
        /// Strips a string of all non-numeric characters (optionally can allow decimals)
        /// </summary>
        /// <param name="strvalue"></param>
        /// <param name="allowDecimalPoints">Allows for the decimal point to be left in the result</param>
        public static decimal StripNonNumericCharacters(this string strvalue, bool allowDecimalPoints)
        {
            decimal value;
            // Every digit and culture decimal symbol is kept and everything else is dropped, so a
            // minus sign is lost and "-1.5" gives 1.5. Input that still fails to parse, such as
            // two decimal symbols, gives 0.
            if (decimal.TryParse((strvalue ?? string.Empty).ToCharArray()
                .Where(c => char.IsNumber(c) || (allowDecimalPoints && c == DecimalSymbol))
                .Aggregate(string.Empty, (numstr, c) => numstr + c), out value))
            {
                return value;
            }
            return 0;
        }

        /// <summary>
        /// Gets the decimal formatter based on the number of decimal places desired
        /// </summary>
        /// <param name="decimalPlaces">Number of decimal places to display (999 for all)</param>
        /// <param name="allowEngineering">If decimal places is set to -1, this enables the return of 'R' instead of '{0}'</param>
        public static string GetDecimalFormatter(this int decimalPlaces, bool allowEngineering=false)
        {
            decimalPlaces.AssertLessThanOrEqualTo(99, "decimalPlaces");
            // A negative decimalPlaces means full precision: "{0:R}" for round-trip output when
            // allowed, otherwise the default format.
            if (decimalPlaces < 0)
            {
                return allowEngineering ? "{0:R}" : "{0}";
            }

            // '#' placeholders drop trailing zeros, so 2 gives "{0:0.##}" and 1.50 prints as
            // "1.5". The '.' placeholder is shown as the culture decimal symbol.
            var decimals = decimalPlaces > 0 ?
                ("." + new string('#', decimalPlaces)) :
                string.Empty;
            return "{0:0" + decimals + "}";
        }

        /// <summary>
        /// Returns 3 char suffix KMG (do not forget to remove this suffix if parsing back to number)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="decimalPlaces"></param>
        /// <returns></returns>
        public static string ToFrequencyString(this decimal value, int decimalPlaces = 2)
        {
            return ToFrequencyString(value, decimalPlaces, Prefixes.None);
        }

        /// <summary>
        /// Returns 3 char suffix KMG (do not forget to remove this suffix if parsing back to number)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="decimalPlaces"></param>
        /// <param name="sourcePrefix"></param>
        /// <returns></returns>
        public static string ToFrequencyString(this decimal value, int decimalPlaces, Prefixes sourcePrefix)
        {
            return ConvertToEngineeringNotation(value, typeof(decimal), "Hz", decimalPlaces, sourcePrefix);
        }

        /// <summary>
        /// Returns suffix (K, M, G, etc) + units (H, F,etc) (ex: 20000.123 (Hz) -> 20.00 KHz)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="suffix"></param>
        /// <param name="decimalPlaces">Number of decimal places to display (999 for all)</param>
        /// <returns></returns>
        public static String ToKmgString(this decimal value, String suffix, int decimalPlaces = 2)
        {
            return ToKmgString(value, suffix, decimalPlaces, Prefixes.None);
        }

        /// <summary>
        /// Returns suffix (K, M, G, etc) + units (H, F,etc) (ex: 20000.123 (Hz) -> 20.00 KHz)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="suffix"></param>
        /// <param name="decimalPlaces">Number of decimal places to display (999 for all)</param>
        /// <param name="sourcePrefix"></param>
        /// <returns></returns>
        public static String ToKmgString(this decimal value, String suffix, int decimalPlaces, Prefixes sourcePrefix)
        {
            return ConvertToEngineeringNotation(value, typeof(decimal), suffix, decimalPlaces, sourcePrefix);
        }

        /// <summary>
        /// Returns suffix (K, M, G, etc) + units (H, F,etc) (ex: 20000.123 (Hz) -> 20.00 KHz)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="suffix"></param>
        /// <param name="decimalPlaces">Number of decimal places to display (999 for all)</param>
        /// <returns></returns>
        public static String ToKmgString(this float value, String suffix, int decimalPlaces)
        {
            return ToKmgString(value, suffix, decimalPlaces, Prefixes.None);
        }

        /// <summary>
        /// Returns suffix (K, M, G, etc) + units (H, F,etc) (ex: 20000.123 (Hz) -> 20.00 KHz)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="suffix"></param>
        /// <param name="decimalPlaces">Number of decimal places to display (999 for all)</param>
        /// <param name="sourcePrefix"></param>
        /// <returns></returns>
        public static String ToKmgString(this float value, String suffix, int decimalPlaces, Prefixes sourcePrefix)
        {
            return ConvertToEngineeringNotation(value, typeof(float), suffix, decimalPlaces, sourcePrefix);
        }

        /// <summary>
        /// Returns suffix (K, M, G, etc) + units (H, F,etc) (ex: 20000.123 (Hz) -> 20.00 KHz)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="suffix"></param>
        /// <param name="decimalPlaces">Number of decimal places to display (999 for all)</param>
        /// <returns></returns>
        public static String ToKmgString(this double value, String suffix, int decimalPlaces)
        {
            return ToKmgString(value, suffix, decimalPlaces, Prefixes.None);
        }

        /// <summary>
        /// Returns suffix (K, M, G, etc) + units (H, F,etc) (ex: 20000.123 (Hz) -> 20.00 KHz)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="suffix"></param>
        /// <param name="decimalPlaces">Number of decimal places to display (999 for all)</param>
        /// <param name="sourcePrefix"></param>
        /// <returns></returns>
        public static String ToKmgString(this double value, String suffix, int decimalPlaces, Prefixes sourcePrefix)
        {
            return ConvertToEngineeringNotation(value, typeof(double), suffix, decimalPlaces, sourcePrefix);
        }

        /// <summary>
        /// Returns suffix (K, M, G, etc) + units (H, F,etc) (ex: 20000.123 (Hz) -> 20.00 KHz)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="suffix"></param>
        /// <param name="decimalPlaces">Number of decimal places to display (999 for all)</param>
        /// <returns></returns>
        public static String ToKmgString(this object value, String suffix, int decimalPlaces = 2)
        {
            return ToKmgString(value, suffix, decimalPlaces, Prefixes.None, true);
        }

        /// <summary>
        /// Returns suffix (K, M, G, etc) + units (H, F,etc) (ex: 20000.123 (Hz) -> 20.00 KHz)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="suffix"></param>
        /// <param name="decimalPlaces">Number of decimal places to display (99 for all)</param>
        /// <param name="sourcePrefix"></param>
        /// <param name="allowEngineering"></param>
        /// <returns></returns>
        public static String ToKmgString(this object value, String suffix, int decimalPlaces, Prefixes sourcePrefix, bool allowEngineering = true)
        {
            value.AssertNotNull("value");
            return ConvertToKmg(value, value.GetType(), suffix, decimalPlaces, sourcePrefix, allowEngineering);
        }

        /// <summary>
        /// Returns suffix (K, M, G, etc) + units (H, F,etc) (ex: 20000.123 (Hz) -> 20.00 KHz)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="suffix"></param>
        /// <param name="decimalPlaces">Number of decimal places to display (999 for all)</param>
        /// <param name="sourcePrefix"></param>
        /// <param name="allowEngineering"></param>
        /// <returns></returns>
        public static String ToKmgString(this object value, String suffix, int decimalPlaces, String sourcePrefix, bool allowEngineering = true)
        {
            value.AssertNotNull("value");
            if (string.IsNullOrEmpty(sourcePrefix))
            {
                return ConvertToKmg(value, value.GetType(), suffix, decimalPlaces, Prefixes.None, allowEngineering);
            }
            PrefixesInformation prefix;
            if (!PrefixesInformation.TryFindMatchingEngineeringPrefix(sourcePrefix, out prefix))
            {
                throw new FormatException("Invalid sourcePrefix see Prefixes for valid prefixes!");
            }
            return ConvertToKmg(value, value.GetType(), suffix, decimalPlaces, prefix.Prefix, allowEngineering);
        }

        /// <summary>
        /// Parse string (ex. 20M) -> frequency value (20,000,000)
        /// </summary>
        /// <param name="strvalue"></param>
        /// <returns></returns>
        public static decimal ToFrequency(this String strvalue)
        {
            decimal result;
            // A failed parse leaves result as 0, so invalid text cannot be told apart from a real
            // zero.
            strvalue.TryParseEngineeringNotation("Hz", out result);
            return result;
        }

        /// <summary>
        /// Parse string (ex. 20M) -> frequency value (20,000,000)
        /// </summary>
        /// <param name="strvalue"></param>
        /// <param name="targetPrefix">Prefix of the returned value</param>
        /// <returns></returns>
        public static decimal ToFrequency(this String strvalue, Prefixes targetPrefix)
        {
            decimal result;
            strvalue.TryParseEngineeringNotation("Hz", targetPrefix, out result);
            return result;
        }        
        
        /// <summary>
        /// Returns prefix, suffix, and decimal places parsed from strvalue
        /// </summary>
        /// <param name="strvalue"></param>
        /// <param name="prefix"></param>
        /// <param name="suffix"></param>
        /// <param name="decimalPlaces">Returns 0 if there are no decimals</param>
        public static void GetKmgInfo(this string strvalue, out string prefix, out string suffix, out int decimalPlaces)
        {
            prefix = string.Empty;
            suffix = string.Empty;
            decimalPlaces = 0;

            var str = string.IsNullOrEmpty(strvalue) ? "0" : (strvalue.Replace(" ", string.Empty).Trim());

            // As in parsing, all trailing non-digits form the prefix and unit text, e.g. "20.5MHz"
            // gives "MHz".
            var suffixTxt = new string(str.Reverse().TakeWhile(c => !char.IsNumber(c)).Reverse().ToArray()).Trim();
            var valueText = new string(str.Take(str.Length - suffixTxt.Length).ToArray());

            Units unit;
            // The whole suffix is tried as a unit first, so a unit whose first letter looks like a
            // prefix is not split apart.
            if (suffixTxt.Length > 0 && suffixTxt.TryGetUnits(out unit))
            {
                suffix = suffixTxt;
            }
            else if (suffixTxt.Length > 1 && suffixTxt.Substring(1).TryGetUnits(out unit))
            {
                prefix = suffixTxt.Substring(0, 1);
                suffix = suffixTxt.Substring(1);
            }

            if (valueText.Length > 0)
            {
                var decimalIndex = valueText.IndexOf(DecimalSymbol);
                if (decimalIndex < 0)
                {
                    decimalIndex = valueText.IndexOf(CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator, StringComparison.InvariantCulture);
                }
                // The count excludes the separator itself, so "20.50" gives 2.
                decimalPlaces = decimalIndex >= 0 ? valueText.Length - decimalIndex - 1 : 0;
            }
        }

        /// <summary>
        /// Gets the decimal places of a number
        /// </summary>
        /// <param name="number"></param>
        /// <param name="beforeDecimal"></param>
        /// <param name="afterDecimal"></param>
        public static void GetDecimalPlaces(this String number, out string beforeDecimal, out string afterDecimal)
        {
            var match = NumberRegex.Match(number);
            if (!match.Success)
            {
                throw new ArgumentException(number + " is not valid base 10 with an optional decimal point.");
            }
            var b = match.Groups[1].Value;
            // Leading zeros are removed, but a lone "0" is kept. "00" becomes empty, and callers
            // treat that the same as "0".
            beforeDecimal = (b == "0" ? b : b.TrimStart('0'));
            afterDecimal = match.Groups[2].Value.TrimEnd('0');
        }

        /// <summary>
        /// Scales the value up or down by exponent increments of 3 to adjust to the best magnitude prefix given the range of values
        /// </summary>
        /// <param name="value">Value to be scaled</param>
        /// <param name="sourcePrefix">The prefix of the value that will be passed in</param>
        /// <param name="prefix">Prefix of the scaled result</param>
        /// <returns></returns>
        public static object ScaleToBestPrefix(this object value, Prefixes sourcePrefix, out Prefixes prefix)
        {
            value.AssertNotNull("value");
            var type = value.GetType();
            int exponent;
            PrefixesInformation info;

            var result = ScaleToBestPrefix(value, type, sourcePrefix, out exponent, out info);
            prefix = info.Prefix;
            return Convert.ChangeType(result, type);
        }

        /// <summary>
        /// Scales the value up or down by exponent increments of 3 to adjust to the best magnitude prefix given the range of values
        /// </summary>
        /// <param name="number"></param>
        /// <param name="prefix"></param>
        [Obsolete("Consider using ScaleToBestPrefix instead")]
        public static String GetBestPrefix(this String number, out Prefixes prefix)
        {
            string beforeDecimal = string.Empty;
            string afterDecimal = string.Empty;
            bool negative = false;

            prefix = Prefixes.None;
            // The sign is removed first because NumberRegex accepts only digits and one '.'.
            if (number.Length >= 1 && number[0] == '-')
            {
                number = number.Substring(1);
                negative = true;
            }

            GetDecimalPlaces(number, out beforeDecimal, out afterDecimal);

            // Make the number smaller
            while (beforeDecimal.Length > 3)
            {
                // Each step moves to the next larger prefix and slides the decimal point three
                // places left; if the slide fails, the prefix step is undone.
                if (!TryGetBiggerPrefix(ref prefix))
                {
                    break;
                }
                if (!TrySlideDecimal(ref beforeDecimal, ref afterDecimal, 3))
                {
                    TryGetSmallerPrefix(ref prefix);
                    break;
                }
            }
            // make the number bigger
            while (beforeDecimal == "0" || beforeDecimal.Length == 0)
            {
                if (!TryGetSmallerPrefix(ref prefix))
                {
                    break;
                }
                if (!TrySlideDecimal(ref beforeDecimal, ref afterDecimal, -3))
                {
                    TryGetBiggerPrefix(ref prefix);
                    break;
                }
            }

            string afterDecPrint = afterDecimal.TrimEnd('0');
            string dec = afterDecPrint.Length == 0 ? string.Empty : ".";
            return (negative ? "-" : string.Empty) + beforeDecimal + dec + afterDecPrint;
        }

        /// <summary>
        /// Attemps to slide the given decimal (before and after) the given position (if Negative it will slide to the left)
        /// </summary>
        /// <param name="beforeDecimal"></param>
        /// <param name="afterDecimal"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        internal static bool TrySlideDecimal(ref String beforeDecimal, ref String afterDecimal, int position)
        {
            // A slide to the right is only allowed while the integer part is zero or empty, so
            // nonzero digits are never dropped.
            if (position > beforeDecimal.Length
                || position < -afterDecimal.Length
                || (position < 0 && beforeDecimal != "0" && beforeDecimal.Length != 0))
            {
                return false;
            }
            if (position >= 0)
            {
                afterDecimal = beforeDecimal.Substring(beforeDecimal.Length - position) + afterDecimal;
                beforeDecimal = beforeDecimal.Substring(0, beforeDecimal.Length - position);
            }
            else
            {
                // The digits that move across become the new integer part, with leading zeros
                // removed and at least "0" left.
                beforeDecimal = afterDecimal.Substring(0, -position);
                if (beforeDecimal.Any(c => c != '0'))
                {
                    beforeDecimal = beforeDecimal.TrimStart('0');
                }
                else
                {
                    beforeDecimal = "0";
                }
                afterDecimal = afterDecimal.Substring(-position);
            }
            return true;
        }

        /// <summary>
        /// Returns 3 char suffix KMG (do not forget to remove this suffix if parsing back to number)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="valueType">Type of value (i.e. decimal)</param>
        /// <param name="units"></param>
        /// <param name="decimalPlaces"></param>
        /// <param name="sourcePrefix">Indicates the prefix of the value</param>
        /// <param name="allowEngineering"></param>
        /// <returns></returns>
        private static string ConvertToKmg(object value, Type valueType, string units, int decimalPlaces, Prefixes sourcePrefix, bool allowEngineering)
        {
            value.AssertNotNull("value");
            decimalPlaces.AssertLessThanOrEqualTo(99, "decimalPlaces");
            
            // find best prefix without needing scientific notation for the number
            int exponent;
            PrefixesInformation prefix;
            value = ScaleToBestPrefix(value, valueType, sourcePrefix, out exponent, out prefix);

            string valueString;            
            // check to see if it would be more appropriate to use engineering displaying
            if (!allowEngineering || Math.Abs(exponent - prefix.Exponent) < 3)
            {
                valueString = string.Format(CultureInfo.CurrentCulture, decimalPlaces.GetDecimalFormatter(allowEngineering && !(value is decimal)), value);
            }
            else
            {
                valueString = decimalPlaces >= 0
                                  ? string.Format(CultureInfo.CurrentCulture, string.Format("{{0:E{0}}}", decimalPlaces), value)
                                  : string.Format(CultureInfo.CurrentCulture, value is decimal ? "{0}" : "{0:R}", value);
            }
            // Trim removes the trailing space when there is neither a prefix nor a unit.
            return (valueString + " " + prefix.SiPrefix + units).Trim();
        }

        /// <summary>
        /// Scales the given value by +-1000's to get to the closest (but greater) prefix value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="valueType"></param>
        /// <param name="sourcePrefix"></param>
        /// <param name="exponent"></param>
        /// <param name="prefix"></param>
        /// <returns></returns>
        private static object ScaleToBestPrefix(object value, Type valueType, Prefixes sourcePrefix, out int exponent, out PrefixesInformation prefix)
        {
            // this helps deal with big integers.
            if (valueType == typeof(BigInteger))
            {
                BigInteger bigInt = (BigInteger)value;
                try
                {
                    // A BigInteger is converted to decimal, or to double when decimal overflows;
                    // only a value beyond the double range is rejected.
                    value = (decimal)bigInt;
                    valueType = typeof(decimal);
                }
                catch (OverflowException)
                {
                    var converted = (double)bigInt;
                    if (double.IsInfinity(converted))
                    {
                        throw new NotSupportedException("Value (Infinity) not supported. Max value for prefix scaling is double.Max!");
                    }
                    value = converted;
                    valueType = typeof (double);
                }
            }

            // Only works with numeric values.
            // (Decimal, Float, Double)
            if (valueType != typeof(decimal) && valueType != typeof(float) && valueType != typeof(double))
            {
                // Other numeric types, such as int or long, are turned into decimal; a type that
                // cannot be converted throws here.
                value = Convert.ChangeType(value, typeof(decimal));
                valueType = typeof(decimal);
            }

            // With E99 the mantissa and exponent are taken from text, avoiding the limits of
            // Math.Log10 on decimal. Invariant culture makes 'E' and '.' predictable for Split and
            // int.Parse.
            string format = "{0:E99}";
            string[] scientificFormat = string.Format(CultureInfo.InvariantCulture, format, value).Split('E');

            // Need to determine how far the value needs to be adjust from it's native prefix (ex. a double in native Hz (10^0) would need to be moved to MHz (exponent high .. exponent (10^6) - nativeExponent (10^0) = +6 exponent)            
            exponent = GetBestPrefix(sourcePrefix, int.Parse(scientificFormat[1]), out prefix);

            // The mantissa is scaled to fit the chosen prefix, e.g. 2.0E+007 Hz picks Mega (6) and
            // becomes 2.0 * 10^1 = 20.
            value = ScaleByExponent(scientificFormat[0], exponent - prefix.Exponent, valueType);
            return value;
        }

        /// <summary>
        /// Efficiently determines the prefix that best describes a number at a given exponent
        /// </summary>
        /// <param name="sourcePrefix"></param>
        /// <param name="exponent"></param>
        /// <param name="prefix"></param>
        /// <returns></returns>
        private static int GetBestPrefix(Prefixes sourcePrefix, int exponent, out PrefixesInformation prefix)
        {
            // adjust exponent with the sourcePrefix
            switch (sourcePrefix)
            {
                case Prefixes.None:
                case Prefixes.Auto:
                    // do nothing                    
                    break;
                default:
                    PrefixesInformation info = PrefixesInformation.GetInfo(sourcePrefix);
                    // The source prefix shifts the exponent, e.g. 5 with Kilo has exponent 0 + 3 =
                    // 3.
                    exponent = exponent + info.Exponent;
                    break;
            }

            if (exponent < 0)
            {
                // For negative exponents the largest prefix at or below it is chosen, e.g. -5
                // gives micro (-6), so 1.2E-5 shows as 12 µ.
                prefix = PrefixesInformation.EngineeringPrefixes
                                            .Where(p => p.Exponent < 0)
                                            .OrderByDescending(p => p.Exponent)
                                            .FirstOrDefault(p => p.Exponent <= exponent)
                         ?? PrefixesInformation.GetInfo(Prefixes.Yocto);
            }
            else
            {
                prefix = PrefixesInformation.EngineeringPrefixes
                                            .Where(p => p.Exponent >= 0)
                                            .OrderBy(p => p.Exponent)
                                            .FirstOrDefault(p => p.Exponent + 2 >= exponent)
                         ?? PrefixesInformation.GetInfo(Prefixes.Yotta);
            }
            return exponent;
        }

        /// <summary>
        /// Parses the mantissa given as a string and scales it by the given power of ten
        /// </summary>
        /// <param name="valueAsString"></param>
        /// <param name="exponent"></param>
        /// <param name="valueType"></param>
        /// <returns></returns>
        private static object ScaleByExponent(string valueAsString, int exponent, Type valueType)
        {
            if (valueType == typeof(decimal))
            {
                // Math.Pow is computed in double, and casting it to decimal throws
                // OverflowException beyond the decimal range.
                return decimal.Parse(valueAsString, CultureInfo.InvariantCulture) * (decimal)Math.Pow(10, exponent);
            }
            if (valueType == typeof(float))
            {
                return (float)(float.Parse(valueAsString, CultureInfo.InvariantCulture) * Math.Pow(10, exponent));
            }
            return double.Parse(valueAsString, CultureInfo.InvariantCulture) * Math.Pow(10, exponent);
        }

        /// <summary>
        /// Attempts to get the bigger prefix than the given one (does not worry about Engineering wise or not)
        /// </summary>
        internal static bool TryGetBiggerPrefix(ref Prefixes prefix)
        {
            var currentPrefix = PrefixesInformation.GetInfo(prefix);
            // This relies on EngineeringPrefixes being in ascending exponent order.
            var biggerPrefix = PrefixesInformation.EngineeringPrefixes.FirstOrDefault(p => p.Exponent > currentPrefix.Exponent);
            if (biggerPrefix != null)
            {
                prefix = biggerPrefix.Prefix;                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Attempts to get the smaller prefix than the given one (does not worry about Engineering wise or not)
        /// </summary>
        internal static bool TryGetSmallerPrefix(ref Prefixes prefix)
        {
            var currentPrefix = PrefixesInformation.GetInfo(prefix);
            var smallerPrefix = PrefixesInformation.EngineeringPrefixes.OrderByDescending(p => p.Exponent).FirstOrDefault(p => p.Exponent < currentPrefix.Exponent);
            if (smallerPrefix != null)
            {
                prefix = smallerPrefix.Prefix;
                return true;
            }
            return false;
        }
    }
}
