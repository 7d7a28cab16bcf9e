/*
 * Describes a generator type by name and menu string, checks XML configs, and builds its control.
 */
using System.Xml;

namespace DortaTor.Vector.Common
{
    public interface IVectorGeneratorFactory
    {
        string FriendlyName { get; }
        string MenuItemString { get; }
        bool ValidXMLConfigFile(XmlReader xml);
        VectorGeneratorControl GenerateControl(IVectorGeneratorParent parent);
    }
}
