/*
 * Plugs a point-to-point vector generator into the host: it supplies menu and display strings,
 * builds a fresh UI control bound to the given parent, and accepts XML configs whose root is
 * RALDAREN_Comms with Type "PtP".
 */
using System;
using System.Xml;
using System.Windows.Forms;

using DortaTor.Vector.Common;
using DortaTor.Vector.AdvancedVectorGenerator.Point_to_Point;

namespace DortaTor.Vector.Generator.PtP
{
    public class VectorGenerator : IVectorGeneratorFactory
    {
        #region IVectorGeneratorInterface Members

        public string FriendlyName
        {
            get { return "Point to Point Vector Generator"; }
        }

        public string MenuItemString
        {
            get { return "Point to Point"; }
        }

        public VectorGeneratorControl GenerateControl(IVectorGeneratorParent parent)
        {
            return new VectorGeneratorUI_PtP(parent);
        }

        public bool ValidXMLConfigFile(XmlReader xml)
        {
            // MoveToContent skips the declaration, whitespace and comments, so Name is the root
            // element. Both matches are case-sensitive, and a missing Type attribute yields null,
            // which returns false.
            xml.MoveToContent();
            if ((xml.Name == "RALDAREN_Comms") && (xml.GetAttribute("Type") == "PtP"))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
