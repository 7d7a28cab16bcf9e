namespace DortaTor.Csa.Plugins.Extensions.Serialization
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// The configuration section of an extension.
    /// </summary>
    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "DortaTor/Csa/Plugins/Extensions/Extensions.xsd")]
    [XmlRoot("Configuration", Namespace = "DortaTor/Csa/Plugins/Extensions/Extensions.xsd", IsNullable = false)]
    public class ExtensionConfigurationProperties
    {
        /// <summary>
        /// Gets or sets the configuration content.
        /// </summary>
        [XmlAnyElement]
        public XElement Any { get; set; }

        /// <summary>
        /// Gets or sets the schema of the configuration content.
        /// </summary>
        [XmlAttribute]
        public string Schema { get; set; }
    }

    /// <summary>
    /// A native extension of a plugin.
    /// </summary>
    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "DortaTor/Csa/Plugins/Extensions/Extensions.xsd")]
    public class NativeExtensionProperties
    {
        /// <summary>
        /// Gets or sets the file name of the native library.
        /// </summary>
        [XmlAttribute]
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the platform of the native library.
        /// </summary>
        [XmlAttribute]
        public Platform Platform { get; set; }
    }

    /// <summary>
    /// An extension of a plugin.
    /// </summary>
    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "DortaTor/Csa/Plugins/Extensions/Extensions.xsd")]
    public class ExtensionProperties
    {
        /// <summary>
        /// Gets or sets the configuration of the extension.
        /// </summary>
        public ExtensionConfigurationProperties Configuration { get; set; }

        /// <summary>
        /// Gets or sets the id of the extension.
        /// </summary>
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the service provided by the extension.
        /// </summary>
        [XmlAttribute]
        public string Service { get; set; }

        /// <summary>
        /// Gets or sets the implementation of the extension.
        /// </summary>
        [XmlAttribute]
        public string Implementation { get; set; }
    }

    /// <summary>
    /// The extensions description of a plugin.
    /// </summary>
    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "DortaTor/Csa/Plugins/Extensions/Extensions.xsd")]
    [XmlRoot("Plugin", Namespace = "DortaTor/Csa/Plugins/Extensions/Extensions.xsd", IsNullable = false)]
    public class PluginExtensionsLoader
    {
        /// <summary>
        /// Gets or sets the extensions of the plugin.
        /// </summary>
        [XmlArrayItem("Extension", IsNullable = false)]
        public ExtensionProperties[] Extensions { get; set; }

        /// <summary>
        /// Gets or sets the native extensions of the plugin.
        /// </summary>
        [XmlArrayItem("NativeExtension", IsNullable = false)]
        public NativeExtensionProperties[] NativeExtensions { get; set; }
    }
}
