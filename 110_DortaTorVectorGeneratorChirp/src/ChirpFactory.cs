/*
 * Exposes the Chirp generator to a host through display names, a control pairing a new Chirp with
 * its loader, and a root-element check on XML config files.
 */
using System.Xml;

using DortaTor.Vector.Common;

namespace DortaTor.Vector.Generator.Chirp
{
    public class ChirpFactory : IVectorGeneratorFactory
    {
        public string FriendlyName
        {
            get { return ("Chirp Vector Generator"); }
        }

        public string MenuItemString
        {
            get { return ("Chirp"); }
        }

        public VectorGeneratorControl GenerateControl(IVectorGeneratorParent parent)
        {
            // Each call builds a fresh Chirp, so separate controls don't share generator state.
            return new DataFileLoader_Chirp(new Chirp(), parent);
        }

        public bool ValidXMLConfigFile(XmlReader xml)
        {
            // Skips the declaration, whitespace and comments so the name test sees the first
            // content element; the match is case-sensitive.
            xml.MoveToContent();

            if (xml.Name == "Chirp")
            {
                return true;
            }
            return false;
        }
    }
}
