/*
 * Turns a YODA range bit field into a device parameter whose converter maps raw bits to display
 * values. CreatePagedBitField reads the width and data format and writes the parsed format name
 * back onto the field. It then validates the field: DoValidateData replaces unparsable or
 * out-of-range min, max, increment, scale and offset text with defaults and reports a warning for
 * each change. Next the numbers are read again from the corrected text, and Verilog size prefixes
 * are stripped from scale and offset. DoCreatePagedBitfield picks a byte, BigInteger, decimal or
 * double converter from whether scale and offset are whole and how large the display range gets. A
 * null page group gives a plain BitField; otherwise a PagedBitField is built.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Converters;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Numerics;
using System;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text.RegularExpressions;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda
{
    /// <summary>
    /// A converter for YODA range bit fields.
    /// </summary>
    public class YodaRangeBitfieldFactory : YodaBaseBitfieldFactory
    {
        /// <summary> The unsupported Verilog prefixes. 'i, 'i64, 'ib, 'io, 'iup8, 'iup16, 'iup32, and 'id64 are not listed - for these the Verilog prefix is not removed.</summary>
        private static readonly string[] UnsupportedVerilogPrefixRegex = { "'h", "'o", "'b", "0x" };

        /// <summary>
        /// The first branch removes leading digits followed by an i. The second removes any run of
        /// digits directly before an apostrophe, so "8'd12" becomes "'d12".
        /// </summary>
        private static readonly Regex SizeSpecifiedRegex = new Regex(@"^[0-9]+(?!x)i|[0-9]+(?=')");

        /// <summary>
        /// These texts are written back when scale or offset fails validation: a scale of 1 and an
        /// offset of 0 leave raw values unchanged.
        /// </summary>
        private const string DefaultUiScale = "1";
        private const string DefaultUiOffset = "0";

        /// <summary>
        /// Creates a <see cref="YodaRangeBitfieldFactory"/>.
        /// </summary>
        /// <param name="userInterfaceDataType">Number format for UI data.</param>
        public YodaRangeBitfieldFactory(string userInterfaceDataType) : base(userInterfaceDataType)
        {
        }

        /// <inheritdoc cref="YodaBaseBitfieldFactory.CreateBitField(ModuleMemoryMapBitField)" />
        public override IDeviceParameter CreateBitField(ModuleMemoryMapBitField bitField)
        {
            bitField.AssertParameterNotNull(nameof(bitField));
            // A null page group makes CreateBitField build an unpaged BitField.
            return CreatePagedBitField(bitField, null);
        }

        /// <inheritdoc cref="YodaBaseBitfieldFactory.CreatePagedBitField" />
        public override IDeviceParameter CreatePagedBitField(ModuleMemoryMapBitField bitField, PageGroup pageGroup)
        {
            bitField.AssertParameterNotNull(nameof(bitField));
            // The width sets the absolute limits in DoValidateData and the converter range below.
            var width = YodaValueConverter.ConvertYodaValueToDecimal(bitField.Width, nameof(bitField.Width));

            var rangeDataFormatType = ConvertUIDataFormat(bitField.UIDataFormat);

            var isSigned = rangeDataFormatType == RangeDataFormatType.SignMagnitude
                           || rangeDataFormatType == RangeDataFormatType.TwosComplement;

            // The field now carries the enum name instead of the source text, and DoValidateData
            // converts this name again.
            bitField.UIDataFormat = rangeDataFormatType.ToString();
            // Validation rewrites bad text on the field in place, so it must run before the parses
            // below for them to read the corrected values.
            ValidateData(bitField, width);

            BigInteger uiMinValue = default(BigInteger);
            // The success flag is ignored. If parsing fails, the value stays zero.
            bitField.UIMinValue.TryParseNumber(ref uiMinValue);

            BigInteger uiMaxValue = default(BigInteger);
            bitField.UIMaxValue.TryParseNumber(ref uiMaxValue);

            BigInteger uiIncrement = default(BigInteger);
            bitField.UIIncrement.TryParseNumber(ref uiIncrement);

            // The default value is passed on as the incStart argument.
            var defaultValue = YodaValueConverter.ConvertUnsignedYodaValueToBigInteger(bitField.DefaultValue, nameof(bitField.DefaultValue));

            // Validation stores only default texts, not the stripped text, so the prefixes are
            // removed again here. When stripping is rejected, the raw text goes through unchanged.
            var uiOffsetTrimmed = TryRemoveVerilogPrefix(bitField.UIOffset, out var offset) ? offset : bitField.UIOffset;
            var uiScaleTrimmed = TryRemoveVerilogPrefix(bitField.UIScale, out var scale) ? scale : bitField.UIScale;

            return DoCreatePagedBitfield(bitField, pageGroup, uiOffsetTrimmed, uiScaleTrimmed, uiMaxValue, isSigned, width, uiMinValue, uiIncrement, defaultValue, rangeDataFormatType);
        }

        /// <summary>
        /// Each repair is written to the bit field's string property and reported through
        /// ReportDataWarning. The checks run in a fixed order: min, then max, then the min/max
        /// pair, then increment, scale and offset. Later checks see the values that earlier checks
        /// corrected.
        /// </summary>
        protected override void DoValidateData(ModuleMemoryMapBitField bitField, int width)
        {
            var rangeDataFormatType = ConvertUIDataFormat(bitField.UIDataFormat);

            var isStraightBinary = rangeDataFormatType == RangeDataFormatType.StraightBinary;

            // For a width of 8 the unsigned range is 0..255. Two's complement gives -128..127.
            // Sign magnitude gives -127..127, because one bit holds the sign.
            var absoluteMax = ((BigInteger.One << width) - 1);

            var absoluteMin = BigInteger.Zero;

            if (rangeDataFormatType == RangeDataFormatType.TwosComplement)
            {
                absoluteMax >>= 1;
                absoluteMin = -(BigInteger.One << (width - 1));
            }
            else if (rangeDataFormatType == RangeDataFormatType.SignMagnitude)
            {
                absoluteMax >>= 1;
                absoluteMin = -((BigInteger.One << (width - 1)) - 1);
            }

            BigInteger uiMinValue = default(BigInteger);
            // Unparsable min text falls back to the lowest value the format can hold.
            if(!bitField.UIMinValue.TryParseNumber(ref uiMinValue))
            {
                bitField.UIMinValue = absoluteMin.ToString();
                uiMinValue = absoluteMin;
                
                ReportDataWarning(StringExtensions.FormatCurrent("Invalid UIMinValue value, defaulted to {0}", bitField.UIMinValue));
            }
            else if (isStraightBinary && uiMinValue < 0)
            {
                bitField.UIMinValue = "0";
                uiMinValue = 0;
                
                ReportDataWarning("Unsigned UIMinValue cannot be less than 0, defaulted to 0");
            }
            // Reached even after a default was applied. For straight binary, absoluteMin is 0, so
            // this rarely fires there.
            if(uiMinValue < absoluteMin)
            {
                bitField.UIMinValue = absoluteMin.ToString();
                uiMinValue = absoluteMin;

                ReportDataWarning(StringExtensions.FormatCurrent("Invalid UIMinValue cannot be less than {0}, defaulted to {0}", absoluteMin));
            }
            // A min above the top limit is reset to the bottom limit, not the top. With width 4
            // unsigned, a min of 20 exceeds 15 and becomes 0.
            if (uiMinValue > absoluteMax)
            {
                bitField.UIMinValue = absoluteMin.ToString();
                uiMinValue = absoluteMin;

                ReportDataWarning(StringExtensions.FormatCurrent("Invalid UIMinValue cannot be greater than {0}, defaulted to {1}", absoluteMax, bitField.UIMinValue));
            }

            BigInteger uiMaxValue = default(BigInteger);
            // Unparsable max text falls back to the highest value the format can hold.
            if(!bitField.UIMaxValue.TryParseNumber(ref uiMaxValue))
            {
                bitField.UIMaxValue = absoluteMax.ToString();
                uiMaxValue = absoluteMax;
                          
                ReportDataWarning(StringExtensions.FormatCurrent("Invalid UIMaxValue value, defaulted to {0}", bitField.UIMaxValue));
            }
            else if (isStraightBinary && uiMaxValue < 0)
            {
                bitField.UIMaxValue = absoluteMax.ToString();
                uiMaxValue = absoluteMax;

                ReportDataWarning(StringExtensions.FormatCurrent("Unsigned UIMaxValue value cannot be less than 0, defaulted to {0}", bitField.UIMaxValue));
            }
            // A max below the bottom limit is reset to the top limit, which widens the range.
            if(uiMaxValue < absoluteMin)
            {
                bitField.UIMaxValue = absoluteMax.ToString();
                uiMaxValue = absoluteMax;

                ReportDataWarning(StringExtensions.FormatCurrent("Invalid UIMaxValue cannot be less than {0}, defaulted to {1}", absoluteMin, bitField.UIMaxValue));
            }
            if (uiMaxValue > absoluteMax)
            {
                bitField.UIMaxValue = absoluteMax.ToString();
                uiMaxValue = absoluteMax;

                ReportDataWarning(StringExtensions.FormatCurrent("Invalid UIMaxValue cannot be greater than {0}, limited to {0}", absoluteMax));
            }

            // Both values now lie within the absolute limits. If they still cross, the whole range
            // is restored. Example: width 4 unsigned, min 10 and max 5 become 0..15.
            if(uiMinValue > uiMaxValue)
            {
                bitField.UIMaxValue = absoluteMax.ToString();
                bitField.UIMinValue = absoluteMin.ToString();
                uiMaxValue = absoluteMax;
                uiMinValue = absoluteMin;

                ReportDataWarning("UIMinValue cannot be greater than UIMaxValue, removed limits");
            }

            BigInteger uiIncrement = default(BigInteger);
            // Unparsable increment text defaults to a step of 1.
            if(!bitField.UIIncrement.TryParseNumber(ref uiIncrement))
            {
                bitField.UIIncrement = "1";
                uiIncrement = 1;

                ReportDataWarning(StringExtensions.FormatCurrent("Invalid UIIncrement value, defaulted to {0}", bitField.UIIncrement));
            }
            else if(isStraightBinary && uiIncrement < 0)
            {
                bitField.UIIncrement = "1";
                uiIncrement = 1;

                ReportDataWarning(StringExtensions.FormatCurrent("Unsigned UIIncrement cannot be less than 0, defaulted to {0}", bitField.UIIncrement));
            }
            // With width 4 unsigned, an increment of 20 exceeds 15 and becomes 1.
            if (uiIncrement > absoluteMax)
            {
                bitField.UIIncrement = "1";
                uiIncrement = 1;

                ReportDataWarning(StringExtensions.FormatCurrent("Invalid UIIncrement cannot be greater than {0}, defaulted to {0}", absoluteMax, bitField.UIIncrement));
            }
            // Compared with the already corrected max. With a max of 0, any positive increment is
            // reset to 1 and reported.
            if(uiIncrement > uiMaxValue)
            {
                bitField.UIIncrement = "1";
                uiIncrement = 1;

                ReportDataWarning(StringExtensions.FormatCurrent("Invalid UIIncrement cannot be greater than UIMaxValue {0}, defaulted to {1}", uiMaxValue, bitField.UIIncrement));
            }

            // removes the Verilog-specific size prefix from the scale
            // and checks for to differentiate and catch errors for unsupported formats (e.g. 'i64, 'id0, etc)
            var uiScaleTrimmed = TryRemoveVerilogPrefix(bitField.UIScale, out var scaleTrimmed) ? scaleTrimmed : bitField.UIScale;

            double uiScale;
            // The parse uses the invariant culture and only sets the default text; it does not
            // re-check the trimmed value against the straight-binary rule.
            if (!double.TryParse(uiScaleTrimmed, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out uiScale))
            {
                // Only the field text is reset. An unsupported prefix such as 'h leaves the raw
                // text in place, which fails this parse and becomes "1".
                bitField.UIScale = DefaultUiScale;
                ReportDataWarning("Invalid UIScale value, defaulted to 1. YODA format may be incorrect, only 'd is supported!.");
            }
            else if (isStraightBinary && uiScale < 0)
            {
                // Negative scales are rejected only for straight binary. Signed formats keep them.
                bitField.UIScale = DefaultUiScale;
                ReportDataWarning("Unsigned UIScale cannot be less than 0, defaulted to 1. YODA format may be incorrect, only 'd is supported!.");
            }

            // removes the Verilog-specific size prefix from the offset
            // and checks for to differentiate and catch errors for unsupported formats (e.g. 'sidh4, etc)
            var uiOffsetTrimmed = TryRemoveVerilogPrefix(bitField.UIOffset, out var offsetTrimmed) ? offsetTrimmed : bitField.UIOffset;

            double uiOffset;
            // Example for straight binary: "8'd-3" is stripped to "-3", parses, is negative, and
            // is reset to "0".
            if (!double.TryParse(uiOffsetTrimmed, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out uiOffset))
            {
                bitField.UIOffset = DefaultUiOffset;
                ReportDataWarning("Invalid UIOffset value, defaulted to 0. YODA format may be incorrect, only 'd is supported!.");
            }
            else if (isStraightBinary && uiOffset < 0)
            {
                bitField.UIOffset = DefaultUiOffset;
                ReportDataWarning("Unsigned UIOffset cannot be less than 0, defaulted to 0. YODA format may be incorrect, only 'd is supported!.");
            }
        }

        /// <summary>
        /// removes the Verilog-specific size prefix from the offset
        /// and checks for to differentiate and catch errors for unsupported formats(e.g. 'sidh4, etc)
        /// </summary>
        private static bool TryRemoveVerilogPrefix(string uIOffset, out string uiOffsetTrimmed)
        {
            // Size digits are removed first, so "16'd5" checks as "'d5". A null input makes
            // Regex.Replace throw.
            var sizeRemovedOffset = SizeSpecifiedRegex.Replace(uIOffset, string.Empty).Trim();

            // The prefix test ignores case. Every occurrence of 'd is then removed, which leaves
            // "5".
            if (sizeRemovedOffset.StartsWithOrdinal("'d", true))
            {
                uiOffsetTrimmed = sizeRemovedOffset.Replace("'d", string.Empty);
                return true;
            }

            // An unsupported base returns false with an empty output. Callers then fall back to
            // the untrimmed field text.
            if (UnsupportedVerilogPrefixRegex.Any(prefix => sizeRemovedOffset.StartsWithOrdinal(prefix, ignoreCase: true)))
            {
                uiOffsetTrimmed = string.Empty;
                return false;
            }

            // Text with no recognized prefix, such as "2.5", counts as success and passes through
            // unchanged.
            uiOffsetTrimmed = sizeRemovedOffset;
            return true;
        }

        /// <summary>
        /// Needs scale and offset text that parses, which the earlier validation provides.
        /// Otherwise double.Parse throws.
        /// </summary>
        private static IDeviceParameter DoCreatePagedBitfield(ModuleMemoryMapBitField bitField, PageGroup pageGroup, string uiOffsetTrimmed, string uiScaleTrimmed, BigInteger max, bool isSigned, int width, BigInteger min, BigInteger increment, BigInteger incStart, RangeDataFormatType rangeDataFormatType)
        {
            // A leading sign is allowed, so a negative offset or scale is accepted for signed
            // formats.
            var displayOffset = double.Parse(uiOffsetTrimmed, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture);
            var displayScale = double.Parse(uiScaleTrimmed, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture);

            // The largest display value reachable: max 200 with scale 1 and offset 10 gives 210.
            var displayMax = ((double)max * displayScale) + displayOffset;

            // The display value at the full bit range: width 8 unsigned with scale 0.5 and offset
            // 0 gives 256 × 0.5 = 128. Signed fields use 2 to the power width − 1.
            var absoluteMax = (Math.Pow(2, isSigned ? width - 1 : width) * displayScale) + displayOffset;

            // A scale of 0.5 is not whole, so it takes the decimal or double path even if the
            // offset is whole.
            var isScaleIntegral = displayScale % 1 == 0;
            var isOffsetIntegral = displayOffset % 1 == 0;
            if (!isScaleIntegral || !isOffsetIntegral)
            {
                return CreateNonIntegralTypeBitfield(bitField, pageGroup, absoluteMax, width, min, max, increment, incStart, rangeDataFormatType, displayOffset, displayScale);
            }

            return CreateIntegralTypeBitfield(bitField, pageGroup, isSigned, displayMax, min, max, increment, incStart, displayOffset, displayScale, rangeDataFormatType, width);
        }

        private static IDeviceParameter CreateIntegralTypeBitfield(ModuleMemoryMapBitField bitField, PageGroup pageGroup, bool isSigned, double displayMax, BigInteger min, BigInteger max, BigInteger increment, BigInteger incStart, double displayOffset, double displayScale, RangeDataFormatType rangeDataFormatType, int width)
        {
            // The byte converter is used only for unsigned fields whose display stays within
            // 0..255. The casts are exact because both values are whole here.
            if (!isSigned && displayMax <= byte.MaxValue)
            {
                var byteRangeConverter = new ByteRangeConverter(min, max, increment, incStart, (byte)displayOffset, (byte)displayScale, GetPrefix(bitField.UIPrefix), GetUnit(bitField.UIUnits), rangeDataFormatType);

                return CreateBitField(bitField, width, byteRangeConverter, pageGroup);
            }

            // Signed fields, and unsigned fields displaying above 255, use the BigInteger
            // converter.
            var bigIntRangeConverter = new BigIntegerRangeConverter(width, min, max, increment, incStart, (BigInteger)displayOffset, (BigInteger)displayScale, GetPrefix(bitField.UIPrefix), GetUnit(bitField.UIUnits), rangeDataFormatType);

            return CreateBitField(bitField, width, bigIntRangeConverter, pageGroup);
        }

        private static IDeviceParameter CreateNonIntegralTypeBitfield(ModuleMemoryMapBitField bitField, PageGroup pageGroup, double absoluteMax, int width, BigInteger min, BigInteger max, BigInteger increment, BigInteger incStart, RangeDataFormatType rangeDataFormatType, double displayOffset, double displayScale)
        {
            // Decimal is used while the largest display value fits in decimal. Larger ranges use
            // double.
            if (absoluteMax <= (double)decimal.MaxValue)
            {
                // Scale and offset are parsed again as decimal from the field text, not taken from
                // the doubles, so 0.1 arrives as exactly 0.1.
                var offsetText = TryRemoveVerilogPrefix(bitField.UIOffset, out var offset) ? offset : bitField.UIOffset;
                var scaleText = TryRemoveVerilogPrefix(bitField.UIScale, out var scale) ? scale : bitField.UIScale;
                var decimalRangeConverter = new DecimalRangeConverter(width, min, max, increment, incStart, decimal.Parse(offsetText, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture), decimal.Parse(scaleText, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture), GetPrefix(bitField.UIPrefix), GetUnit(bitField.UIUnits), rangeDataFormatType);

                return CreateBitField(bitField, width, decimalRangeConverter, pageGroup);
            }

            // Beyond the decimal range, the already parsed double scale and offset are used.
            var doubleRangeConverter = new DoubleRangeConverter(width, min, max, increment, incStart, displayOffset, displayScale, GetPrefix(bitField.UIPrefix), GetUnit(bitField.UIUnits), rangeDataFormatType);

            return CreateBitField(bitField, width, doubleRangeConverter, pageGroup);
        }

        /// <summary>
        /// The paged form takes no SWDescription. Both forms use SWDocumentation, falling back to
        /// Documentation when it is blank.
        /// </summary>
        private static IDeviceParameter CreateBitField<TData>(ModuleMemoryMapBitField bitField, int width, IBitConverter<TData> converter, PageGroup pageGroup = null) where TData : IEquatable<TData>
        {
            if (pageGroup == null)
            {
                return new BitField<TData>(
                    bitField.UID,
                    bitField.SWName,
                    bitField.SWDescription,
                    width,
                    ConvertYodaAccess(bitField.Access),
                    ConvertYodaSideEffects(bitField),
                    GetWidget(bitField.UIWidget),
                    converter,
                    string.IsNullOrWhiteSpace(bitField.SWDocumentation) ? bitField.Documentation : bitField.SWDocumentation);
            }

            return new PagedBitField<TData>(
                bitField.UID,
                bitField.SWName,
                width,
                ConvertYodaAccess(bitField.Access),
                ConvertYodaSideEffects(bitField),
                GetWidget(bitField.UIWidget),
                converter,
                pageGroup,
                string.IsNullOrWhiteSpace(bitField.SWDocumentation) ? bitField.Documentation : bitField.SWDocumentation);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "Lowercase is needed for all but first character.")]
        private static Prefixes GetPrefix(string prefix)
        {
            if (string.IsNullOrEmpty(prefix))
            {
                return Prefixes.None;
            }

#pragma warning disable CA1308 // Normalize strings to uppercase - only first letter must be uppercase and the rest lowercase.
            // Case is normalized before the case-sensitive Enum.TryParse: "aBC" becomes "Abc".
            prefix = char.ToUpperInvariant(prefix[0]) + (prefix.Length > 1 ? prefix.Substring(1).ToLowerInvariant() : string.Empty);
#pragma warning restore CA1308 // Normalize strings to uppercase.
            // Any name that matches no member gives None instead of an error.
            if (!Enum.TryParse(prefix, out Prefixes prefixType))
            {
                return Prefixes.None;
            }

            return prefixType;
        }

        private static Units GetUnit(string unit)
        {
            if (string.IsNullOrEmpty(unit))
            {
                return Units.None;
            }

            // Unit text is not normalized, so it must match the member's case. Anything else gives
            // None.
            if (!Enum.TryParse(unit, out Units unitType))
            {
                return Units.None;
            }

            return unitType;
        }
    }
}
