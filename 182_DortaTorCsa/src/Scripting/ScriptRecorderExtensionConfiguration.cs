using System.Xml.Serialization;

namespace DortaTor.Csa.Scripting
{
    /// <summary>
    ///     Extension configuration information for a script recorder.
    /// </summary>
    [XmlRoot(ElementName = "ScriptRecorderProperties", Namespace = "DortaTor/Csa/Scripting/ScriptRecorderConfiguration.xsd", IsNullable = false)]
    public class ScriptRecorderExtensionConfiguration
    {
        /// <summary>
        ///     Gets or sets the language of the script.
        /// </summary>
        [XmlAttribute("ScriptLanguage")]
        public string ScriptLanguage { get; set; }
        /// <summary>
        ///     Gets or sets a collection of acceptable file extensions this script can specify.
        /// </summary>
        [XmlArray("FileExtensions")]
        [XmlArrayItem("FileExt")]
        public string[] FileExtensions { get; set; }
    }
}
