/*
 * Turns script text into typed property values. Integral target types are parsed by ParseNumber.
 * Other types first try a named IStringConverter chosen by a CustomStringConverterAttribute on the
 * type, then fall back to Convert.ChangeType. Converters are registered once, at construction,
 * under their component names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.StringConverters;

namespace DortaTor.Csa.Transactions
{
    /// <summary>
    /// Parses string values into typed properties for a <see cref="Transaction" />.
    /// </summary>
    public sealed class TransactionPropertyParser : TransactionPropertyParserBase
    {
        /// <summary>
        /// For "Foo(1, 2)" group 2 is "1, 2". It is greedy and unanchored, so it takes everything
        /// from the first '(' to the last ')'.
        /// </summary>
        private static readonly Regex EnclosingBracketsWithName = new Regex(@"([^\(]*)\((.*)\)");
        private StringKeyDictionary<IStringConverter> converters;

        /// <summary>
        /// Initializes an instance.
        /// </summary>
        public TransactionPropertyParser()
        {
            this.converters = new StringKeyDictionary<IStringConverter>();
        }

        /// <summary>
        /// Initializes an instance.
        /// </summary>
        /// <param name="converters">The catalog of available converters.</param>
        public TransactionPropertyParser(IEnumerable<IStringConverter> converters)
        {
            this.converters = new StringKeyDictionary<IStringConverter>();
            // The key is each converter's ComponentName(), which is what CustomConverterName is
            // matched against below.
            converters.ForEach(conv => this.converters.Add(conv.ComponentName(), conv));
        }

        internal object CreateCustomObjectTypeUsingConverter(CustomStringConverterAttribute customAttribute, Type type, string value)
        {
            // The string must be in this format, matching above: typename(arg1, arg2, arg3...)
            // We need to break these up by typename and arg, and then build the object
            Match enclosingMatch = TransactionPropertyParser.EnclosingBracketsWithName.Match(value);
            if (!enclosingMatch.Success)
            {
                // Thrown before the converter lookup, so text without parentheses fails even when
                // no matching converter is registered.
                throw new FormatException("Invalid object format! Should be \"typename(arg1, arg2, arg3...)\"");
            }

            string newValue = enclosingMatch.Groups[2].Value;

            IStringConverter converter;
            if (!this.converters.TryGetValue(customAttribute.CustomConverterName, out converter))
            {
                // A null here makes ParseStringValue fall back to Convert.ChangeType instead of
                // failing.
                return null;
            }

            return converter.FromString(newValue);
        }

        /// <inheritdoc />
        protected override Object ParseStringValue(String value, Boolean scriptHex, Type type)
        {
            // A zero is put after a hex prefix, so "0x1F" becomes "0x01F" and a bare "0x" becomes
            // "0x0". Other text passes unchanged.
            var newValue = ((value.StartsWithOrdinal("0x", true) || value.StartsWithOrdinal("'h", true)) ? value.Insert(2, "0") : value);

            if (!type.IsIntegralValueType())
            {
                Object result = null;
                // Inherited attributes count too, and only the first one is used. The converter
                // gets the original value, not the zero-padded copy.
                type.GetCustomAttributes(typeof(CustomStringConverterAttribute), true).FirstOrDefault()
                    .RunIfType<CustomStringConverterAttribute>(obj => result = this.CreateCustomObjectTypeUsingConverter(obj, type, value));

                // If no attribute or converter produced a value, the padded string is converted
                // directly. Convert.ChangeType throws when the type is not IConvertible or the
                // text does not fit it.
                return result ?? Convert.ChangeType(newValue, type);
            }

            // Integral types never consult custom converters.
            return newValue.ParseNumber(type);
        }

        /// <inheritdoc />
        [Obsolete("The parameter allowVerilog is now obsolete. Use method signature without this parameter for new development.", true)]
        protected override Object ParseStringValue(String value, Boolean scriptHex, Boolean allowVerilog, Type type)
        {
            var newValue = ((value.StartsWithOrdinal("0x", true) || value.StartsWithOrdinal("'h", true)) ? value.Insert(2, "0") : value);

            if (!type.IsIntegralValueType())
            {
                Object result = null;
                type.GetCustomAttributes(typeof(CustomStringConverterAttribute), true).FirstOrDefault()
                    .RunIfType<CustomStringConverterAttribute>(obj => result = this.CreateCustomObjectTypeUsingConverter(obj, type, value));

                return result ?? Convert.ChangeType(newValue, type);
            }

            // ParseNumber's result is passed through Convert.ChangeType, so the returned object
            // has exactly the requested type.
            return Convert.ChangeType(newValue.ParseNumber(allowVerilog, type), type);
        }
    }
}
