using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Numerics;
using PropertyChangedEventHandler = System.ComponentModel.PropertyChangedEventHandler;
// ReSharper disable InvertIf

namespace DortaTor.Csa.UI
{
    /// <summary>
    /// Widget extensions
    /// </summary>
    public static class WidgetExtensions
    {
        /// <summary>
        /// Filled lazily by GetAttributes; every read and write happens under a lock on this
        /// dictionary, so it is shared across threads.
        /// </summary>
        private static readonly Dictionary<Widgets, WidgetAttributes> AttributesLookup = new Dictionary<Widgets, WidgetAttributes>();
        /// <summary>
        /// Only these boxed runtime types count as decimal numbers; integers and other types fall
        /// through to the whole-number format.
        /// </summary>
        private static readonly Type[] DecimalTypes = { typeof(decimal), typeof(double), typeof(float) };

        /// <summary>
        /// Units which allow SI prefixing
        /// </summary>
        // ReSharper disable once InconsistentNaming
        private static readonly Units[] AllowsPrefix =
        {
            Units.Amps,
            Units.Coulombs,
            Units.Farads,
            Units.Grams,
            Units.Henrys,
            Units.Hz,
            Units.Meters,
            Units.Newtons,
            Units.Ohms,
            Units.Samples,
            Units.Seconds,
            Units.Volts,
            Units.Watts,
            Units.bps,
            Units.Bars,
            Units.Lux,
            Units.sps,
            Units.Bits,
            Units.Bytes,
            Units.Bps,
            Units.Psi,
            Units.DegC,
            Units.DegF,
            Units.DegK
        };

        /// <summary>
        /// Gets whether the specified <see cref="Widgets"/> instance can render a floating point number using a specific decimal precision.
        /// </summary>
        /// <param name="widget">The <see cref="Widgets"/> object.</param>
        /// <returns>true if the widget can render decimal numbers; otherwise false.</returns>
        public static bool CanFormatDecimals(this Widgets widget)
        {
            var attributes = widget.GetAttributes();
            return attributes.CanFormatDecimals;
        }

        /// <summary>
        /// Gets whether the specified <see cref="Widgets"/> instance allows the specification of units to be associated with the value.
        /// </summary>
        /// <param name="widget">The <see cref="Widgets"/> object.</param>
        /// <returns>true if the specified widget allows the specification of units; otherwise false.</returns>
        public static bool AllowsSpecifiedUnits(this Widgets widget)
        {
            var attributes = widget.GetAttributes();
            return attributes.AllowsSpecifiedUnits;
        }

        /// <summary>
        /// Gets whether the specified <see cref="Widgets"/> instance allows the specification of unit prefixes for measurement units that support them.
        /// </summary>
        /// <param name="widget">The <see cref="Widgets"/> object.</param>
        /// <returns>true if the specified widget allows the specification of unit prefixes; otherwise false.</returns>
        /// <remarks>Unit prefixes are basically powers of units: kilo-, mega-, milli-, micro-, etc.</remarks>
        public static bool AllowsSpecifiedUnitPrefixes(this Widgets widget)
        {
            var attributes = widget.GetAttributes();
            return attributes.AllowsSpecifiedUnitPrefixes;
        }

        /// <summary>
        /// Formats the specified value according to the supplied parameters.
        /// </summary>
        /// <param name="widget">The display widget, used to determine whether the number is in a formattable state.</param>
        /// <param name="value">The value to format.</param>
        /// <param name="decimalPlaces">The number of decimal places.  If specified, forces the display of one or more digits after the "dot".  If unspecified (negative), a variable number of digits are displayed after the decimal place.  A value of zero is ignored (no decimal places are formatted).</param>
        /// <param name="prefix">The prefix.</param>
        /// <param name="units">The units.</param>
        /// <returns>The formatted string.</returns>
        public static string FormatDisplayValue(this Widgets widget, object value, int decimalPlaces, Prefixes prefix, Units units)
        {
            value.AssertNotNull(nameof(value));
            decimalPlaces.AssertLessThan(100, nameof(decimalPlaces));

            // The runtime type of the boxed value decides the path, so a double boxed as object is
            // treated as decimal even if the caller holds it as object.
            var choiceType = value.GetType();
            var isDecimalNumber = DecimalTypes.Contains(choiceType);
            var attributes = widget.GetAttributes();
            // A prefix string is only emitted for an explicit prefix; zero and Auto both yield an
            // empty string here.
            var prefixString = (attributes.AllowsSpecifiedUnitPrefixes && prefix != 0 && prefix != Prefixes.Auto) ? prefix.SiPrefix() : string.Empty;
            // Units of zero, or a widget that does not allow units, fall back to the widget's
            // default units.
            units = (attributes.AllowsSpecifiedUnits && units != 0) ? units : attributes.DefaultUnits;
            var unitsString = units.Abbreviation();
            var unitsAllowPrefix = AllowsPrefix.Contains(units);
            // Decimal values whose units cannot take an SI prefix are shown unscaled when Auto is
            // requested: round-trip format when decimalPlaces is negative, otherwise exponent
            // notation.
            if (isDecimalNumber && !unitsAllowPrefix && prefix == Prefixes.Auto)
            {
                if (decimalPlaces < 0)
                {
                    var formatter = ((value is decimal ? "{0:G} " : "{0:R} ") + unitsString).Trim();
                    return string.Format(CultureInfo.CurrentCulture, formatter, value);
                }
                else
                {
                    // For example, decimalPlaces 3 with units "V" builds "{0:E3} V"; Trim drops
                    // the trailing space when the units string is empty.
                    var formatter = string.Format("{{0:E{0}}} {1}", decimalPlaces, unitsString).Trim();
                    return string.Format(CultureInfo.CurrentCulture, formatter, value);
                }
            }
            // ToKmgString is tried first; a FormatException from it is swallowed so the value
            // falls through to the plain format below.
            if (isDecimalNumber && unitsAllowPrefix && (attributes.CanCoerceSiPrefixes || prefix == Prefixes.Auto))
            {
                try
                {
                    return value.ToKmgString(unitsString, decimalPlaces, prefix, attributes.AllowsEngineeringNotation);
                }
// ReSharper disable once EmptyGeneralCatchClause
                catch (FormatException)
                {
                }
            }
            // Non-decimal values, or widgets that cannot format decimals, always render with
            // "{0:0}", so no fractional digits appear.
            var decimalFormatter = (isDecimalNumber && attributes.CanFormatDecimals) ? decimalPlaces.GetDecimalFormatter(attributes.AllowsEngineeringNotation && !(value is decimal)) : "{0:0}";
            return string.Format(CultureInfo.CurrentCulture, (decimalFormatter + " " + prefixString + unitsString).Trim(), value);
        }

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <param name="widget">The display widget.</param>
        /// <returns>WidgetAttributes that describe the widget's behavior.</returns>
        public static WidgetAttributes GetAttributes(this Widgets widget)
        {
            // The lookup and the add happen in one lock so two threads cannot both add the same
            // widget key.
            lock (AttributesLookup)
            {
                WidgetAttributes attributes;
                if (!AttributesLookup.TryGetValue(widget, out attributes))
                {
                    // Reads the WidgetAttributes attribute from the enum member of this value (an alias
                    // such as Combobox shares the value, and its name, of the member that carries it); a
                    // member without one gets a default WidgetAttributes, which is cached too.
                    attributes = typeof(Widgets).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => Equals(f.GetValue(null), widget)).SelectMany(m => m.GetCustomAttributes(typeof(WidgetAttributes), false)).OfType<WidgetAttributes>().FirstOrDefault() ?? new WidgetAttributes();
                    AttributesLookup.Add(widget, attributes);
                }
                return attributes;
            }
        }
    }
}
