using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.Wizard.Loader
{
    [GeneratedCode("xsd", "4.0.30319.17929")]
    [Serializable]
    [XmlType(Namespace = "DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    public enum DeviceParameterWidgetOverrideInfo
    {
        None,
        CheckBox,
        Button,
        DropDownListBox,
        RadioButton,
        TextBox,
        Slider,
        NumericUpDown,
        Knob,
        FrequencyTextBox,
        bpsTextBox,
        BpsTextBox,
        HexTextBox,
        FileSelect,
        Angle
    }
}
