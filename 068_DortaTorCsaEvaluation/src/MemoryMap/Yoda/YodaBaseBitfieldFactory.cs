using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Converters;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda;

/// <summary>
/// The Yoda Base bitfield factory.
/// </summary>
public abstract class YodaBaseBitfieldFactory
{
    /// <summary>
    /// The user interface data type.
    /// </summary>
    private readonly string userInterfaceDataType;

    /// <summary>
    /// The data warnings.
    /// </summary>
    private readonly List<string> dataWarnings = new();

    /// <summary>
    /// The data errors.
    /// </summary>
    private readonly List<string> dataErrors = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="YodaBaseBitfieldFactory"/> class.
    /// </summary>
    /// <param name="userInterfaceDataType">Type of the user interface data.</param>
    protected YodaBaseBitfieldFactory(string userInterfaceDataType)
    {
        this.userInterfaceDataType = userInterfaceDataType;
    }

    #region Abstract Members

    /// <summary>
    /// Creates the bit field.
    /// </summary>
    /// <param name="bitField">The bit field.</param>
    /// <returns>A device parameter.</returns>
    public abstract IDeviceParameter CreateBitField(ModuleMemoryMapBitField bitField);

    /// <summary>
    /// Creates the paged bit field.
    /// </summary>
    /// <param name="bitField">The bit field.</param>
    /// <param name="pageGroup">The page group.</param>
    /// <returns>A device parameter.</returns>
    public abstract IDeviceParameter CreatePagedBitField(ModuleMemoryMapBitField bitField, PageGroup pageGroup);

    /// <summary>
    /// Do data validation.
    /// </summary>
    /// <param name="bitField">The bit field.</param>
    /// <param name="width">The width.</param>
    protected abstract void DoValidateData(ModuleMemoryMapBitField bitField, int width);

    #endregion Abstract Members

    #region Data Validation Members

    /// <summary>
    /// Gets the UI type the factory supplies.
    /// </summary>
    public string UIType => this.userInterfaceDataType;

    /// <summary>
    /// Gets the data warnings.
    /// </summary>
    public IEnumerable<string> DataWarnings => this.dataWarnings.AsReadOnly();

    /// <summary>
    /// Gets the data errors.
    /// </summary>
    public IEnumerable<string> DataErrors => this.dataErrors.AsReadOnly();

    /// <summary>
    /// Validates the data using the supplied bit field and width.
    /// </summary>
    /// <param name="bitField">The bit field.</param>
    /// <param name="width">The width.</param>
    public void ValidateData(ModuleMemoryMapBitField bitField, int width)
    {
        // The lists are cleared on each call, so DataWarnings and DataErrors describe only the
        // most recent bitfield validated. One factory instance should not validate several
        // bitfields in parallel.
        this.dataWarnings.Clear();
        this.dataErrors.Clear();

        if (bitField is null)
        {
            this.ReportDataError("bitField is missing");
        }
        else
        {
            if (string.IsNullOrWhiteSpace(bitField.UID))
            {
                this.ReportDataError("UID is missing");
            }

            if (string.IsNullOrWhiteSpace(bitField.Name))
            {
                this.ReportDataWarning("Name is missing");
                // The missing name is replaced in the serialized object itself, so later consumers
                // see "Not set" instead of an empty name.
                bitField.Name = "Not set";
            }

            if (string.IsNullOrWhiteSpace(bitField.DefaultValue))
            {
                this.ReportDataError("DefaultValue is missing");
            }

            if (string.IsNullOrWhiteSpace(bitField.UIUIType))
            {
                this.ReportDataWarning("UIUIType is missing");
                // A missing UI type is filled with this factory's UI type, which mutates the input
                // object.
                bitField.UIUIType = this.UIType;
            }

            if (string.IsNullOrWhiteSpace(bitField.Width))
            {
                this.ReportDataError("Width is missing");
            }

            // Subclass checks run only when bitField is not null, and they may add errors that are
            // included in the throw below.
            this.DoValidateData(bitField, width);
        }

        // Warnings never stop creation, but any error raises InvalidDataException listing all
        // errors joined by ", ".
        if (this.dataErrors.Any())
        {
            throw new InvalidDataException(string.Join(", ", this.dataErrors));
        }
    }

    #endregion Data Validation Members

    #region Methods

    /// <summary>
    /// Converts the Yoda access.
    /// </summary>
    /// <param name="yodaAccess">The yoda access.</param>
    /// <returns>Converted Yoda Access.</returns>
    internal static BitAccessMode ConvertYodaAccess(t_bf_access yodaAccess)
    {
        switch (yodaAccess)
        {
            case t_bf_access.RW:
                return BitAccessMode.ReadWrite;

            case t_bf_access.R:
                return BitAccessMode.ReadOnly;

            case t_bf_access.RW1:
                return BitAccessMode.ReadOnlyWriteOnce;

            case t_bf_access.W:
                return BitAccessMode.WriteOnly;

            case t_bf_access.W1:
                return BitAccessMode.WriteOnce;

            // Unrecognised access values fall back to read-write.
            default:
                return BitAccessMode.ReadWrite;
        }
    }

    /// <summary>
    /// Converts the yoda side effects to BitSideEffect enum.
    /// </summary>
    /// <param name="bitField">The serialized bitfield.</param>
    /// <returns><see cref="BitSideEffect"/> value encapsulating all side effect values.</returns>
    internal static BitSideEffect ConvertYodaSideEffects(ModuleMemoryMapBitField bitField)
    {
        BitSideEffect returnValue = BitSideEffect.None;

        bool isVolatile = false;
        // Only text that parses as true sets Volatile. A missing or unparsable value leaves it
        // off.
        if (bool.TryParse(bitField.Volatile, out isVolatile)
            && isVolatile)
        {
            returnValue |= BitSideEffect.Volatile;
        }

        // Each converter contributes its own flags and they are OR-combined, so all side effects
        // coexist in one value.
        returnValue |= YodaSideEffectConverter.ConvertReadSideEffect(bitField.ReadSideEffect)
            | YodaSideEffectConverter.ConvertReadStrobeEffect(bitField.ReadStrobe)
            | YodaSideEffectConverter.ConvertWriteSideEffect(bitField.WriteSideEffect)
            | YodaSideEffectConverter.ConvertWriteStrobeEffect(bitField.WriteStrobe)
            | YodaSideEffectConverter.ConvertInputSideEffect(bitField.InputSideEffect);

        return returnValue;
    }

    /// <summary>
    /// Converts Yoda Data Format to a RangeDataFormatType enumeration.
    /// </summary>
    /// <param name="dataFormat">The data format.</param>
    /// <returns>The range data format type.</returns>
    internal static RangeDataFormatType ConvertUIDataFormat(string dataFormat)
    {
        RangeDataFormatType returnValue;
        // The enum name is tried first. The word "Signed" in any case then maps to two's
        // complement, and anything else, including null, becomes straight binary.
        if (Enum.TryParse(dataFormat, out returnValue))
        {
            return returnValue;
        }

        if (string.Equals(dataFormat, "Signed", StringComparison.OrdinalIgnoreCase))
        {
            return RangeDataFormatType.TwosComplement;
        }

        return RangeDataFormatType.StraightBinary;
    }

    /// <summary>
    /// Gets the widget from serialized widget.
    /// </summary>
    /// <param name="widget">The widget.</param>
    /// <returns>Widget.</returns>
    internal static Widgets GetWidget(string widget)
    {
        // An empty or unknown widget name yields the default widget and never throws.
        if (string.IsNullOrEmpty(widget))
        {
            return Widgets.Default;
        }

        Widgets returnValue;
        if (!Enum.TryParse(widget, out returnValue))
        {
            return Widgets.Default;
        }

        return returnValue;
    }

    /// <summary>
    /// Reports a warning when serializing a bitfield.
    /// </summary>
    /// <param name="warning">The warning.</param>
    protected void ReportDataWarning(string warning)
    {
        this.dataWarnings.Add(warning);
    }

    /// <summary>
    /// Reports an error when serializing a bitfield.
    /// </summary>
    /// <param name="error">The error.</param>
    protected void ReportDataError(string error)
    {
        this.dataErrors.Add(error);
    }

    #endregion Methods
}
