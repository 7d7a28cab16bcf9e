/*
 * Builds integer-valued enumeration bit fields, plain or paged, from serialized memory-map
 * bitfield records. Each create method parses the width, then runs the base ValidateData, which
 * calls DoValidateData here and throws InvalidDataException once any error is collected. Next it
 * turns every element not named "RESERVED" into one or more EnumerationElement<int> entries for an
 * EnumerationConverter. DoValidateData can write generated names back into elements, so validation
 * must run before the conversion loop reads SWName.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Converters;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda;

/// <summary>
/// The Yoda enumeration bitfield factory.
/// </summary>
/// <seealso cref="YodaBaseBitfieldFactory"/>
public class YodaEnumBitfieldFactory : YodaBaseBitfieldFactory
{
    /// <summary>
    /// Initializes a new instance of the <see cref="YodaEnumBitfieldFactory"/> class.
    /// </summary>
    /// <param name="userInterfaceDataType">Type of the user interface data.</param>
    public YodaEnumBitfieldFactory(string userInterfaceDataType)
        : base(userInterfaceDataType)
    {
    }

    #region YodaBaseBitfieldFactory Members

    /// <summary>
    /// Creates the bit field.
    /// </summary>
    /// <param name="bitField">The bit field.</param>
    /// <returns>A BitField&lt;int&gt;</returns>
    public override IDeviceParameter CreateBitField(ModuleMemoryMapBitField bitField)
    {
        ExceptionHelpers.AssertParameterNotNull(bitField, nameof(bitField));

        int width = YodaValueConverter.ConvertYodaValueToDecimal(bitField.Width, "Width");

        // Any error collected here, including one from DoValidateData, ends the call with an
        // exception, so the loop below only sees values that parsed and fit the width.
        this.ValidateData(bitField, width);

        var enumerations = new List<EnumerationElement<int>>();

        // With no elements at all, the converter is built from an empty list.
        if (bitField.EnumElements != null)
        {
            foreach (var enumElement in bitField.EnumElements)
            {
                // The comparison is ordinal, so only this exact spelling is skipped, and a
                // reserved element adds no entry to the converter.
                if (enumElement.SWName != "RESERVED")
                {
                    string? enumDisplayName = enumElement.SWName;
                    // An element with neither name nor description usually has a "Value=N" name by
                    // now, set by DoValidateData.
                    if (string.IsNullOrWhiteSpace(enumDisplayName))
                    {
                        enumDisplayName = enumElement.SWDescription;
                    }

                    // A single element can add several entries here when its value is a range.
                    ConvertYodaBitfieldEnumValue(enumElement, enumDisplayName!, enumerations);
                }
            }
        }

        var converter = new EnumerationConverter(enumerations);

        return new BitField<int>(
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

    /// <summary>
    /// Creates the paged bit field.
    /// </summary>
    /// <param name="bitField">The bit field.</param>
    /// <param name="pageGroup">The page group.</param>
    /// <returns>A PagedBitField&lt;int&gt;</returns>
    public override IDeviceParameter CreatePagedBitField(ModuleMemoryMapBitField bitField, PageGroup pageGroup)
    {
        ExceptionHelpers.AssertParameterNotNull(bitField, nameof(bitField));
        ExceptionHelpers.AssertParameterNotNull(pageGroup, nameof(pageGroup));

        int width = YodaValueConverter.ConvertYodaValueToDecimal(bitField.Width, "Width");

        // This follows the same steps as CreateBitField; the paged field takes the page group and
        // no separate description argument.
        this.ValidateData(bitField, width);

        var enumerations = new List<EnumerationElement<int>>();

        if (bitField.EnumElements != null)
        {
            foreach (var enumElement in bitField.EnumElements)
            {
                if (enumElement.SWName != "RESERVED")
                {
                    string? enumDisplayName = enumElement.SWName;
                    if (string.IsNullOrWhiteSpace(enumDisplayName))
                    {
                        enumDisplayName = enumElement.SWDescription;
                    }

                    ConvertYodaBitfieldEnumValue(enumElement, enumDisplayName!, enumerations);
                }
            }
        }

        // This converter is built the same way as the one for the plain bit field.
        var converter = new EnumerationConverter(enumerations);

        return new PagedBitField<int>(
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

    /// <summary>
    /// Do data validation.
    /// </summary>
    /// <param name="bitField">The bit field.</param>
    /// <param name="width">The width.</param>
    protected override void DoValidateData(ModuleMemoryMapBitField bitField, int width)
    {
        // Every GenerateUID call in this validation pass shares this dictionary.
        var usedNames = new Dictionary<string, int>();

        // Missing elements only raise a warning, so such a field is still created, with an empty
        // converter.
        if (bitField.EnumElements == null || bitField.EnumElements.Length == 0)
        {
            this.ReportDataWarning("BitField is an Enumeration but there are no EnumElements");
            return;
        }

        // This is the largest value that fits in width bits. For example, width 3 gives 7. A shift
        // count of 32 or more wraps in C#, so widths of 31 or more use int.MaxValue instead.
        int maxWidth = width >= 31 ? int.MaxValue : (1 << width) - 1;
        foreach (var enumElement in bitField.EnumElements)
        {
            string? swName = enumElement.SWName;

            if (string.IsNullOrWhiteSpace(swName))
            {
                swName = enumElement.SWDescription;
            }

            // A range such as "2-5" is split, and each end is checked on its own; a single value
            // gives one part.
            foreach (var value in enumElement.Value.Split('-'))
            {
                int intValue = 0;
                if (value.TryParseNumber(ref intValue))
                {
                    // For example, an element with no SWName or SWDescription and the value "3" is
                    // named from "Value=3", and that name is saved back into the element for the
                    // create methods to use.
                    if (string.IsNullOrWhiteSpace(swName))
                    {
                        swName = StringExtensions.FormatCurrent("Value={0}", intValue);
                        swName = UIDHelper.GenerateUID(usedNames, swName);
                        enumElement.SWName = swName;

                        this.ReportDataWarning(StringExtensions.FormatCurrent("EnumElement {0} has no SWName or SWDescription", enumElement.Name));
                    }

                    // Only the upper bound is checked. With width 3, maxWidth is 7, so the value 8
                    // is reported as an error.
                    if (intValue > maxWidth)
                    {
                        this.ReportDataError(StringExtensions.FormatCurrent("EnumElement {0} has value that's too large", swName));
                    }
                }
                else
                {
                    // A value that fails to parse always adds an error, so ValidateData throws;
                    // the element name only labels the message.
                    if (string.IsNullOrWhiteSpace(swName))
                    {
                        swName = enumElement.Name;
                        this.ReportDataWarning(StringExtensions.FormatCurrent("EnumElement {0} has no SWName or SWDescription", enumElement.Name));
                    }

                    this.ReportDataError(StringExtensions.FormatCurrent("EnumElement {0} value could not be parsed", swName));
                }
            }
        }
    }

    #endregion YodaBaseBitfieldFactory Members

    #region Methods

    /// <summary>
    /// Converts the bitfield enumeration value to an IEnumerationElement.
    /// </summary>
    /// <param name="yodaEnumElement">The yoda enum element.</param>
    /// <param name="displayName">Display name of the value.</param>
    /// <param name="raidenEnumElements">The converted enum values.</param>
    private static void ConvertYodaBitfieldEnumValue(ModuleMemoryMapBitFieldEnumElement yodaEnumElement, string displayName, List<EnumerationElement<int>> raidenEnumElements)
    {
        string value = yodaEnumElement.Value;

        // For "2-5" the range branch adds four entries, 2 through 5, all with the same display
        // name; if the low end is larger than the high end, the loop adds nothing.
        var range = value.Split('-');
        string parameterName = yodaEnumElement.FormatIdentifier() + ".Value";

        if (range.Length > 1)
        {
            int valueLow = YodaValueConverter.ConvertYodaValueToDecimal(range[0], parameterName);
            int valueHigh = YodaValueConverter.ConvertYodaValueToDecimal(range[1], parameterName);

            for (int i = valueLow; i <= valueHigh; i++)
            {
                raidenEnumElements.Add(new EnumerationElement<int>(displayName, i));
            }
        }
        else
        {
            // A value with no dash gives one entry.
            int valueNumber = YodaValueConverter.ConvertYodaValueToDecimal(value, parameterName);
            var enumElement = new EnumerationElement<int>(displayName, valueNumber);

            raidenEnumElements.Add(enumElement);
        }
    }

    #endregion Methods
}
