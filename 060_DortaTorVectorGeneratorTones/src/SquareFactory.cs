/*
 * Registers the square-wave generator with the host. The single-tone loader control is reused
 * around a new Square, and only config files rooted at Square are accepted.
 */
using DortaTor.Vector.Common;
using System.Xml;

namespace DortaTor.Vector.Generator.Tones
{
    public class SquareFactory : IVectorGeneratorFactory
    {
        public string FriendlyName { get { return "Square Vector Generator"; } }

        public string MenuItemString { get { return "Square"; } }

        public VectorGeneratorControl GenerateControl(IVectorGeneratorParent parent)
        {
            return new DataFileLoader_SingleTone(new Square(), parent);
        }
        public bool ValidXMLConfigFile(XmlReader xml)
        {
            // Skipping to content makes the check look at the root element's name, and the match
            // is case-sensitive.
            xml.MoveToContent();
            if (xml.Name == "Square")
                return true;
            return false;
        }
    }
}
