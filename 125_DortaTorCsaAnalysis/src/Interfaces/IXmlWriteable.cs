/*
 * Contract for writing an object into an XML element, returning a bool result.
 */
using System.Xml;

namespace DortaTor.Csa.Analysis.Interfaces
{
    public interface IXmlWriteable
    {
        bool ToXmlNode(XmlDocument doc, XmlElement node);
    }
}
