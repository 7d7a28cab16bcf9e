/*
 * Shows one waveform plot against a logarithmic Y axis in a resizable tool window. The graph and
 * plot are internal so other code in the assembly can load data into them. Closing by the user
 * only hides the form, so one instance keeps its data and can be shown again.
 */
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.Common;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

namespace DortaTor.Vector.AdvancedVectorGenerator.CIFR
{
	public class Form_graph : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components;
        internal NationalInstruments.UI.WindowsForms.WaveformGraph waveformGraph1;
        internal NationalInstruments.UI.WaveformPlot waveformPlot1;
        private NationalInstruments.UI.XAxis xAxis1;
        private NationalInstruments.UI.YAxis yAxis1;

		public Form_graph()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        /// <summary>
        /// Closing by the user only hides the window, so the same instance and its plot can be shown again.
        /// Close() from code hides it too.
        /// </summary>
        private void Form_graph_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Other reasons, such as application exit or Windows shutdown, are let through so the
            // form really closes.
            if (e.CloseReason != CloseReason.UserClosing && e.CloseReason != CloseReason.None)
                return;
            e.Cancel = true;
            this.Visible = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.waveformGraph1 = new NationalInstruments.UI.WindowsForms.WaveformGraph();
            this.waveformPlot1 = new NationalInstruments.UI.WaveformPlot();
            this.xAxis1 = new NationalInstruments.UI.XAxis();
            this.yAxis1 = new NationalInstruments.UI.YAxis();
            ((System.ComponentModel.ISupportInitialize)(this.waveformGraph1)).BeginInit();
            this.SuspendLayout();
            // 
            // waveformGraph1
            // 
            this.waveformGraph1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.waveformGraph1.InteractionMode = NationalInstruments.UI.GraphInteractionModes.Default;
            this.waveformGraph1.Location = new System.Drawing.Point(12, 12);
            this.waveformGraph1.Name = "waveformGraph1";
            this.waveformGraph1.Plots.AddRange(new NationalInstruments.UI.WaveformPlot[] {
            this.waveformPlot1});
            this.waveformGraph1.Size = new System.Drawing.Size(785, 268);
            this.waveformGraph1.TabIndex = 0;
            this.waveformGraph1.XAxes.AddRange(new NationalInstruments.UI.XAxis[] {
            this.xAxis1});
            this.waveformGraph1.YAxes.AddRange(new NationalInstruments.UI.YAxis[] {
            this.yAxis1});
            // 
            // waveformPlot1
            // 
            this.waveformPlot1.XAxis = this.xAxis1;
            this.waveformPlot1.YAxis = this.yAxis1;
            // 
            // yAxis1
            // 
            this.yAxis1.ScaleType = NationalInstruments.UI.ScaleType.Logarithmic;
            // 
            // Form_graph
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(809, 292);
            this.Controls.Add(this.waveformGraph1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.Name = "Form_graph";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "CIFR Graph";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_graph_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.waveformGraph1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
