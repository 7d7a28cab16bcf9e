/*
 * Declares both sides of a vector-generator plug-in: a generator offering display and menu names,
 * an XML check and a factory for its control, and the parent that such controls report clicks to,
 * ask to refresh files and share a string-keyed property bag with.
 */
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;

namespace DortaTor.Vector.Common
{
    public interface IVectorGeneratorInterface
    {
        string FriendlyName { get; }
        string MenuItemString { get; }
        bool ValidXMLConfigFile(XmlReader xml);
        VectorGeneratorControl GenerateControl(VectorGeneratorParent parent);
    }
    public interface VectorGeneratorParent
    {
        void ControlClicked(VectorGeneratorControl child, Keys ModifierKeys);
        void RefreshLoadedFiles();
        Dictionary<string, object> ExtendedProperties { get; }
    }
}
