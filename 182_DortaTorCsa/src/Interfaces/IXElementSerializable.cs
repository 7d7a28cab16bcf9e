/*
 * Converts a node to and from an XElement for XML storage.
 */
using System.Xml.Linq;

namespace DortaTor.Csa.Interfaces
{
    public interface IXElementSerializable
    {
        XElement SerializeNode();
        void DeSerializeNode(XElement element);
    }
}
