using System;
using System.Xml;
using System.Windows.Forms;


using DortaTor.Vector.AdvancedVectorGenerator;
using DortaTor.Vector.AdvancedVectorGenerator.CIFR;
using DortaTor.Vector.Common;


namespace DortaTor.Vector.Generator.CIFR
{
    /// <summary>
    /// a class to allow an external module to interface to this dll
    /// </summary>
    public class VectorGenerator : IVectorGeneratorFactory
    {
        /// <summary>
        /// The friendly name that is used to refer to this standard.
        /// </summary>
        public string FriendlyName
        {
            get { return "Cable Infrastructure Vector Generator"; }
        }


        /// <summary>
        /// Indicates where the vector generator control should be added to the menubar
        /// </summary>
        public string MenuItemString
        {
          get { return "Cable Infrastructure"; }
        }

        /// <summary>
        /// A way to get a new instance of a VectorGeneratorControl
        /// </summary>
        /// <returns></returns>
        public VectorGeneratorControl GenerateControl(IVectorGeneratorParent parent)
        {
            // Each call makes a new control for the given parent.
            return new VectorGeneratorUI_CIFR(parent);
        }

        /// <summary>
        /// Moves the reader to the root element, skipping any XML declaration, comments and
        /// whitespace, so the check runs on the root. The reader is left there, not rewound.
        /// </summary>
        public bool ValidXMLConfigFile(XmlReader xml)
        {
            //need to set the reader to the first node.
            xml.MoveToContent();
            // Both tests are case-sensitive and must match exactly. A root without a Type
            // attribute gives null, so that file is rejected.
            if (xml.Name == "RALDAREN_Comms" && xml.GetAttribute("Type") == "CIFR")
            {
                return true;

            }
            return false;
        }

    }
}
