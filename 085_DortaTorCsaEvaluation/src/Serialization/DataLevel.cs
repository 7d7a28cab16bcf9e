using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.Serialization
{
    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Serialization/DeviceParameter.xsd")]
    public enum DataLevel {

        /// <remarks/>
        Software,

        /// <remarks/>
        Device,

        /// <remarks/>
        Default
    }
}
