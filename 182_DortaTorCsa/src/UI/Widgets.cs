/*
 * Lists the widget kinds a parameter can be shown with, each backed by an int. Every member except
 * Filler carries a WidgetAttributes that says how the widget formats numbers and which unit and
 * prefix suffixes it accepts. The distinct widgets are followed by alias names that reuse their
 * values, so several spellings resolve to one widget.
 */
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.UI
{
    /// <summary>
    /// Values count up from None = 0 in declaration order, for example CheckBox 1, TextBox 5 and
    /// Textbox 39. Inserting or reordering a distinct member renumbers everything after it, and the
    /// aliases follow because they name their targets.
    /// </summary>
    public enum Widgets : int
    {
        /// <summary>
        /// A bare or empty attribute leaves every capability at the attribute's own defaults.
        /// </summary>
        [WidgetAttributes]
        None,

        [WidgetAttributes]
        CheckBox,

        [WidgetAttributes]
        Button,

        [WidgetAttributes]
        DropDownListBox,

        [WidgetAttributes]
        RadioButton,

        /// <summary>
        /// Formats decimals and accepts a unit and unit prefix given by the user. NumericUpDown,
        /// Angle, TextBlock, RangeInput and both wrapped text widgets use these same three
        /// settings.
        /// </summary>
        [WidgetAttributes(
            CanFormatDecimals = true,
            AllowsSpecifiedUnits = true,
            AllowsSpecifiedUnitPrefixes = true
        )]
        TextBox,

        /// <summary>
        /// Slider and Knob set only decimal formatting; unit and prefix behaviour stays at the
        /// attribute defaults.
        /// </summary>
        [WidgetAttributes(
            CanFormatDecimals = true
        )]
        Slider,

        [WidgetAttributes(
            CanFormatDecimals = true,
            AllowsSpecifiedUnits = true,
            AllowsSpecifiedUnitPrefixes = true
        )]
        NumericUpDown,

        [WidgetAttributes(
            CanFormatDecimals = true
        )]
        Knob,

        /// <summary>
        /// Fixed to hertz: the user may give no unit or prefix, but SI prefixes are coerced and
        /// engineering notation is accepted. bpsTextBox and BpsTextBox repeat this with Units.bps
        /// and Units.Bps.
        /// </summary>
        [WidgetAttributes(
            CanCoerceSiPrefixes = true,
            CanFormatDecimals = true,
            DefaultUnits = Units.Hz,
            AllowsSpecifiedUnits = false,
            AllowsSpecifiedUnitPrefixes = false,
            AllowsEngineeringNotation = true
        )]
        FrequencyTextBox,

        /// <summary>
        /// bpsTextBox (10) and BpsTextBox (11) are separate values whose names differ only in
        /// letter case, as do TextBox and Textbox, so name lookups must keep case.
        /// </summary>
        [WidgetAttributes(
            CanCoerceSiPrefixes = true,
            CanFormatDecimals = true,
            DefaultUnits = Units.bps,
            AllowsSpecifiedUnits = false,
            AllowsSpecifiedUnitPrefixes = false,
            AllowsEngineeringNotation = true
        )]
        bpsTextBox,

        [WidgetAttributes(
            CanCoerceSiPrefixes = true,
            CanFormatDecimals = true,
            DefaultUnits = Units.Bps,
            AllowsSpecifiedUnits = false,
            AllowsSpecifiedUnitPrefixes = false,
            AllowsEngineeringNotation = true
        )]
        BpsTextBox,

        /// <summary>
        /// Has no default unit and, unlike the fixed-unit widgets above, lets a unit be given while
        /// still refusing a user prefix. EngineeringNumericUpDown and EngineeringTextBlock repeat
        /// these settings.
        /// </summary>
        [WidgetAttributes(
            CanCoerceSiPrefixes = true, 
            CanFormatDecimals = true,
            DefaultUnits = Units.None,
            AllowsSpecifiedUnits = true,
            AllowsSpecifiedUnitPrefixes = false,
            AllowsEngineeringNotation = true
        )]
        EngineeringTextBox,

        /// <summary>
        /// Target of the HexEditor, IntegerEntryDecimalHex and Hexadecimal aliases below.
        /// </summary>
        [WidgetAttributes]
        HexTextBox,

        [WidgetAttributes()]
        FileSelect,

        [WidgetAttributes()]
        FolderSelect,

        [WidgetAttributes()]
        AceZipSelect,

        [WidgetAttributes(
            CanFormatDecimals = true,
            AllowsSpecifiedUnits = true,
            AllowsSpecifiedUnitPrefixes = true
        )]
        Angle,

        [WidgetAttributes(
            CanFormatDecimals = true,
            AllowsSpecifiedUnits = true,
            AllowsSpecifiedUnitPrefixes = true
        )]
        TextBlock,

        [WidgetAttributes()]
        Expression,

        [WidgetAttributes(
            CanFormatDecimals = true,
            AllowsSpecifiedUnits = true,
            AllowsSpecifiedUnitPrefixes = true
        )]
        RangeInput,

        [WidgetAttributes(
            CanFormatDecimals = true,
            AllowsSpecifiedUnits = true,
            AllowsSpecifiedUnitPrefixes = true
        )]
        WrappedTextBlock,

        [WidgetAttributes(
            CanFormatDecimals = true,
            AllowsSpecifiedUnits = true,
            AllowsSpecifiedUnitPrefixes = true
        )]
        WrappedTextBox,

        [WidgetAttributes(
            CanCoerceSiPrefixes = true,
            CanFormatDecimals = true,
            DefaultUnits = Units.None,
            AllowsSpecifiedUnits = true,
            AllowsSpecifiedUnitPrefixes = false,
            AllowsEngineeringNotation = true
        )]
        EngineeringNumericUpDown,

        [WidgetAttributes()]
        ToggleSwitch,

        [WidgetAttributes(
            CanCoerceSiPrefixes = true,
            CanFormatDecimals = true,
            DefaultUnits = Units.None,
            AllowsSpecifiedUnits = true,
            AllowsSpecifiedUnitPrefixes = false,
            AllowsEngineeringNotation = true
        )]
        EngineeringTextBlock,

        [WidgetAttributes()]
        TransactionButton,

        /// <summary>
        /// The pin grid of a GPIO port parameter.
        /// </summary>
        [WidgetAttributes()]
        Gpio,

        /// <summary>
        /// Holds the place of a parameter that has none, e.g. "-none-"; shows nothing.
        /// </summary>
        Filler,

        // Widgets of the device-parameter views that take no unit or prefix suffix.
        [WidgetAttributes()]
        AudioOutputIndicator,

        [WidgetAttributes()]
        AudioVolumeIndicator,

        [WidgetAttributes()]
        BitField,

        [WidgetAttributes()]
        HexViewer,

        [WidgetAttributes()]
        InteractiveHexViewer,

        [WidgetAttributes()]
        LabeledButton,

        [WidgetAttributes()]
        LabeledTextbox,

        [WidgetAttributes()]
        Lockable,

        [WidgetAttributes()]
        Password,

        [WidgetAttributes()]
        Text,

        /// <summary>
        /// A plain text box; unlike <see cref="TextBox"/> it takes no unit suffix.
        /// </summary>
        [WidgetAttributes()]
        Textbox,

        /// <summary>
        /// From here on, each alias takes the value of the member it names, so Widgets.Combo ==
        /// Widgets.DropDownListBox (3). ToString on such a value returns one of the matching names,
        /// not necessarily the one that was written.
        /// </summary>
        Default = None,
        /// <summary>
        /// Dropdown, ComboBox, Combo, Enumeration, Combobox, DropDown and Selector all resolve to
        /// DropDownListBox.
        /// </summary>
        Dropdown = DropDownListBox,
        Label = TextBlock,
        ToggleButton = ToggleSwitch,
        HexEditor = HexTextBox,
        Checkbox = CheckBox,
        ComboBox = DropDownListBox,
        Combo = DropDownListBox,
        Enumeration = DropDownListBox,
        FileSelection = FileSelect,
        /// <summary>
        /// Numeric and Number resolve to NumericUpDown (7); Editbox resolves to TextBox (5), not to
        /// the suffix-free Textbox (39).
        /// </summary>
        Numeric = NumericUpDown,
        Editbox = TextBox,
        Number = NumericUpDown,
        Combobox = DropDownListBox,
        DropDown = DropDownListBox,
        Selector = DropDownListBox,
        /// <summary>
        /// Label, Locked and Indicator all resolve to TextBlock (18).
        /// </summary>
        Locked = TextBlock,
        IntegerEntryDecimalHex = HexTextBox,
        Hexadecimal = HexTextBox,
        RadioButtonOption = RadioButton,
        Indicator = TextBlock,

        /// <summary>
        /// Combined with a numeric widget (Numeric | NoNegativity); adds nothing to the widget, the
        /// setting's validator bounds the value.
        /// </summary>
        NoNegativity = None,
    }
}
