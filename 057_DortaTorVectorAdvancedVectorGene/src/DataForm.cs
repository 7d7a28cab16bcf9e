/*
 * Declares an I/Q sample pair, an XML save/load contract and a three-way windowing choice.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator
{
    using System.Windows.Forms;
    using System.Xml;
    using NationalInstruments.UI;
    using NationalInstruments.UI.WindowsForms;

    /// <summary>
    /// Because this is a struct, copying it copies the two array references, so all copies share
    /// the same sample storage.
    /// </summary>
    public struct ComplexData
    {
        public double[] I;
        public double[] Q;
    }

    public interface IVectorGeneratorUI
    {
        void SaveXML(XmlWriter xml);
        void LoadXML(XmlReader xml);
    }

    public enum WindowedMode
    {
        Automatic,
        Yes,
        No
    }
}
