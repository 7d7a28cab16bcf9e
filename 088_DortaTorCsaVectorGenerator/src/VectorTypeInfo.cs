using System.Xml.Serialization;
using DortaTor.Csa.Evaluation;

namespace DortaTor.Csa.VectorGenerator
{
    /// <summary>
    /// Stores vector meta data loaded from serialized files.
    /// </summary>
    [XmlType(TypeName="VectorInfo", Namespace="DortaTor/Csa/VectorGenerator/VectorRepository.xsd")]
    public class VectorTypeInfo : IComponentInfo
    {
        /// <summary>
        /// Initializes a new instance of the VectorTypeInfo class.
        /// </summary>
        public VectorTypeInfo()
        {
            // These defaults stay when the XML omits Name. ComponentId and IsInstalled are not
            // serialized, and the repository sets them after deserialization.
            IsInstalled = false;
            Name = "unknown vector";
            ComponentId = "unknown";
            Description = string.Empty;
        }

        /// <summary>
        /// Gets or sets vector's ComponentId attribute.
        /// </summary>
        [XmlIgnore]
        public string ComponentId { get; set; }

        /// <summary>
        /// Gets or sets vector meta data description.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets vector meta data IsInstalled attribute.
        /// </summary>
        [XmlIgnore]
        public bool IsInstalled { get; set; }

        /// <summary>
        /// Gets or sets vector meta data Name attribute.
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }
    }
}
