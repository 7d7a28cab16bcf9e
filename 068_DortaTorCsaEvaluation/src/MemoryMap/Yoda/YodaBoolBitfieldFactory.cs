using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Converters;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda;

/// <summary>
/// The Yoda Boolean bitfield factory.
/// </summary>
/// <seealso cref="YodaBaseBitfieldFactory"/>
public class YodaBoolBitfieldFactory : YodaBaseBitfieldFactory
{
    /// <summary>
    /// Initializes a new instance of the <see cref="YodaBoolBitfieldFactory"/> class.
    /// </summary>
    /// <param name="userInterfaceDataType">Type of the user interface data.</param>
    public YodaBoolBitfieldFactory(string userInterfaceDataType)
        : base(userInterfaceDataType)
    {
    }

    #region YodaBaseBitfieldFactory Members

    /// <summary>
    /// Creates the bit field.
    /// </summary>
    /// <param name="bitField">The bit field.</param>
    /// <returns>A device parameter BitField of type bool.</returns>
    public override IDeviceParameter CreateBitField(ModuleMemoryMapBitField bitField)
    {
        ExceptionHelpers.AssertParameterNotNull(bitField, nameof(bitField));

        // Width is converted before validation, so a bad Width string fails inside the converter
        // before ValidateData can report it.
        int width = YodaValueConverter.ConvertYodaValueToDecimal(bitField.Width, "Width");

        this.ValidateData(bitField, width);

        // Polarity matches only the exact, case-sensitive text "ActiveLow". Any other value,
        // including null, gives an active-high converter.
        var converter = new BooleanConverter(bitField.UIPolarity == "ActiveLow");

        // The Documentation element is used when SWDocumentation is blank.
        return new BitField<bool>(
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
    /// <returns>A device parameter PagedBitField of type bool</returns>
    public override IDeviceParameter CreatePagedBitField(ModuleMemoryMapBitField bitField, PageGroup pageGroup)
    {
        ExceptionHelpers.AssertParameterNotNull(bitField, nameof(bitField));
        ExceptionHelpers.AssertParameterNotNull(pageGroup, nameof(pageGroup));

        int width = YodaValueConverter.ConvertYodaValueToDecimal(bitField.Width, "Width");

        this.ValidateData(bitField, width);

        var converter = new BooleanConverter(bitField.UIPolarity == "ActiveLow");

        // The paged overload takes no description argument, so SWDescription is not passed here.
        return new PagedBitField<bool>(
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
    }

    #endregion YodaBaseBitfieldFactory Members
}
