/*
 * Registers the single-tone generator with the host by giving it a display name and a menu label,
 * wrapping a new SingleTone in the single-tone loader control, and recognising its config files.
 */
using System;
using DortaTor.Vector.Common;
using System.Xml;

namespace DortaTor.Vector.Generator.Tones
{
    public class SingleToneFactory : IVectorGeneratorFactory
    {
        public string FriendlyName { get { return "Single Tone Vector Generator"; } }

        public string MenuItemString { get { return "Single Tone"; } }

        public VectorGeneratorControl GenerateControl(IVectorGeneratorParent parent)
        {
            return new DataFileLoader_SingleTone(new SingleTone(), parent);
        }
        public bool ValidXMLConfigFile(XmlReader xml)
        {
            // After MoveToContent the reader sits on the root element, and only an exact,
            // case-sensitive SingleTone name is accepted.
            xml.MoveToContent();
            if (xml.Name == "SingleTone")
                return true;
            return false;
        }
    }
}
