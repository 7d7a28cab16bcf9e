using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.WiMAX
{
	/// <summary>
	/// Advanced settings dialog for a WiMAX carrier; the constructor ignores both arguments and the
	/// form holds no controls.
	/// </summary>
	public class WiMaxAdvancedProperties : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;

		public WiMaxAdvancedProperties(WiMaxCarrier Carrier, bool ShowRxGenerateControls)
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not from the finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// WiMaxAdvancedProperties
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Name = "WiMaxAdvancedProperties";
			this.Text = "WiMax Advanced Properties";
			this.ResumeLayout(false);

		}
	}
}
