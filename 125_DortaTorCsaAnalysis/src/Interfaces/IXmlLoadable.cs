/*
 * Contract for loading an object from an XML element, returning a bool result.
 */
using System.Xml;

namespace DortaTor.Csa.Analysis.Interfaces
{
    public interface IXmlLoadable
    {
        bool FromXmlNode(XmlDocument doc, XmlElement node);
    }
}
