using System.Drawing;
using System.Xml;
using DortaTor.Vector.Common;

namespace DortaTor.Vector.AdvancedVectorGenerator.Point_to_Point
{
    /// <summary>
    /// The screen as a panel of the DataFileLoader: a click on it selects it, a change of its
    /// settings refreshes the loader, and its vectors are generated from its carriers.
    /// </summary>
    public partial class VectorGeneratorUI_PtP
    {
        private GeneratedVectors vectors;

        public VectorGeneratorUI_PtP(IVectorGeneratorParent parent)
            : this()
        {
            vectors = new GeneratedVectors("Point to Point", Generate, () => SampleRate, () => Resolution);
            MouseClicked += keys => parent.ControlClicked(this, keys);
            VectorChanged += () =>
            {
                vectors.Refresh();
                parent.RefreshLoadedFiles();
            };
        }

        public override IDataVector[] Vectors => vectors?.Vectors(GenerateComplex);

        public override int DisplayIndex
        {
            get { return vectors.DisplayIndex; }
            set { vectors.DisplayIndex = value; }
        }

        public override bool Selected
        {
            get { return BackColor.ToKnownColor() == KnownColor.ActiveCaption; }
            set { BackColor = Color.FromKnownColor(value ? KnownColor.ActiveCaption : KnownColor.Control); }
        }

        public override void LoadXMLConfig(XmlReader xml)
        {
            LoadXML(xml);
            vectors.Refresh();
        }

        public override void SaveXMLConfig(XmlWriter xml)
        {
            SaveXML(xml);
        }
    }
}
