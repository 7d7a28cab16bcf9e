/*
 * Maps a runtime data type to the UI widget kinds that can show or edit a value of that type.
 * SupportingWidgets checks for bool first, then switches on the type's TypeCode to pick one of the
 * shared read-only lists. The lists are static readonly fields whose initializers run in textual
 * order, so _defaultWidgets and _numericWidgets must stay declared above the lists that
 * concatenate them; otherwise Concat would see null during type initialization. RangeInputWidgets
 * builds a new collection on each access, while the other properties return the same shared
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation.ViewModels;

namespace DortaTor.Csa.Validation
{
    #region ValidatorWidgets Class

    /// <summary>
    /// Contains the list of compatible Widgets for each type.
    /// </summary>
    public static class ValidatorWidgets
    {
        #region Public Access

        /// <summary>
        /// Gets widgets compatible for numeric inputs with ranges.
        /// </summary>
        public static IEnumerable<Widgets> RangeInputWidgets =>
            new ReadOnlyCollection<Widgets>(new List<Widgets> { Widgets.RangeInput, Widgets.TextBox });

        /// <summary>
        /// Gets the available Widgets for the default case.
        /// </summary>
        public static IEnumerable<Widgets> DefaultWidgets => _defaultWidgets;

        /// <summary>
        /// Gets the supported widgets for Boolean values.
        /// </summary>
        public static IEnumerable<Widgets> BooleanWidgets => _booleanWidgets;

        /// <summary>
        /// Gets the supported widgets for enumeration selection.
        /// </summary>
        public static IEnumerable<Widgets> EnumerationWidgets => _enumWidgets;

        /// <summary>
        /// Gets the supported widgets for File paths.
        /// </summary>
        public static IEnumerable<Widgets> FilePathWidgets => _filepathWidgets;

        /// <summary>
        /// Gets the supported widgets for integer values.
        /// </summary>
        public static IEnumerable<Widgets> IntegerWidgets => _integerWidgets;

        /// <summary>
        /// Gets the supported widgets for decimal values.
        /// </summary>
        public static IEnumerable<Widgets> DecimalWidgets => _decimalWidgets;

        /// <summary>
        /// Gets the widgets supporting the given type.
        /// </summary>
        public static IEnumerable<Widgets> SupportingWidgets(Type dataType)
        {
            // This check is needed because bool reports TypeCode.Boolean, which the switch below
            // does not list and would send to DefaultWidgets.
            if (dataType == typeof(bool))
            {
                return BooleanWidgets;
            }

            // Type.GetTypeCode reports an enum by its underlying integer type, so enum types get
            // IntegerWidgets here. A nullable such as typeof(int?) reports TypeCode.Object and
            // falls to DefaultWidgets.
            switch (Type.GetTypeCode(dataType))
            {
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.SByte:
                case TypeCode.Single:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return IntegerWidgets;
                case TypeCode.Decimal:
                case TypeCode.Double:
                    return DecimalWidgets;
                case TypeCode.String:
                    return _stringWidgets;
                // Covers Object, Char, DateTime, Empty and DBNull as well as any type not listed
                // above.
                default:
                    return DefaultWidgets;
            }
        }

        #endregion Public Access

        #region Private Members

        /// <summary>
        /// Plain text widgets, used as the fallback list and as the tail of the string list.
        /// </summary>
        private static readonly ReadOnlyCollection<Widgets> _defaultWidgets = new ReadOnlyCollection<Widgets>(
            new List<Widgets> { Widgets.TextBox, Widgets.TextBlock, Widgets.WrappedTextBox, Widgets.WrappedTextBlock });

        /// <summary>
        /// Five entries: TransactionButton first, followed by the four default widgets in their
        /// order.
        /// </summary>
        private static readonly ReadOnlyCollection<Widgets> _stringWidgets =
            new ReadOnlyCollection<Widgets>(
                new List<Widgets> { Widgets.TransactionButton }.Concat(_defaultWidgets).ToList());

        private static readonly ReadOnlyCollection<Widgets> _booleanWidgets = new ReadOnlyCollection<Widgets>(
            new List<Widgets> { Widgets.CheckBox, Widgets.Button, Widgets.ToggleSwitch });

        /// <summary>
        /// Shared tail appended to both the integer and the decimal lists; it is not returned on
        /// its own.
        /// </summary>
        private static readonly ReadOnlyCollection<Widgets> _numericWidgets = new ReadOnlyCollection<Widgets>(
            new List<Widgets>
            {
                Widgets.EngineeringTextBlock, Widgets.EngineeringTextBox, Widgets.Knob, Widgets.Angle,
                Widgets.Slider
            });

        /// <summary>
        /// Nine entries: the four listed here, then the five numeric widgets.
        /// </summary>
        private static readonly ReadOnlyCollection<Widgets> _integerWidgets = new ReadOnlyCollection<Widgets>(
            new List<Widgets>
                {
                    Widgets.TextBox, Widgets.HexTextBox, Widgets.NumericUpDown,
                    Widgets.TextBlock
                }.Concat(_numericWidgets)
                .ToList());

        /// <summary>
        /// Twelve entries. Concat keeps repeats, so EngineeringTextBox and EngineeringTextBlock,
        /// present both here and in _numericWidgets, each appear twice.
        /// </summary>
        private static readonly ReadOnlyCollection<Widgets> _decimalWidgets =
            new ReadOnlyCollection<Widgets>(
                new List<Widgets>
                    {
                        Widgets.TextBox, Widgets.FrequencyTextBox, Widgets.EngineeringTextBox,
                        Widgets.EngineeringTextBlock, Widgets.bpsTextBox, Widgets.BpsTextBox,
                        Widgets.TextBlock
                    }.Concat(_numericWidgets)
                    .ToList());

        /// <summary>
        /// Returned only through EnumerationWidgets, since SupportingWidgets never selects it.
        /// </summary>
        private static readonly ReadOnlyCollection<Widgets> _enumWidgets =
            new ReadOnlyCollection<Widgets>(new List<Widgets> { Widgets.DropDownListBox, Widgets.RadioButton });

        /// <summary>
        /// Returned only through FilePathWidgets, since a path is a string and SupportingWidgets
        /// gives strings _stringWidgets.
        /// </summary>
        private static readonly ReadOnlyCollection<Widgets> _filepathWidgets =
            new ReadOnlyCollection<Widgets>(
                new List<Widgets>
                {
                    Widgets.TextBox, Widgets.FileSelect, Widgets.TextBlock, Widgets.WrappedTextBox,
                    Widgets.WrappedTextBlock
                });

        #endregion Private Members
    }

    #endregion ValidatorWidgets Class
}
