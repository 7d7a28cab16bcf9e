using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using DortaTor.Csa.ThreadSafe;
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Defines the interface requirements for an evaluation parameter. Note that
    /// this is NOT the same as the more-common <see cref="IDeviceParameter{TData}"/> variant
    /// </summary>
    public interface IDeviceParameter : IAccessControlledResource
    {
        event EventHandler<DeviceDataChangedEventArgs> DataChanged;

        string UniqueId { get; }
        string Name { get; }
        string Description { get; }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods", Justification = "This naming choice is appropriate for our design.")]
        object Data { get; }
        Type DataType { get; }
        Widgets Widget { get; }
        IValidator Validator { get; }

        bool IsReadOnly { get; }
        bool IsDirty { get; }
        object GetData(DeviceDataLevel level);

        void SetToDefault();
    }
}

namespace DortaTor.Csa.Evaluation.Devices
{
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd")]
    public enum ParameterType
    {
        String,
        Boolean,
        Byte,
        Decimal,
        Double,
        Short,
        Integer,
        Long,
        Float,
        SByte,
        UShort,
        UInteger,
        ULong,
        BigInteger
    };

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd")]
    public enum WidgetInfo
    {
        Angle, None, CheckBox, Button, DropDownListBox,
        RadioButton, TextBox, Slider, NumericUpDown, Knob, FrequencyTextBox, bpsTextBox, BpsTextBox, EngineeringTextBox,
        HexTextBox, FileSelect, FolderSelect, AceZipSelect, TextBlock, Expression, RangeInput,
        WrappedTextBlock, WrappedTextBox, EngineeringNumericUpDown, ToggleSwitch, EngineeringTextBlock, TransactionButton
    };
}
