/*
 * Adds a triangle generator to the vector-generator menu by building a DataFileLoader_SingleTone
 * control around a new Triangle, and it accepts an XML config only when its root element is named
 * Triangle.
 */
using DortaTor.Vector.Common;
using System.Xml;
namespace DortaTor.Vector.Generator.Tones
{
    public class TriangleFactory: IVectorGeneratorFactory
    {
        public string FriendlyName { get { return "Triangle Vector Generator"; } }
        public string MenuItemString { get { return "Triangle"; } }
        public VectorGeneratorControl GenerateControl(IVectorGeneratorParent parent)
        {
            return new DataFileLoader_SingleTone(new Triangle(), parent);
        }
        public bool ValidXMLConfigFile(XmlReader xml)
        {
            // MoveToContent skips declarations and whitespace, so Name is the root element's name.
            xml.MoveToContent();
            if (xml.Name == "Triangle")
                return true;
            else
                return false;
        }
    }
}
