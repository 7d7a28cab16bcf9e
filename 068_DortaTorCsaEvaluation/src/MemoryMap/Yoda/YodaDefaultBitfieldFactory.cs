using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Converters;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda;

/// <summary>
/// The Yoda default bitfield factory.
/// </summary>
/// <seealso cref="YodaBaseBitfieldFactory"/>
public class YodaDefaultBitfieldFactory : YodaBaseBitfieldFactory
{
    /// <summary>
    /// The default bit converter.
    /// </summary>
    private static readonly DefaultBitConverter DefaultBitConverter = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="YodaDefaultBitfieldFactory"/> class.
    /// </summary>
    /// <param name="userInterfaceDataType">Type of the user interface data.</param>
    public YodaDefaultBitfieldFactory(string userInterfaceDataType)
        : base(userInterfaceDataType)
    {
    }

    #region YodaBaseBitfieldFactory Members

    /// <summary>
    /// Creates the bit field.
    /// </summary>
    /// <param name="bitField">The bit field.</param>
    /// <returns>A device parameter BitField of type BigInteger.</returns>
    public override IDeviceParameter CreateBitField(ModuleMemoryMapBitField bitField)
    {
        ExceptionHelpers.AssertParameterNotNull(bitField, nameof(bitField));

        // This factory does not call ValidateData, so its warnings and errors are neither
        // collected nor thrown for default bitfields.
        int width = YodaValueConverter.ConvertYodaValueToDecimal(bitField.Width, "Width");

        // The shared static converter is reused for every field this factory creates.
        return new BitField<BigInteger>(
            bitField.UID,
            bitField.SWName,
            bitField.SWDescription,
            width,
            ConvertYodaAccess(bitField.Access),
            ConvertYodaSideEffects(bitField),
            GetWidget(bitField.UIWidget),
            DefaultBitConverter,
            string.IsNullOrWhiteSpace(bitField.SWDocumentation) ? bitField.Documentation : bitField.SWDocumentation);
    }

    /// <summary>
    /// Creates the paged bit field.
    /// </summary>
    /// <param name="bitField">The bit field.</param>
    /// <param name="pageGroup">The page group.</param>
    /// <returns>A device parameter PagedBitField of type BigInteger</returns>
    public override IDeviceParameter CreatePagedBitField(ModuleMemoryMapBitField bitField, PageGroup pageGroup)
    {
        ExceptionHelpers.AssertParameterNotNull(bitField, nameof(bitField));
        ExceptionHelpers.AssertParameterNotNull(pageGroup, nameof(pageGroup));

        int width = YodaValueConverter.ConvertYodaValueToDecimal(bitField.Width, "Width");

        // Like CreateBitField, this skips ValidateData. The paged overload also takes no
        // description.
        return new PagedBitField<BigInteger>(
            bitField.UID,
            bitField.SWName,
            width,
            ConvertYodaAccess(bitField.Access),
            ConvertYodaSideEffects(bitField),
            GetWidget(bitField.UIWidget),
            DefaultBitConverter,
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
