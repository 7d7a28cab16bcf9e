using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.Wizard.Loader
{
    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Wizard/Wizard.xsd", IncludeInSchema = false)]
    public enum ItemsChoiceType {

        /// <remarks/>
        AnalysisSettingsWizard,

        /// <remarks/>
        CustomResultsWizard,

        /// <remarks/>
        CustomizableWizard,

        /// <remarks/>
        DataCaptureWizard,

        /// <remarks/>
        FFTResultsWizard,

        /// <remarks/>
        HistogramResultsWizard,

        /// <remarks/>
        WaveformResultsWizard,

        /// <remarks/>
        Wizard,
    }

    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    public enum ResultsWizardAnalysisType {

        /// <remarks/>
        FFT,

        /// <remarks/>
        Waveform,

        /// <remarks/>
        Histogram,

        /// <remarks/>
        Linear,

        /// <remarks/>
        Custom,
    }

    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    public enum WizardNavigationSequenceInfo {

        /// <remarks/>
        Random,

        /// <remarks/>
        Ordered,
    }

    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    public enum StepExpandedPreference {

        /// <remarks/>
        Collapsed,

        /// <remarks/>
        Expanded,
    }

    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    public enum DeviceParameterUnitsOverride {

        /// <remarks/>
        None,

        /// <remarks/>
        Amps,

        /// <remarks/>
        Bits,

        /// <remarks/>
        Bytes,

        /// <remarks/>
        Coulombs,

        /// <remarks/>
        dB,

        /// <remarks/>
        dBFS,

        /// <remarks/>
        dBc,

        /// <remarks/>
        dBV,

        /// <remarks/>
        DegC,

        /// <remarks/>
        DegF,

        /// <remarks/>
        DegK,

        /// <remarks/>
        Degrees,

        /// <remarks/>
        Farads,

        /// <remarks/>
        Grams,

        /// <remarks/>
        Henrys,

        /// <remarks/>
        Hz,

        /// <remarks/>
        Meters,

        /// <remarks/>
        Newtons,

        /// <remarks/>
        Ohms,

        /// <remarks/>
        Radians,

        /// <remarks/>
        Samples,

        /// <remarks/>
        Seconds,

        /// <remarks/>
        Volts,

        /// <remarks/>
        Watts,

        /// <remarks/>
        dBFSPerHz,

        /// <remarks/>
        Codes,

        /// <remarks/>
        Hex,

        /// <remarks/>
        ppm,

        /// <remarks/>
        ppb,

        /// <remarks/>
        ppt,

        /// <remarks/>
        ppq,

        /// <remarks/>
        bps,

        /// <remarks/>
        Bps,

        /// <remarks/>
        Bars,

        /// <remarks/>
        AccelerationGs,

        /// <remarks/>
        Lux,

        /// <remarks/>
        Psi,

        /// <remarks/>
        RelativeHumidity,

        /// <remarks/>
        sps,

        /// <remarks/>
        dBm,

        /// <remarks/>
        dBW,

        /// <remarks/>
        LSB,

        /// <remarks/>
        Percent
    }

    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    public enum DeviceParameterPrefixOverride {

        /// <remarks/>
        Auto,

        /// <remarks/>
        None,

        /// <remarks/>
        Yocto,

        /// <remarks/>
        Zepto,

        /// <remarks/>
        Atto,

        /// <remarks/>
        Femto,

        /// <remarks/>
        Pico,

        /// <remarks/>
        Nano,

        /// <remarks/>
        Micro,

        /// <remarks/>
        Milli,

        /// <remarks/>
        Centi,

        /// <remarks/>
        Deci,

        /// <remarks/>
        Deca,

        /// <remarks/>
        Hecto,

        /// <remarks/>
        Kilo,

        /// <remarks/>
        Mega,

        /// <remarks/>
        Giga,

        /// <remarks/>
        Tera,

        /// <remarks/>
        Peta,

        /// <remarks/>
        Exa,

        /// <remarks/>
        Zetta,

        /// <remarks/>
        Yotta
    }

    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    public enum DeviceParameterWidgetOverride {

        /// <remarks/>
        None,

        /// <remarks/>
        CheckBox,

        /// <remarks/>
        Button,

        /// <remarks/>
        DropDownListBox,

        /// <remarks/>
        RadioButton,

        /// <remarks/>
        TextBox,

        /// <remarks/>
        Slider,

        /// <remarks/>
        NumericUpDown,

        /// <remarks/>
        Knob,

        /// <remarks/>
        FrequencyTextBox,

        /// <remarks/>
        bpsTextBox,

        /// <remarks/>
        BpsTextBox,

        /// <remarks/>
        EngineeringTextBox,

        /// <remarks/>
        HexTextBox,

        /// <remarks/>
        FileSelect,

        /// <remarks/>
        FolderSelect,

        /// <remarks/>
        AceZipSelect,

        /// <remarks/>
        Angle,

        /// <remarks/>
        TextBlock,

        /// <remarks/>
        Expression,

        /// <remarks/>
        RangeInput,

        /// <remarks/>
        WrappedTextBlock,

        /// <remarks/>
        WrappedTextBox,

        /// <remarks/>
        EngineeringNumericUpDown,

        /// <remarks/>
        ToggleSwitch,

        /// <remarks/>
        EngineeringTextBlock,

        /// <remarks/>
        TransactionButton
    }
}
