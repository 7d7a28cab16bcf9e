using System.Xml.Serialization;

namespace DortaTor.Csa.Scripting
{
    /// <summary>
    /// Configuration properties of a script generator extension
    /// </summary>
    [XmlRoot(ElementName = "ScriptGenertaorProperties", Namespace = "DortaTor/Csa/Scripting/ScriptGeneratorConfiguration.xsd", IsNullable = false)]
    public class ScriptGeneratorExtensionConfiguration
    {
        /// <summary>
        /// Associated script language for the IScriptGenerator
        /// </summary>
        [XmlAttribute("ScriptLanguage")]
        public string ScriptLanguage { get; set; }

        /// <summary>
        /// Associated file extension for the IScriptGenerator
        /// </summary>
        [XmlArray("FileExtensions")]
        [XmlArrayItem("FileExt")]
        public string[] FileExtensions { get; set; }
    }
}
