/*
 * A list of Package that XmlSerializer writes and reads under the root element "Packages".
 * Serialize writes the list to a file under the provider's configuration path, overwriting any
 * existing file, and returns the file's text; the file stays on disk. Deserialize parses XML text,
 * or the rest of a StreamReader, back into a Packages list.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using DortaTor.Csa.App.Manage.Plugins.DataProvider;

namespace DortaTor.Csa.App.Manage.Plugins
{
    [XmlRoot("Packages")]
    public sealed class Packages : List<Package>
    {
        public static string Serialize(Packages packages, string fileName = "temp.xml")
        {
            // The path is plain string concatenation, so the configuration path must end with a
            // separator for the file to land inside that folder.
            var fullPathToFile = NuGetPackagesDataProvider.NuGetConfigurationPath + fileName;
            using (Stream stream = new FileStream(fullPathToFile, FileMode.Create))
            {
                var xmlSerializer = new XmlSerializer(typeof(Packages));
                xmlSerializer.Serialize(stream, packages);
                stream.Close();
            }

            return File.ReadAllText(fullPathToFile);
        }

        public static Packages Deserialize(StreamReader xmlStreamReader)
        {
            return Deserialize(xmlStreamReader.ReadToEnd());
        }

        public static Packages Deserialize(string xml)
        {
            // The text is encoded as UTF-8, so non-ASCII characters are preserved before parsing.
            using (var textMemoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                var xmlSerializer = new XmlSerializer(typeof(Packages));
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (var xmlReader = XmlReader.Create(new StreamReader(textMemoryStream), readerSettings))
                {
                    return (Packages)xmlSerializer.Deserialize(xmlReader);
                }
            }
        }
    }
}
