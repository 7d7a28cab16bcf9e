namespace DortaTor.Vector.Common
{
    partial class Form_graph
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_graph));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.waveformGraph_timeDomain = new NationalInstruments.UI.WindowsForms.WaveformGraph();
            this.waveformPlot1 = new NationalInstruments.UI.WaveformPlot();
            this.xAxis_samples = new NationalInstruments.UI.XAxis();
            this.yAxis_TimeDomain = new NationalInstruments.UI.YAxis();
            this.xAxis_time = new NationalInstruments.UI.XAxis();
            this.toolStrip_time = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel_min = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel_max = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_timeReset = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_timeZoom = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_timePan = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabel_avg = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.legend1 = new NationalInstruments.UI.WindowsForms.Legend();
            this.waveformGraph_freqDomain = new NationalInstruments.UI.WindowsForms.WaveformGraph();
            this.waveformPlot2 = new NationalInstruments.UI.WaveformPlot();
            this.xAxis_freq_absolute = new NationalInstruments.UI.XAxis();
            this.yAxis_freq_dB = new NationalInstruments.UI.YAxis();
            this.xAxis_freq_relative = new NationalInstruments.UI.XAxis();
            this.yAxis_freq_arb = new NationalInstruments.UI.YAxis();
            this.toolStrip_freq = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBox_coupling = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_freqReset = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_freq_zoom = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_freq_pan = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.waveformGraph_timeDomain)).BeginInit();
            this.toolStrip_time.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.legend1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.waveformGraph_freqDomain)).BeginInit();
            this.toolStrip_freq.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.Color.Maroon;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.Panel1.Controls.Add(this.waveformGraph_timeDomain);
            this.splitContainer1.Panel1.Controls.Add(this.toolStrip_time);
            this.splitContainer1.Panel1.Controls.Add(this.legend1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.Panel2.Controls.Add(this.waveformGraph_freqDomain);
            this.splitContainer1.Panel2.Controls.Add(this.toolStrip_freq);
            this.splitContainer1.Size = new System.Drawing.Size(978, 656);
            this.splitContainer1.SplitterDistance = 307;
            this.splitContainer1.TabIndex = 0;
            // 
            // waveformGraph_timeDomain
            // 
            this.waveformGraph_timeDomain.Caption = "Time Domain";
            this.waveformGraph_timeDomain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.waveformGraph_timeDomain.InteractionMode = ((NationalInstruments.UI.GraphInteractionModes)(((NationalInstruments.UI.GraphInteractionModes.DragCursor | NationalInstruments.UI.GraphInteractionModes.DragAnnotationCaption)
            | NationalInstruments.UI.GraphInteractionModes.EditRange)));
            this.waveformGraph_timeDomain.Location = new System.Drawing.Point(0, 37);
            this.waveformGraph_timeDomain.Name = "waveformGraph_timeDomain";
            this.waveformGraph_timeDomain.Plots.AddRange(new NationalInstruments.UI.WaveformPlot[] {
            this.waveformPlot1});
            this.waveformGraph_timeDomain.Size = new System.Drawing.Size(978, 245);
            this.waveformGraph_timeDomain.TabIndex = 0;
            this.waveformGraph_timeDomain.XAxes.AddRange(new NationalInstruments.UI.XAxis[] {
            this.xAxis_samples,
            this.xAxis_time});
            this.waveformGraph_timeDomain.YAxes.AddRange(new NationalInstruments.UI.YAxis[] {
            this.yAxis_TimeDomain});
            this.waveformGraph_timeDomain.ZoomAnimation = false;
            this.waveformGraph_timeDomain.PlotDataChanged += new NationalInstruments.UI.XYPlotDataChangedEventHandler(this.waveformGraph_timeDomain_PlotDataChanged);
            // 
            // waveformPlot1
            // 
            this.waveformPlot1.XAxis = this.xAxis_samples;
            this.waveformPlot1.YAxis = this.yAxis_TimeDomain;
            // 
            // xAxis_samples
            // 
            this.xAxis_samples.Caption = "Sample Number";
            this.xAxis_samples.MajorDivisions.LabelFormat = new NationalInstruments.UI.FormatString(NationalInstruments.UI.FormatStringMode.Numeric, "s0");
            this.xAxis_samples.Mode = NationalInstruments.UI.AxisMode.AutoScaleExact;
            this.xAxis_samples.Visible = false;
            // 
            // yAxis_TimeDomain
            // 
            this.yAxis_TimeDomain.Caption = "Amplitude (Digital Code)";
            this.yAxis_TimeDomain.Mode = NationalInstruments.UI.AxisMode.AutoScaleExact;
            // 
            // xAxis_time
            // 
            this.xAxis_time.Caption = "Time (s)";
            this.xAxis_time.EditRangeNumericFormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("s", true);
            this.xAxis_time.Visible = false;
            // 
            // toolStrip_time
            // 
            this.toolStrip_time.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip_time.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel_min,
            this.toolStripSeparator1,
            this.toolStripLabel_max,
            this.toolStripSeparator2,
            this.toolStripButton_timeReset,
            this.toolStripButton_timeZoom,
            this.toolStripButton_timePan,
            this.toolStripLabel_avg,
            this.toolStripSeparator4});
            this.toolStrip_time.Location = new System.Drawing.Point(0, 282);
            this.toolStrip_time.Name = "toolStrip_time";
            this.toolStrip_time.Size = new System.Drawing.Size(978, 25);
            this.toolStrip_time.TabIndex = 1;
            this.toolStrip_time.Text = "toolStrip1";
            // 
            // toolStripLabel_min
            // 
            this.toolStripLabel_min.Name = "toolStripLabel_min";
            this.toolStripLabel_min.Size = new System.Drawing.Size(103, 22);
            this.toolStripLabel_min.Text = "Minimum Value: 0";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel_max
            // 
            this.toolStripLabel_max.Name = "toolStripLabel_max";
            this.toolStripLabel_max.Size = new System.Drawing.Size(104, 22);
            this.toolStripLabel_max.Text = "Maximum Value: 0";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButton_timeReset
            // 
            this.toolStripButton_timeReset.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton_timeReset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_timeReset.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_timeReset.Image")));
            this.toolStripButton_timeReset.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_timeReset.Name = "toolStripButton_timeReset";
            this.toolStripButton_timeReset.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton_timeReset.Text = "toolStripButton1";
            this.toolStripButton_timeReset.ToolTipText = "Reset Pan/Zoom";
            this.toolStripButton_timeReset.Click += new System.EventHandler(this.toolStripButton_timeReset_Click);
            // 
            // toolStripButton_timeZoom
            // 
            this.toolStripButton_timeZoom.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton_timeZoom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_timeZoom.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_timeZoom.Image")));
            this.toolStripButton_timeZoom.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_timeZoom.Name = "toolStripButton_timeZoom";
            this.toolStripButton_timeZoom.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton_timeZoom.Text = "toolStripButton2";
            this.toolStripButton_timeZoom.ToolTipText = "Zoom";
            this.toolStripButton_timeZoom.Click += new System.EventHandler(this.toolStripButton_timeZoom_Click);
            // 
            // toolStripButton_timePan
            // 
            this.toolStripButton_timePan.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton_timePan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_timePan.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_timePan.Image")));
            this.toolStripButton_timePan.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_timePan.Name = "toolStripButton_timePan";
            this.toolStripButton_timePan.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton_timePan.Text = "toolStripButton1";
            this.toolStripButton_timePan.ToolTipText = "Pan";
            this.toolStripButton_timePan.Click += new System.EventHandler(this.toolStripButton_timePan_Click);
            // 
            // toolStripLabel_avg
            // 
            this.toolStripLabel_avg.Name = "toolStripLabel_avg";
            this.toolStripLabel_avg.Size = new System.Drawing.Size(93, 22);
            this.toolStripLabel_avg.Text = "Average Value: 0";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // legend1
            // 
            this.legend1.Dock = System.Windows.Forms.DockStyle.Top;
            this.legend1.ItemLayoutMode = NationalInstruments.UI.LegendItemLayoutMode.Automatic;
            this.legend1.Location = new System.Drawing.Point(0, 0);
            this.legend1.Name = "legend1";
            this.legend1.Size = new System.Drawing.Size(978, 37);
            this.legend1.TabIndex = 0;
            // 
            // waveformGraph_freqDomain
            // 
            this.waveformGraph_freqDomain.Caption = "Frequency Domain";
            this.waveformGraph_freqDomain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.waveformGraph_freqDomain.InteractionMode = ((NationalInstruments.UI.GraphInteractionModes)(((NationalInstruments.UI.GraphInteractionModes.DragCursor | NationalInstruments.UI.GraphInteractionModes.DragAnnotationCaption)
            | NationalInstruments.UI.GraphInteractionModes.EditRange)));
            this.waveformGraph_freqDomain.Location = new System.Drawing.Point(0, 0);
            this.waveformGraph_freqDomain.Name = "waveformGraph_freqDomain";
            this.waveformGraph_freqDomain.Plots.AddRange(new NationalInstruments.UI.WaveformPlot[] {
            this.waveformPlot2});
            this.waveformGraph_freqDomain.Size = new System.Drawing.Size(978, 320);
            this.waveformGraph_freqDomain.TabIndex = 0;
            this.waveformGraph_freqDomain.XAxes.AddRange(new NationalInstruments.UI.XAxis[] {
            this.xAxis_freq_absolute,
            this.xAxis_freq_relative});
            this.waveformGraph_freqDomain.YAxes.AddRange(new NationalInstruments.UI.YAxis[] {
            this.yAxis_freq_dB,
            this.yAxis_freq_arb});
            // 
            // waveformPlot2
            // 
            this.waveformPlot2.XAxis = this.xAxis_freq_absolute;
            this.waveformPlot2.YAxis = this.yAxis_freq_dB;
            // 
            // xAxis_freq_absolute
            // 
            this.xAxis_freq_absolute.Caption = "Frequency (Hz)";
            this.xAxis_freq_absolute.EditRangeNumericFormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("s", true);
            this.xAxis_freq_absolute.MajorDivisions.LabelFormat = new NationalInstruments.UI.FormatString(NationalInstruments.UI.FormatStringMode.Numeric, "s");
            this.xAxis_freq_absolute.Mode = NationalInstruments.UI.AxisMode.Fixed;
            this.xAxis_freq_absolute.Visible = false;
            // 
            // yAxis_freq_dB
            // 
            this.yAxis_freq_dB.Caption = "dB Relative to Full Scale";
            this.yAxis_freq_dB.Mode = NationalInstruments.UI.AxisMode.Fixed;
            this.yAxis_freq_dB.Range = new NationalInstruments.UI.Range(-180D, 0D);
            this.yAxis_freq_dB.Visible = false;
            // 
            // xAxis_freq_relative
            // 
            this.xAxis_freq_relative.Caption = "Frequency Relative to Sample Rate";
            this.xAxis_freq_relative.InteractionMode = NationalInstruments.UI.ScaleInteractionMode.None;
            this.xAxis_freq_relative.Mode = NationalInstruments.UI.AxisMode.Fixed;
            this.xAxis_freq_relative.Range = new NationalInstruments.UI.Range(0D, 0.5D);
            this.xAxis_freq_relative.Visible = false;
            // 
            // yAxis_freq_arb
            // 
            this.yAxis_freq_arb.Caption = "Raw Code";
            this.yAxis_freq_arb.ScaleType = NationalInstruments.UI.ScaleType.Logarithmic;
            this.yAxis_freq_arb.Visible = false;
            // 
            // toolStrip_freq
            // 
            this.toolStrip_freq.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip_freq.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.toolStripComboBox_coupling,
            this.toolStripSeparator3,
            this.toolStripButton_freqReset,
            this.toolStripButton_freq_zoom,
            this.toolStripButton_freq_pan});
            this.toolStrip_freq.Location = new System.Drawing.Point(0, 320);
            this.toolStrip_freq.Name = "toolStrip_freq";
            this.toolStrip_freq.Size = new System.Drawing.Size(978, 25);
            this.toolStrip_freq.TabIndex = 1;
            this.toolStrip_freq.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(59, 22);
            this.toolStripLabel1.Text = "Coupling:";
            // 
            // toolStripComboBox_coupling
            // 
            this.toolStripComboBox_coupling.AutoSize = false;
            this.toolStripComboBox_coupling.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox_coupling.DropDownWidth = 50;
            this.toolStripComboBox_coupling.Items.AddRange(new object[] {
            "AC",
            "DC"});
            this.toolStripComboBox_coupling.Name = "toolStripComboBox_coupling";
            this.toolStripComboBox_coupling.Size = new System.Drawing.Size(50, 23);
            this.toolStripComboBox_coupling.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_coupling_SelectedIndexChanged);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButton_freqReset
            // 
            this.toolStripButton_freqReset.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton_freqReset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_freqReset.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_freqReset.Image")));
            this.toolStripButton_freqReset.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_freqReset.Name = "toolStripButton_freqReset";
            this.toolStripButton_freqReset.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton_freqReset.Text = "toolStripButton1";
            this.toolStripButton_freqReset.ToolTipText = "Reset Pan/Zoom";
            this.toolStripButton_freqReset.Click += new System.EventHandler(this.toolStripButton_freqReset_Click);
            // 
            // toolStripButton_freq_zoom
            // 
            this.toolStripButton_freq_zoom.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton_freq_zoom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_freq_zoom.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_freq_zoom.Image")));
            this.toolStripButton_freq_zoom.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_freq_zoom.Name = "toolStripButton_freq_zoom";
            this.toolStripButton_freq_zoom.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton_freq_zoom.Text = "toolStripButton2";
            this.toolStripButton_freq_zoom.ToolTipText = "Zoom";
            this.toolStripButton_freq_zoom.Click += new System.EventHandler(this.toolStripButton_freq_zoom_Click);
            // 
            // toolStripButton_freq_pan
            // 
            this.toolStripButton_freq_pan.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton_freq_pan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_freq_pan.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_freq_pan.Image")));
            this.toolStripButton_freq_pan.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_freq_pan.Name = "toolStripButton_freq_pan";
            this.toolStripButton_freq_pan.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton_freq_pan.Text = "toolStripButton1";
            this.toolStripButton_freq_pan.ToolTipText = "Pan";
            this.toolStripButton_freq_pan.Click += new System.EventHandler(this.toolStripButton_freq_pan_Click);
            // 
            // Form_graph
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(978, 656);
            this.Controls.Add(this.splitContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "Form_graph";
            this.Text = "Graphs";
            this.Load += new System.EventHandler(this.Form_graph_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.waveformGraph_timeDomain)).EndInit();
            this.toolStrip_time.ResumeLayout(false);
            this.toolStrip_time.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.legend1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.waveformGraph_freqDomain)).EndInit();
            this.toolStrip_freq.ResumeLayout(false);
            this.toolStrip_freq.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private NationalInstruments.UI.WindowsForms.WaveformGraph waveformGraph_timeDomain;
        private NationalInstruments.UI.WaveformPlot waveformPlot1;
        private NationalInstruments.UI.XAxis xAxis_samples;
        private NationalInstruments.UI.YAxis yAxis_TimeDomain;
        private NationalInstruments.UI.WindowsForms.WaveformGraph waveformGraph_freqDomain;
        private NationalInstruments.UI.WaveformPlot waveformPlot2;
        private NationalInstruments.UI.XAxis xAxis_freq_absolute;
        private NationalInstruments.UI.YAxis yAxis_freq_dB;
        private System.Windows.Forms.ToolStrip toolStrip_freq;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_coupling;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStrip toolStrip_time;
        private System.Windows.Forms.ToolStripLabel toolStripLabel_min;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel_max;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private NationalInstruments.UI.WindowsForms.Legend legend1;
        private NationalInstruments.UI.XAxis xAxis_time;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButton_freq_pan;
        private System.Windows.Forms.ToolStripButton toolStripButton_freq_zoom;
        private System.Windows.Forms.ToolStripButton toolStripButton_freqReset;
        private System.Windows.Forms.ToolStripButton toolStripButton_timeReset;
        private System.Windows.Forms.ToolStripButton toolStripButton_timeZoom;
        private System.Windows.Forms.ToolStripButton toolStripButton_timePan;
        private NationalInstruments.UI.XAxis xAxis_freq_relative;
        private NationalInstruments.UI.YAxis yAxis_freq_arb;
        private System.Windows.Forms.ToolStripLabel toolStripLabel_avg;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    }
}
