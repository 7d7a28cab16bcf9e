using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.Toolbar
{
    /// <summary>
    /// Some commonly sequences used by the main view toolbar.
    /// </summary>
    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Toolbar/DeviceViewToolbarDefinition.xsd")]
    public enum ToolbarSequenceId {
        ApplySettings,
        ReadSettings,
        Reset,
        DiffSettings,
        SetToSoftwareDefaults,
        NavigateToChipAndMemoryMap,
        CheckState,
        AutoApply
    }
}
