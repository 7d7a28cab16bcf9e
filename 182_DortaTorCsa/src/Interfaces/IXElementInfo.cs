/*
 * Answers whether a given XElement is an include-file element.
 */
using System.Xml.Linq;

namespace DortaTor.Csa.Interfaces
{
    public interface IXElementInfo
    {
        bool IsIncludeFileElement(XElement element);
    }
}
