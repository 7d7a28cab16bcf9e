/*
 * Shows a tool window whose bus diagram lists six single-mode channels (DCO, FS and four data
 * nibbles), all set up by the designer partial's InitializeComponent.
 */
using System;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.EvalBoard.AD9789
{
    internal partial class Form_busPreview : Form
    {
        public Form_busPreview()
        {
            InitializeComponent();
        }

        #region Form overrides
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private void Form_busPreview_Load(object sender, EventArgs e)
        {
        }
    }
}
