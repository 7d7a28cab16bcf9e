/*
 * Turns a runtime Type plus string settings into IValidator instances for three validator kinds:
 * empty, virtual range and virtual enumeration. Each public method compares the type against a
 * fixed list of built-in types and, on a match, builds the closed generic validator directly,
 * converting strings with that type's own Parse. Any other type falls through to a reflection path
 * that closes the open generic at run time. The class is static and keeps no state, so calls need
 * no order and share nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Validation
{
    public static class ValidatorFactory
    {
        /// <summary>
        /// Returns an EmptyValidator&lt;T&gt; for the given type. The listed types get a direct
        /// constructor call, while any other type, such as an enum or a custom class, takes the
        /// reflection path at the end.
        /// </summary>
        public static IValidator CreateEmptyValidator(Type type)
        {
            // The open generic template is read only by the final fallback, since every listed
            // type returns before it.
            var emptyValidatorTemplate = typeof(EmptyValidator<>);
            if (type == typeof(string))
            {
                return new EmptyValidator<string>();
            }
            else if (type == typeof(bool))
            {
                return new EmptyValidator<bool>();
            }
            else if (type == typeof(byte))
            {
                return new EmptyValidator<byte>();
            }
            else if (type == typeof(int))
            {
                return new EmptyValidator<int>();
            }
            else if (type == typeof(short))
            {
                return new EmptyValidator<short>();
            }
            else if (type == typeof(long))
            {
                return new EmptyValidator<long>();
            }
            else if (type == typeof(double))
            {
                return new EmptyValidator<double>();
            }
            else if (type == typeof(decimal))
            {
                return new EmptyValidator<decimal>();
            }
            else if (type == typeof(float))
            {
                return new EmptyValidator<float>();
            }
            else if (type == typeof(sbyte))
            {
                return new EmptyValidator<sbyte>();
            }
            else if (type == typeof(ushort))
            {
                return new EmptyValidator<ushort>();
            }
            else if (type == typeof(uint))
            {
                return new EmptyValidator<uint>();
            }
            else if (type == typeof(ulong))
            {
                return new EmptyValidator<ulong>();
            }
            else if (type == typeof(System.Numerics.BigInteger))
            {
                return new EmptyValidator<System.Numerics.BigInteger>();
            }
            // Closes EmptyValidator<> over the requested type and calls its parameterless
            // constructor. A null type reaches this line because every comparison above is false,
            // and MakeGenericType then throws ArgumentNullException.
            return (IValidator)Activator.CreateInstance(emptyValidatorTemplate.MakeGenericType(type));
        }

        /// <summary>
        /// Parses min, max and increment with the target type's Parse and passes them to the
        /// VirtualRangeValidator&lt;T&gt; constructor in that order. Example: type int with "0",
        /// "100" and "5" gives VirtualRangeValidator&lt;int&gt;(0, 100, 5). Text that does not
        /// parse throws FormatException, a value outside the type's range throws OverflowException
        /// (byte.Parse("300")), and null throws ArgumentNullException. string and bool have no
        /// branch here and go to the fallback.
        /// </summary>
        public static IValidator CreateVirtualRangeValidator(Type type, string min, string max, string increment)
        {
            if (type == typeof(byte))
            {
                return new VirtualRangeValidator<byte>(byte.Parse(min), byte.Parse(max), byte.Parse(increment));
            }
            else if (type == typeof(int))
            {
                return new VirtualRangeValidator<int>(int.Parse(min), int.Parse(max), int.Parse(increment));
            }
            else if (type == typeof(short))
            {
                return new VirtualRangeValidator<short>(short.Parse(min), short.Parse(max), short.Parse(increment));
            }
            else if (type == typeof(long))
            {
                return new VirtualRangeValidator<long>(long.Parse(min), long.Parse(max), long.Parse(increment));
            }
            else if (type == typeof(double))
            {
                // The double branch builds a plain VirtualRangeValidator<double>, not a
                // DoubleRangeValidator, so that subclass's min-not-above-max check does not run.
                // double, float and decimal Parse read the string with the current culture, so
                // "1.5" and "1,5" parse differently depending on the culture setting.
                return new VirtualRangeValidator<double>(double.Parse(min), double.Parse(max), double.Parse(increment));
            }
            else if (type == typeof(decimal))
            {
                return new VirtualRangeValidator<decimal>(decimal.Parse(min), decimal.Parse(max), decimal.Parse(increment));
            }
            else if (type == typeof(float))
            {
                return new VirtualRangeValidator<float>(float.Parse(min), float.Parse(max), float.Parse(increment));
            }
            else if (type == typeof(sbyte))
            {
                return new VirtualRangeValidator<sbyte>(sbyte.Parse(min), sbyte.Parse(max), sbyte.Parse(increment));
            }
            else if (type == typeof(ushort))
            {
                return new VirtualRangeValidator<ushort>(ushort.Parse(min), ushort.Parse(max), ushort.Parse(increment));
            }
            else if (type == typeof(uint))
            {
                return new VirtualRangeValidator<uint>(uint.Parse(min), uint.Parse(max), uint.Parse(increment));
            }
            else if (type == typeof(ulong))
            {
                return new VirtualRangeValidator<ulong>(ulong.Parse(min), ulong.Parse(max), ulong.Parse(increment));
            }
            else if (type == typeof(System.Numerics.BigInteger))
            {
                return new VirtualRangeValidator<System.Numerics.BigInteger>(
                    System.Numerics.BigInteger.Parse(min),
                    System.Numerics.BigInteger.Parse(max),
                    System.Numerics.BigInteger.Parse(increment));
            }
            // Every other type is handed to CreateGenericInstance on the open
            // VirtualRangeValidator<> type. Each of the three strings is first converted by
            // ConvertFromString for that type and passed as a constructor argument.
            return (IValidator)typeof(VirtualRangeValidator<>).CreateGenericInstance(type,
                type.ConvertFromString(min), type.ConvertFromString(max), type.ConvertFromString(increment));
        }

        /// <summary>
        /// Builds a VirtualEnumerationValidator&lt;T&gt; from a dictionary of entries. Each key
        /// becomes the first argument of an EnumerationElement and the parsed value becomes the
        /// second. Example: type int with {"Low": "1", "High": "2"} gives the elements ("Low", 1)
        /// and ("High", 2), in the dictionary's enumeration order. Keys are unique by construction,
        /// but two keys may map to the same value.
        /// </summary>
        public static IValidator CreateEnumerationValidator(Type type, Dictionary<string, string> enumerationElements)
        {
            if (type == typeof(string))
            {
                // Select is deferred, so a value string that Parse rejects throws when the
                // validator enumerates the sequence, not at the Select call itself.
                return new VirtualEnumerationValidator<string>(
                    enumerationElements.Select<KeyValuePair<string, string>, EnumerationElement<string>>((e) => { return new EnumerationElement<string>(e.Key, e.Value); }));
            }
            else if (type == typeof(bool))
            {
                return new VirtualEnumerationValidator<bool>(
                    enumerationElements.Select<KeyValuePair<string, string>, EnumerationElement<bool>>((e) => { return new EnumerationElement<bool>(e.Key, bool.Parse(e.Value)); }));
            }
            else if (type == typeof(byte))
            {
                return new VirtualEnumerationValidator<byte>(
                    enumerationElements.Select<KeyValuePair<string, string>, EnumerationElement<byte>>((e) => { return new EnumerationElement<byte>(e.Key, byte.Parse(e.Value)); }));
            }
            else if (type == typeof(double))
            {
                return new VirtualEnumerationValidator<double>(
                    enumerationElements.Select<KeyValuePair<string, string>, EnumerationElement<double>>((e) => { return new EnumerationElement<double>(e.Key, double.Parse(e.Value)); }));
            }
            else if (type == typeof(decimal))
            {
                return new VirtualEnumerationValidator<decimal>(
                    enumerationElements.Select<KeyValuePair<string, string>, EnumerationElement<decimal>>((e) => { return new EnumerationElement<decimal>(e.Key, decimal.Parse(e.Value)); }));
            }
            else if (type == typeof(float))
            {
                return new VirtualEnumerationValidator<float>(
                    enumerationElements.Select<KeyValuePair<string, string>, EnumerationElement<float>>((e) => { return new EnumerationElement<float>(e.Key, float.Parse(e.Value)); }));
            }
            else if (type == typeof(int))
            {
                return new VirtualEnumerationValidator<int>(
                    enumerationElements.Select<KeyValuePair<string, string>, EnumerationElement<int>>((e) => { return new EnumerationElement<int>(e.Key, int.Parse(e.Value)); }));
            }
            else if (type == typeof(long))
            {
                return new VirtualEnumerationValidator<long>(
                    enumerationElements.Select<KeyValuePair<string, string>, EnumerationElement<long>>((e) => { return new EnumerationElement<long>(e.Key, long.Parse(e.Value)); }));
            }
            else if (type == typeof(sbyte))
            {
                return new VirtualEnumerationValidator<sbyte>(
                    enumerationElements.Select<KeyValuePair<string, string>, EnumerationElement<sbyte>>((e) => { return new EnumerationElement<sbyte>(e.Key, sbyte.Parse(e.Value)); }));
            }
            else if (type == typeof(short))
            {
                return new VirtualEnumerationValidator<short>(
                    enumerationElements.Select<KeyValuePair<string, string>, EnumerationElement<short>>((e) => { return new EnumerationElement<short>(e.Key, short.Parse(e.Value)); }));
            }
            else if (type == typeof(uint))
            {
                return new VirtualEnumerationValidator<uint>(
                    enumerationElements.Select<KeyValuePair<string, string>, EnumerationElement<uint>>((e) => { return new EnumerationElement<uint>(e.Key, uint.Parse(e.Value)); }));
            }
            else if (type == typeof(ulong))
            {
                return new VirtualEnumerationValidator<ulong>(
                    enumerationElements.Select<KeyValuePair<string, string>, EnumerationElement<ulong>>((e) => { return new EnumerationElement<ulong>(e.Key, ulong.Parse(e.Value)); }));
            }
            else if (type == typeof(ushort))
            {
                return new VirtualEnumerationValidator<ushort>(
                    enumerationElements.Select<KeyValuePair<string, string>, EnumerationElement<ushort>>((e) => { return new EnumerationElement<ushort>(e.Key, ushort.Parse(e.Value)); }));
            }
            else if (type == typeof(System.Numerics.BigInteger))
            {
                return new VirtualEnumerationValidator<System.Numerics.BigInteger>(
                    enumerationElements.Select<KeyValuePair<string, string>, EnumerationElement<System.Numerics.BigInteger>>((e) => { return new EnumerationElement<System.Numerics.BigInteger>(e.Key, System.Numerics.BigInteger.Parse(e.Value)); }));
            }
            // Types with no branch, including enum types, which never equal any listed primitive,
            // go through reflection.
            return GetGenericEnumValidator(type, enumerationElements);
        }

        /// <summary>
        /// Builds List&lt;EnumerationElement&lt;T&gt;&gt; with reflection and fills it entry by
        /// entry. This mirrors the typed branches, but ConvertFromString replaces the type-specific
        /// Parse.
        /// </summary>
        private static IValidator GetGenericEnumValidator(Type type, Dictionary<string, string> enumerationElements)
        {
            // Declared outside the lambda and overwritten for each entry, so after the loop it
            // holds only the last element created.
            object enumElementInstance = null;
            var enumElementType = typeof(EnumerationElement<>);
            var makeEnumElement = enumElementType.MakeGenericType(type);
            var enumElementListType = typeof(List<>);
            var makeEnumElementList = enumElementListType.MakeGenericType(makeEnumElement);
            // Starts with an empty list from the parameterless constructor. An empty dictionary
            // therefore produces a validator with no elements.
            var actualEnumElementList = Activator.CreateInstance(makeEnumElementList);
            enumerationElements.ForEach(elem =>
            {
                var value = type.ConvertFromString(elem.Value);
                // Activator picks the EnumerationElement<T> constructor that takes a key and a
                // value, matching the two-argument form used in the typed branches.
                enumElementInstance = Activator.CreateInstance(makeEnumElement, elem.Key, value);
                // List<T> has a single public Add, so this lookup finds it. The null-conditional
                // call skips the add only if no such method were found.
                var method = makeEnumElementList.GetMethod("Add");
                method?.Invoke(actualEnumElementList, new object[] { enumElementInstance });
            });
            // Closes VirtualEnumerationValidator<> over the type and passes the filled list as the
            // single constructor argument. Activator matches a constructor whose parameter accepts
            // that list, as the IEnumerable argument used in the typed branches does.
            return (IValidator)Activator.CreateInstance(typeof(VirtualEnumerationValidator<>).MakeGenericType(type), actualEnumElementList);
        }
    }
}
