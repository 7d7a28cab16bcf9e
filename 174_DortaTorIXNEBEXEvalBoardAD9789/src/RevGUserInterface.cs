using System;
using System.Linq;
using DortaTor.IXNEBEX.Interfaces;
using Enumerations = DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.EvalBoard.AD9789
{
    /// <summary>
    /// The board panel: the AD9779A panel with one vector of the DAC's data-bus words, spread by the board's bit
    /// mangler over the unit's 16-bit LVDS port, the bus width in place of the Q vector, and the bus preview; the
    /// unit's frame sync is left as it is.
    /// </summary>
    public partial class RevGUserInterface : AD9779A.UserInterface
    {
        public RevGUserInterface(IControllerDevice ixnebexDevice, string resourceName)
            : base(ixnebexDevice, resourceName)
        {
            this.InitializeComponent();

            this.comboBox_busWidth.SelectedIndex = 2;
            // The bus width is locked with the vector box while a download runs.
            this.vectorSelectionBoxI.EnabledChanged += (s, e) => this.comboBox_busWidth.Enabled = this.vectorSelectionBoxI.Enabled;
        }

        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                return new PortConfiguration[] { new PortConfiguration() { FileName = "LVDS", DisplayName = "LVDS" } };
            }
        }

        protected override void SetFrameSyncMode(ILvds lvds)
        {
        }

        protected override void DownloadVectors(ILvds lvds, IDataVector vectorI, IDataVector vectorQ)
        {
            // Each sample is one 16-bit word of the DAC's data bus; the mangler of the chosen bus width (its
            // index) spreads its bits over the port's two data rows as the board wires them.
            lvds.LVDSPortWidth = Enumerations.LVDSPortWidth.Bit16;
            uint[] words = vectorI.Data.Select(d => (uint)(ushort)Convert.ToInt32(d)).ToArray();
            IBitMangler mangler = new LowSpeedBitMangler(this.comboBox_busWidth.SelectedIndex);
            lvds.DownloadDataVectorAsync(mangler.Mangle(words));
        }

        private void button_busPreview_Click(object sender, EventArgs e)
        {
            using (var form = new Form_busPreview())
                form.ShowDialog(this);
        }
    }
}
