using System.Xml.Serialization;

namespace DortaTor.Csa.Scripting
{
    /// <summary>
    ///     Extension configuration information for a script runner.
    /// </summary>
    [XmlRoot(ElementName = "ScriptRunnerProperties", Namespace = "DortaTor/Csa/Scripting/ScriptRunnerConfiguration.xsd", IsNullable = false)]
    public class ScriptRunnerExtensionConfiguration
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
