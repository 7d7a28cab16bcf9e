/*
 * Registers the sawtooth generator with the host. Its control is the single-tone loader built
 * around a new Sawtooth, and it accepts config files whose root is Sawtooth.
 */
using DortaTor.Vector.Common;
using System.Xml;

namespace DortaTor.Vector.Generator.Tones
{
    public class SawtoothFactory : IVectorGeneratorFactory
    {
        public string FriendlyName { get { return "Sawtooth Vector Generator"; } }

        public string MenuItemString { get { return "Sawtooth"; } }

        public VectorGeneratorControl GenerateControl(IVectorGeneratorParent parent)
        {
            return new DataFileLoader_SingleTone(new Sawtooth(), parent);
        }
        public bool ValidXMLConfigFile(XmlReader xml)
        {
            // MoveToContent moves past any prolog, so the root element's name is what gets
            // compared, case-sensitively.
            xml.MoveToContent();
            if (xml.Name == "Sawtooth")
                return true;
            return false;
        }
    }
}
