/*
 * Registers the multi-tone generator with the host by giving it a display name and a menu label,
 * building its control around a new MultiTone, and recognising its config files.
 */
using DortaTor.Vector.Common;
using System.Xml;

namespace DortaTor.Vector.Generator.Tones
{
    public class MultitoneFactory : IVectorGeneratorFactory
    {
        public string FriendlyName { get { return "MultiTone Vector Generator"; } }

        public string MenuItemString { get { return "Multi-Tone"; } }

        public VectorGeneratorControl GenerateControl(IVectorGeneratorParent parent)
        {
            return new DataFileLoader_MultiTone(new MultiTone(),parent);
        }
        public bool ValidXMLConfigFile(XmlReader xml)
        {
            // MoveToContent skips any declaration, comments and whitespace, so only the root
            // element's name is compared, and the comparison is case-sensitive.
            xml.MoveToContent();
            if (xml.Name == "MultiTone")
                return true;
            return false;
        }
    }
}
