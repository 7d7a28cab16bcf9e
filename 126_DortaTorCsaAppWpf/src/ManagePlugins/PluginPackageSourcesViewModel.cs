namespace DortaTor.Csa.App.Wpf.ManagePlugins
{
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// This class is a deserialized xml file which has plugin package sources.
    /// </summary>
    [XmlRoot("PluginPackageSources")]
    public class PluginPackageSourcesViewModel : ObservableCollection<PluginPackageSourceViewModel>
    {
        /// <summary>
        /// The xml file name.
        /// </summary>
        private const string XmlFileName = "PluginPackageSources.xml";

        /// <summary>
        /// Gets the serialization path.
        /// </summary>
        private static string SerializationPath
        {
            get
            {
                // CreateDirectory makes the configuration folder if it is missing, and its
                // FullName has no trailing separator, so the file name relies on
                // ConfigurationRootPath; for example a folder "C:\cfg" gives
                // "C:\cfgPluginPackageSources.xml".
                return Directory.CreateDirectory(PluginManager.ConfigurationRootPath).FullName + XmlFileName;
            }
        }

        /// <summary>
        /// Deserializes the specified XML path.
        /// </summary>
        /// <returns>Deserialized object.</returns>
        public static PluginPackageSourcesViewModel Deserialize()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(PluginPackageSourcesViewModel));
            // A missing file throws FileNotFoundException, which ActivePluginRepositoryPath relies
            // on to detect a new installation.
            using (StreamReader reader = new StreamReader(SerializationPath))
            using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return (PluginPackageSourcesViewModel)xmlSerializer.Deserialize(xmlReader);
            }
        }

        /// <summary>
        /// Serializes the specified int.
        /// </summary>
        /// <param name="sources">Sources to serialize.</param>
        public static void Serialize(PluginPackageSourcesViewModel sources)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(PluginPackageSourcesViewModel));
            // StreamWriter replaces the whole file, so every source must be in the collection
            // passed in.
            using (TextWriter writer = new StreamWriter(SerializationPath))
            {
                xmlSerializer.Serialize(writer, sources);
            }
        }
    }
}
