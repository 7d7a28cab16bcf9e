using System.IO;
using DortaTor.Csa;

namespace DeviceViewDesigner.Communication
{
    /// <summary>
    /// The XML message a host sends to ask for windows, showing windows, saving or setting the
    /// device.
    /// </summary>
    public class WindowHandleRequest
    {
        public WindowHandleRequest(WindowSetEnum windowset, string filePath, string extensionId)
        {
            // An empty extension id is rejected, though the reported argument name is
            // "objectnodePath".
            extensionId.AssertNotNullOrEmpty("objectnodePath");

            // An empty path is allowed and stored as an empty string; a given path must name an
            // existing file.
            if (!string.IsNullOrEmpty(filePath))
            {
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException($"File {filePath} does not exist.", filePath);
                }
            }

            WindowSet = windowset;
            ExtensionId = extensionId;
            FilePath = filePath ?? string.Empty;
        }

        /// <summary>
        /// Needed by XML deserialization, which skips the checks above.
        /// </summary>
        public WindowHandleRequest()
        {
        }

        public WindowSetEnum WindowSet { get; set; }

        public string ExtensionId { get; set; }

        public string FilePath { get; set; }

        public static WindowHandleRequest Deserialize(string xml)
        {
            xml.AssertNotNullOrEmpty(nameof(xml));
            return xml.DeserializeFromXmlString<WindowHandleRequest>();
        }

        public string Serialize()
        {
            string xml = this.SerializeToXmlString();

            // Removes characters from XML string 
            // Replace methods are run in the order that strings are passed into split below
            // seperate each char you wish to remove with a "," and wrap each in ""
            "\r,\n,\t".Split(',').ForEach(c =>
            {
                xml = xml.Replace(c, string.Empty);
            });

            // Line breaks and tabs are stripped so the trailing newline alone marks where one
            // message ends.
            return $"{xml}\n";
        }
    }
}
