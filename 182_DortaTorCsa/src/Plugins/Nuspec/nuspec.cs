/*
 * These classes map a nuspec document for XmlSerializer in the 2013/05 nuspec namespace. The
 * package root holds the metadata and the list of files. The metadata fields stay as plain
 * strings. Dependencies come as one mixed array that holds plain dependency entries and dependency
 * groups side by side.
 */
namespace DortaTor.Csa.Plugins.Nuspec
{
    using System.Xml.Serialization;

    // The nuspec elements that the plug-in loader reads, in the form of the classes beside them
    // (nuspec.v3.cs).

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd", IsNullable=false)]
    public partial class package {

        /// <summary>
        /// Maps the metadata child element of the package root.
        /// </summary>
        public packageMetadata metadata { get; set; }

        /// <summary>
        /// Each file element inside the files wrapper becomes one array entry, and a null entry is
        /// not written.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("file", IsNullable=false)]
        public packageFile[] files { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd")]
    public partial class packageMetadata {

        public string id { get; set; }

        /// <summary>
        /// Kept as the raw version text; nothing here parses it.
        /// </summary>
        public string version { get; set; }

        public string title { get; set; }

        public string authors { get; set; }

        public string description { get; set; }

        public string releaseNotes { get; set; }

        public string copyright { get; set; }

        /// <summary>
        /// Holds the whole tag text in one string; splitting it into words is left to its readers.
        /// </summary>
        public string tags { get; set; }

        /// <summary>
        /// Stays null when the nuspec has no dependencies element.
        /// </summary>
        public packageMetadataDependencies dependencies { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd")]
    public partial class packageMetadataDependencies {

        /// <summary>Either plain dependencies or groups of them.</summary>
        [System.Xml.Serialization.XmlElementAttribute("dependency", typeof(dependency))]
        [System.Xml.Serialization.XmlElementAttribute("group", typeof(dependencyGroup))]
        public object[] Items { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd")]
    public partial class dependency {

        /// <summary>
        /// The id and version are read from attributes of the dependency element, not from child
        /// elements.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id { get; set; }

        /// <summary>
        /// Holds a version or a range as text, for example [1.0,2.0).
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version { get; set; }
    }
}
