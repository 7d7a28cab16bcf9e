namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    // Types of the Yoda module schema that the generated classes of MemoryMap.cs, YodaData.cs and DocSets.cs name.
    // The memory map is built from registers and bit fields only: these carry what a module file holds elsewhere.

    /// <summary>
    /// An element of the module file that has a unique id.
    /// </summary>
    public interface IUIDProvider
    {
        string UID { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "")]
    public enum t_bool
    {
        False,
        True,
    }

    /// <summary>
    /// Bit field access: read-write, read, read-write once, write, write once.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "")]
    public enum t_bf_access
    {
        RW,
        R,
        RW1,
        W,
        W1,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class InstanceRef2
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DocSetsSet1
    {
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any { get; set; }

        public DocSetsSet1 ShallowCopy() => (DocSetsSet1)this.MemberwiseClone();
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DocSetsSet2
    {
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any { get; set; }

        public DocSetsSet2 ShallowCopy() => (DocSetsSet2)this.MemberwiseClone();
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DocSetsSet3
    {
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any { get; set; }

        public DocSetsSet3 ShallowCopy() => (DocSetsSet3)this.MemberwiseClone();
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ModuleYoda
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version { get; set; }

        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ModuleErrorClass
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ModuleMemoryMapMemoryRegions
    {
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ModuleInstanceParameterOverride
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    // The page items of the page selector file (&lt;name&gt;.pag.xml), beside the PagedItem base in PageSelectors.cs.

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/MemoryMap/Yoda/Serialization/PageSelectors.xsd")]
    public class ExclusivePagedItem : PagedItem
    {
        /// <summary>
        /// Gets or sets the value that the selector field takes to select the page.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/MemoryMap/Yoda/Serialization/PageSelectors.xsd")]
    public class FlagSingleFieldPagedItem : PagedItem
    {
        /// <summary>
        /// Gets or sets the bit of the selector field that flags the page.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Offset { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/MemoryMap/Yoda/Serialization/PageSelectors.xsd")]
    public class FlagMultiFieldPagedItem : PagedItem
    {
        /// <summary>
        /// Gets or sets the unique id of the bit field that flags the page.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BitFieldId { get; set; }
    }
}
