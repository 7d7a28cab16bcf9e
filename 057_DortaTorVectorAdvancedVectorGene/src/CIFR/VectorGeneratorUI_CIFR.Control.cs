using System.Drawing;
using System.Xml;
using DortaTor.Vector.Common;

namespace DortaTor.Vector.AdvancedVectorGenerator.CIFR
{
    /// <summary>
    /// The screen as a panel of the DataFileLoader: a click on it selects it, a change of its
    /// settings refreshes the loader, and its vectors are generated from its carriers.
    /// </summary>
    public partial class VectorGeneratorUI_CIFR
    {
        private GeneratedVectors vectors;

        public VectorGeneratorUI_CIFR(IVectorGeneratorParent parent)
            : this()
        {
            vectors = new GeneratedVectors("Cable Infrastructure", Generate, () => SampleRate, () => Resolution);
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
