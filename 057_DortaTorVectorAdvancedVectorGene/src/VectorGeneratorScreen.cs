using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DortaTor.Vector.Common;

namespace DortaTor.Vector.AdvancedVectorGenerator
{
    /// <summary>
    /// A generator screen as a panel of the DataFileLoader: a click on it selects it, a change of its
    /// settings refreshes the loader, and its vectors are generated from its carriers.
    /// </summary>
    public class VectorGeneratorScreen : VectorGeneratorControl
    {
        private IVectorGeneratorParent parent;
        private GeneratedVectors vectors;
        private Func<bool> complex;

        /// <summary>
        /// Joins the screen to the loader: its vectors take the name given, and come from the
        /// generation, sample rate, resolution and complex setting of the screen.
        /// </summary>
        protected void Join(IVectorGeneratorParent parent, string name, Func<ComplexData> generate, Func<double> sampleRate, Func<int> resolution, Func<bool> complex)
        {
            this.parent = parent;
            this.complex = complex;
            vectors = new GeneratedVectors(name, generate, sampleRate, resolution);
        }

        protected void Clicked(Keys keys) => parent.ControlClicked(this, keys);

        protected void Changed()
        {
            vectors.Refresh();
            parent.RefreshLoadedFiles();
        }

        public override IDataVector[] Vectors => vectors?.Vectors(complex());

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
            ((IVectorGeneratorUI)this).LoadXML(xml);
            vectors.Refresh();
        }

        public override void SaveXMLConfig(XmlWriter xml)
        {
            ((IVectorGeneratorUI)this).SaveXML(xml);
        }
    }
}
