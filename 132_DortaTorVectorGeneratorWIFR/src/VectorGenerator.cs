using System;
using System.Windows.Forms;
using System.Xml;
using System.Security;
using DortaTor.Vector.Common;
using DortaTor.Vector.AdvancedVectorGenerator;
using DortaTor.Vector.AdvancedVectorGenerator.WIFR;

namespace DortaTor.Vector.Generator.WIFR
{
    public class VectorGenerator : IVectorGeneratorFactory
    {
        public string FriendlyName { get { return "Wireless Infrastructure Vector Generator"; } }
        public string MenuItemString { get { return "Wireless Infrastructure"; } }

        public VectorGeneratorControl GenerateControl(IVectorGeneratorParent parent)
        {
            return new VectorGeneratorUI_WIFR(parent);
        }

        public bool ValidXMLConfigFile(XmlReader xml)
        {
            // MoveToContent skips the declaration, comments and whitespace so the check sees the
            // root element; a reader already past content stays where it is.
            xml.MoveToContent();
            // Both the root name and the Type attribute must match exactly, case included; a
            // missing attribute gives null and fails.
            if (xml.Name == "RALDAREN_Comms" && xml.GetAttribute("Type") == "WIFR")
                return true;
            return false;
        }
    }
}
