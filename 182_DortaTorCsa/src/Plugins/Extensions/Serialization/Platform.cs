using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace DortaTor.Csa.Plugins.Extensions.Serialization
{
    [GeneratedCode("xsd", "4.6.1055.0")]
    [Serializable()]
    [XmlType(Namespace = "DortaTor/Csa/Plugins/Extensions/Extensions.xsd")]
    public enum Platform
    {
        x86,
        x64
    }
}
