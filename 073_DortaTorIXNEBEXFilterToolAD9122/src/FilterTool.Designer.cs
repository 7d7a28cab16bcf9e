namespace DortaTor.IXNEBEX.FilterTool.AD9122
{
    partial class FilterTool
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.numericEdit_sampleFrequency = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.waveformGraph1 = new NationalInstruments.UI.WindowsForms.WaveformGraph();
            this.xyRangeAnnotation_passband1 = new NationalInstruments.UI.XYRangeAnnotation();
            this.xAxis1 = new NationalInstruments.UI.XAxis();
            this.yAxis1 = new NationalInstruments.UI.YAxis();
            this.xyRangeAnnotation_passband2 = new NationalInstruments.UI.XYRangeAnnotation();
            this.waveformPlot_sinx = new NationalInstruments.UI.WaveformPlot();
            this.waveformPlot_filter1 = new NationalInstruments.UI.WaveformPlot();
            this.waveformPlot_filter2 = new NationalInstruments.UI.WaveformPlot();
            this.waveformPlot_filter3 = new NationalInstruments.UI.WaveformPlot();
            this.waveformPlot_overall = new NationalInstruments.UI.WaveformPlot();
            this.waveformPlot_data = new NationalInstruments.UI.WaveformPlot();
            this.groupBox_filter1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBox_filter1CenterFreq = new System.Windows.Forms.ComboBox();
            this.checkBox_filter1_enable = new System.Windows.Forms.CheckBox();
            this.groupBox_filter2 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBox_filter2CenterFreq = new System.Windows.Forms.ComboBox();
            this.checkBox_filter2_enable = new System.Windows.Forms.CheckBox();
            this.groupBox_filter3 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBox_filter3CenterFreq = new System.Windows.Forms.ComboBox();
            this.checkBox_filter3_enable = new System.Windows.Forms.CheckBox();
            this.numericEdit_afterFilter1freq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label5 = new System.Windows.Forms.Label();
            this.numericEdit_afterFilter2freq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label6 = new System.Windows.Forms.Label();
            this.numericEdit_samplerate = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label7 = new System.Windows.Forms.Label();
            this.legend1 = new NationalInstruments.UI.WindowsForms.Legend();
            this.legendItem_sinx = new NationalInstruments.UI.LegendItem();
            this.legendItem_filter1 = new NationalInstruments.UI.LegendItem();
            this.legendItem_filter2 = new NationalInstruments.UI.LegendItem();
            this.legendItem_filter3 = new NationalInstruments.UI.LegendItem();
            this.legendItem_overall = new NationalInstruments.UI.LegendItem();
            this.numericEdit_passband1width = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label11 = new System.Windows.Forms.Label();
            this.numericEdit_passband1start = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.numericEdit_passband1end = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.comboBox_dataSource = new System.Windows.Forms.ComboBox();
            this.checkBox_enableSinx = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.numericEdit_passband2end = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.numericEdit_passband2start = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label16 = new System.Windows.Forms.Label();
            this.numericEdit_passband2width = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label17 = new System.Windows.Forms.Label();
            this.textBox_reg1C = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.textBox_reg1E = new System.Windows.Forms.TextBox();
            this.textBox_reg1D = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_sampleFrequency)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.waveformGraph1)).BeginInit();
            this.groupBox_filter1.SuspendLayout();
            this.groupBox_filter2.SuspendLayout();
            this.groupBox_filter3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_afterFilter1freq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_afterFilter2freq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_samplerate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.legend1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband1width)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband1start)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband1end)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband2end)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband2start)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband2width)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 52);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(116, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Data Clock Frequency:";
            // 
            // numericEdit_sampleFrequency
            // 
            this.numericEdit_sampleFrequency.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.numericEdit_sampleFrequency.Location = new System.Drawing.Point(12, 68);
            this.numericEdit_sampleFrequency.Name = "numericEdit_sampleFrequency";
            this.numericEdit_sampleFrequency.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.IgnoreUpdates;
            this.numericEdit_sampleFrequency.Range = new NationalInstruments.UI.Range(0.001D, double.PositiveInfinity);
            this.numericEdit_sampleFrequency.Size = new System.Drawing.Size(113, 20);
            this.numericEdit_sampleFrequency.TabIndex = 1;
            this.numericEdit_sampleFrequency.Value = 1000000D;
            this.numericEdit_sampleFrequency.ValueChanged += new System.EventHandler(this.numericEdit_sampleFrequency_ValueChanged);
            this.numericEdit_sampleFrequency.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_sampleFrequency_AfterChangeValue);
            // 
            // waveformGraph1
            // 
            this.waveformGraph1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.waveformGraph1.Annotations.AddRange(new NationalInstruments.UI.XYAnnotation[] {
            this.xyRangeAnnotation_passband1,
            this.xyRangeAnnotation_passband2});
            this.waveformGraph1.InteractionMode = ((NationalInstruments.UI.GraphInteractionModes)(((((((NationalInstruments.UI.GraphInteractionModes.ZoomX | NationalInstruments.UI.GraphInteractionModes.ZoomY) 
            | NationalInstruments.UI.GraphInteractionModes.ZoomAroundPoint) 
            | NationalInstruments.UI.GraphInteractionModes.PanX) 
            | NationalInstruments.UI.GraphInteractionModes.PanY) 
            | NationalInstruments.UI.GraphInteractionModes.DragCursor) 
            | NationalInstruments.UI.GraphInteractionModes.DragAnnotationCaption) 
            | NationalInstruments.UI.GraphInteractionModes.EditRange));
            this.waveformGraph1.Location = new System.Drawing.Point(12, 229);
            this.waveformGraph1.Name = "waveformGraph1";
            this.waveformGraph1.PlotAreaColor = System.Drawing.Color.White;
            this.waveformGraph1.Plots.AddRange(new NationalInstruments.UI.WaveformPlot[] {
            this.waveformPlot_sinx,
            this.waveformPlot_filter1,
            this.waveformPlot_filter2,
            this.waveformPlot_filter3,
            this.waveformPlot_overall,
            this.waveformPlot_data});
            this.waveformGraph1.Size = new System.Drawing.Size(738, 168);
            this.waveformGraph1.TabIndex = 4;
            this.waveformGraph1.XAxes.AddRange(new NationalInstruments.UI.XAxis[] {
            this.xAxis1});
            this.waveformGraph1.YAxes.AddRange(new NationalInstruments.UI.YAxis[] {
            this.yAxis1});
            // 
            // xyRangeAnnotation_passband1
            // 
            this.xyRangeAnnotation_passband1.ArrowColor = System.Drawing.Color.Black;
            this.xyRangeAnnotation_passband1.ArrowVisible = false;
            this.xyRangeAnnotation_passband1.Caption = "Passband";
            this.xyRangeAnnotation_passband1.CaptionAlignment = new NationalInstruments.UI.AnnotationCaptionAlignment(NationalInstruments.UI.BoundsAlignment.None, -40F, 0F);
            this.xyRangeAnnotation_passband1.CaptionForeColor = System.Drawing.Color.Black;
            this.xyRangeAnnotation_passband1.InteractionMode = NationalInstruments.UI.AnnotationInteractionMode.None;
            this.xyRangeAnnotation_passband1.RangeFillColor = System.Drawing.Color.Green;
            this.xyRangeAnnotation_passband1.RangeFillStyle = NationalInstruments.UI.FillStyle.VerticalGradient;
            this.xyRangeAnnotation_passband1.RangeLineColor = System.Drawing.Color.Transparent;
            this.xyRangeAnnotation_passband1.RangeLineStyle = NationalInstruments.UI.LineStyle.None;
            this.xyRangeAnnotation_passband1.XAxis = this.xAxis1;
            this.xyRangeAnnotation_passband1.XRange = new NationalInstruments.UI.Range(0.05D, 0.45D);
            this.xyRangeAnnotation_passband1.YAxis = this.yAxis1;
            this.xyRangeAnnotation_passband1.YRange = new NationalInstruments.UI.Range(-80D, 0D);
            // 
            // xAxis1
            // 
            this.xAxis1.EditRangeNumericFormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.xAxis1.InteractionMode = NationalInstruments.UI.ScaleInteractionMode.FixedOnPan;
            this.xAxis1.MajorDivisions.GridColor = System.Drawing.Color.Gainsboro;
            this.xAxis1.MajorDivisions.GridLineStyle = NationalInstruments.UI.LineStyle.Dot;
            this.xAxis1.MajorDivisions.GridVisible = true;
            this.xAxis1.MajorDivisions.LabelFormat = new NationalInstruments.UI.FormatString(NationalInstruments.UI.FormatStringMode.Engineering, "S\'Hz\'");
            this.xAxis1.Mode = NationalInstruments.UI.AxisMode.Fixed;
            this.xAxis1.Range = new NationalInstruments.UI.Range(0D, 1D);
            // 
            // yAxis1
            // 
            this.yAxis1.Caption = "dB";
            this.yAxis1.Mode = NationalInstruments.UI.AxisMode.Fixed;
            this.yAxis1.Range = new NationalInstruments.UI.Range(-80D, 0D);
            // 
            // xyRangeAnnotation_passband2
            // 
            this.xyRangeAnnotation_passband2.ArrowColor = System.Drawing.Color.Black;
            this.xyRangeAnnotation_passband2.ArrowVisible = false;
            this.xyRangeAnnotation_passband2.Caption = "Passband";
            this.xyRangeAnnotation_passband2.CaptionAlignment = new NationalInstruments.UI.AnnotationCaptionAlignment(NationalInstruments.UI.BoundsAlignment.None, -40F, 0F);
            this.xyRangeAnnotation_passband2.CaptionForeColor = System.Drawing.Color.Black;
            this.xyRangeAnnotation_passband2.InteractionMode = NationalInstruments.UI.AnnotationInteractionMode.None;
            this.xyRangeAnnotation_passband2.RangeFillColor = System.Drawing.Color.Green;
            this.xyRangeAnnotation_passband2.RangeFillStyle = NationalInstruments.UI.FillStyle.VerticalGradient;
            this.xyRangeAnnotation_passband2.RangeLineColor = System.Drawing.Color.Transparent;
            this.xyRangeAnnotation_passband2.RangeLineStyle = NationalInstruments.UI.LineStyle.None;
            this.xyRangeAnnotation_passband2.XAxis = this.xAxis1;
            this.xyRangeAnnotation_passband2.XRange = new NationalInstruments.UI.Range(0.05D, 0.45D);
            this.xyRangeAnnotation_passband2.YAxis = this.yAxis1;
            this.xyRangeAnnotation_passband2.YRange = new NationalInstruments.UI.Range(-80D, 0D);
            // 
            // waveformPlot_sinx
            // 
            this.waveformPlot_sinx.LineColor = System.Drawing.Color.Fuchsia;
            this.waveformPlot_sinx.LineColorPrecedence = NationalInstruments.UI.ColorPrecedence.UserDefinedColor;
            this.waveformPlot_sinx.Visible = false;
            this.waveformPlot_sinx.XAxis = this.xAxis1;
            this.waveformPlot_sinx.YAxis = this.yAxis1;
            // 
            // waveformPlot_filter1
            // 
            this.waveformPlot_filter1.LineColor = System.Drawing.Color.ForestGreen;
            this.waveformPlot_filter1.LineColorPrecedence = NationalInstruments.UI.ColorPrecedence.UserDefinedColor;
            this.waveformPlot_filter1.LineStyle = NationalInstruments.UI.LineStyle.Dot;
            this.waveformPlot_filter1.XAxis = this.xAxis1;
            this.waveformPlot_filter1.YAxis = this.yAxis1;
            // 
            // waveformPlot_filter2
            // 
            this.waveformPlot_filter2.LineColor = System.Drawing.Color.Red;
            this.waveformPlot_filter2.LineColorPrecedence = NationalInstruments.UI.ColorPrecedence.UserDefinedColor;
            this.waveformPlot_filter2.LineStyle = NationalInstruments.UI.LineStyle.Dot;
            this.waveformPlot_filter2.XAxis = this.xAxis1;
            this.waveformPlot_filter2.YAxis = this.yAxis1;
            // 
            // waveformPlot_filter3
            // 
            this.waveformPlot_filter3.LineColor = System.Drawing.Color.RoyalBlue;
            this.waveformPlot_filter3.LineColorPrecedence = NationalInstruments.UI.ColorPrecedence.UserDefinedColor;
            this.waveformPlot_filter3.LineStyle = NationalInstruments.UI.LineStyle.Dot;
            this.waveformPlot_filter3.XAxis = this.xAxis1;
            this.waveformPlot_filter3.YAxis = this.yAxis1;
            // 
            // waveformPlot_overall
            // 
            this.waveformPlot_overall.LineColor = System.Drawing.Color.Black;
            this.waveformPlot_overall.LineColorPrecedence = NationalInstruments.UI.ColorPrecedence.UserDefinedColor;
            this.waveformPlot_overall.XAxis = this.xAxis1;
            this.waveformPlot_overall.YAxis = this.yAxis1;
            // 
            // waveformPlot_data
            // 
            this.waveformPlot_data.LineColor = System.Drawing.Color.DarkOrange;
            this.waveformPlot_data.LineColorPrecedence = NationalInstruments.UI.ColorPrecedence.UserDefinedColor;
            this.waveformPlot_data.XAxis = this.xAxis1;
            this.waveformPlot_data.YAxis = this.yAxis1;
            // 
            // groupBox_filter1
            // 
            this.groupBox_filter1.Controls.Add(this.label2);
            this.groupBox_filter1.Controls.Add(this.comboBox_filter1CenterFreq);
            this.groupBox_filter1.Controls.Add(this.checkBox_filter1_enable);
            this.groupBox_filter1.Location = new System.Drawing.Point(131, 12);
            this.groupBox_filter1.Name = "groupBox_filter1";
            this.groupBox_filter1.Size = new System.Drawing.Size(142, 95);
            this.groupBox_filter1.TabIndex = 5;
            this.groupBox_filter1.TabStop = false;
            this.groupBox_filter1.Text = "Filter 1";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Enabled = false;
            this.label2.Location = new System.Drawing.Point(3, 39);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(94, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Center Frequency:";
            // 
            // comboBox_filter1CenterFreq
            // 
            this.comboBox_filter1CenterFreq.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_filter1CenterFreq.Enabled = false;
            this.comboBox_filter1CenterFreq.FormattingEnabled = true;
            this.comboBox_filter1CenterFreq.Location = new System.Drawing.Point(9, 55);
            this.comboBox_filter1CenterFreq.Name = "comboBox_filter1CenterFreq";
            this.comboBox_filter1CenterFreq.Size = new System.Drawing.Size(127, 21);
            this.comboBox_filter1CenterFreq.TabIndex = 1;
            this.comboBox_filter1CenterFreq.SelectionChangeCommitted += new System.EventHandler(this.comboBox_filter1CenterFreq_SelectionChangeCommitted);
            // 
            // checkBox_filter1_enable
            // 
            this.checkBox_filter1_enable.AutoSize = true;
            this.checkBox_filter1_enable.Location = new System.Drawing.Point(6, 19);
            this.checkBox_filter1_enable.Name = "checkBox_filter1_enable";
            this.checkBox_filter1_enable.Size = new System.Drawing.Size(59, 17);
            this.checkBox_filter1_enable.TabIndex = 0;
            this.checkBox_filter1_enable.Text = "Enable";
            this.checkBox_filter1_enable.UseVisualStyleBackColor = true;
            this.checkBox_filter1_enable.CheckedChanged += new System.EventHandler(this.checkBox_filter1_enable_CheckedChanged);
            // 
            // groupBox_filter2
            // 
            this.groupBox_filter2.Controls.Add(this.label3);
            this.groupBox_filter2.Controls.Add(this.comboBox_filter2CenterFreq);
            this.groupBox_filter2.Controls.Add(this.checkBox_filter2_enable);
            this.groupBox_filter2.Enabled = false;
            this.groupBox_filter2.Location = new System.Drawing.Point(372, 12);
            this.groupBox_filter2.Name = "groupBox_filter2";
            this.groupBox_filter2.Size = new System.Drawing.Size(142, 95);
            this.groupBox_filter2.TabIndex = 6;
            this.groupBox_filter2.TabStop = false;
            this.groupBox_filter2.Text = "Filter 2";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Enabled = false;
            this.label3.Location = new System.Drawing.Point(6, 39);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(94, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Center Frequency:";
            // 
            // comboBox_filter2CenterFreq
            // 
            this.comboBox_filter2CenterFreq.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_filter2CenterFreq.Enabled = false;
            this.comboBox_filter2CenterFreq.FormattingEnabled = true;
            this.comboBox_filter2CenterFreq.Location = new System.Drawing.Point(9, 55);
            this.comboBox_filter2CenterFreq.Name = "comboBox_filter2CenterFreq";
            this.comboBox_filter2CenterFreq.Size = new System.Drawing.Size(127, 21);
            this.comboBox_filter2CenterFreq.TabIndex = 3;
            this.comboBox_filter2CenterFreq.SelectionChangeCommitted += new System.EventHandler(this.comboBox_filter2CenterFreq_SelectionChangeCommitted);
            // 
            // checkBox_filter2_enable
            // 
            this.checkBox_filter2_enable.AutoSize = true;
            this.checkBox_filter2_enable.Location = new System.Drawing.Point(6, 19);
            this.checkBox_filter2_enable.Name = "checkBox_filter2_enable";
            this.checkBox_filter2_enable.Size = new System.Drawing.Size(59, 17);
            this.checkBox_filter2_enable.TabIndex = 1;
            this.checkBox_filter2_enable.Text = "Enable";
            this.checkBox_filter2_enable.UseVisualStyleBackColor = true;
            this.checkBox_filter2_enable.CheckedChanged += new System.EventHandler(this.checkBox_filter2_enable_CheckedChanged);
            // 
            // groupBox_filter3
            // 
            this.groupBox_filter3.Controls.Add(this.label4);
            this.groupBox_filter3.Controls.Add(this.comboBox_filter3CenterFreq);
            this.groupBox_filter3.Controls.Add(this.checkBox_filter3_enable);
            this.groupBox_filter3.Enabled = false;
            this.groupBox_filter3.Location = new System.Drawing.Point(613, 12);
            this.groupBox_filter3.Name = "groupBox_filter3";
            this.groupBox_filter3.Size = new System.Drawing.Size(142, 95);
            this.groupBox_filter3.TabIndex = 7;
            this.groupBox_filter3.TabStop = false;
            this.groupBox_filter3.Text = "Filter 3";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Enabled = false;
            this.label4.Location = new System.Drawing.Point(3, 39);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(94, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Center Frequency:";
            // 
            // comboBox_filter3CenterFreq
            // 
            this.comboBox_filter3CenterFreq.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_filter3CenterFreq.Enabled = false;
            this.comboBox_filter3CenterFreq.FormattingEnabled = true;
            this.comboBox_filter3CenterFreq.Location = new System.Drawing.Point(6, 55);
            this.comboBox_filter3CenterFreq.Name = "comboBox_filter3CenterFreq";
            this.comboBox_filter3CenterFreq.Size = new System.Drawing.Size(127, 21);
            this.comboBox_filter3CenterFreq.TabIndex = 5;
            this.comboBox_filter3CenterFreq.SelectionChangeCommitted += new System.EventHandler(this.comboBox_filter3CenterFreq_SelectionChangeCommitted);
            // 
            // checkBox_filter3_enable
            // 
            this.checkBox_filter3_enable.AutoSize = true;
            this.checkBox_filter3_enable.Location = new System.Drawing.Point(6, 19);
            this.checkBox_filter3_enable.Name = "checkBox_filter3_enable";
            this.checkBox_filter3_enable.Size = new System.Drawing.Size(59, 17);
            this.checkBox_filter3_enable.TabIndex = 1;
            this.checkBox_filter3_enable.Text = "Enable";
            this.checkBox_filter3_enable.UseVisualStyleBackColor = true;
            this.checkBox_filter3_enable.CheckedChanged += new System.EventHandler(this.checkBox_filter3_enable_CheckedChanged);
            // 
            // numericEdit_afterFilter1freq
            // 
            this.numericEdit_afterFilter1freq.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_afterFilter1freq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.numericEdit_afterFilter1freq.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.NoEdit;
            this.numericEdit_afterFilter1freq.Location = new System.Drawing.Point(279, 28);
            this.numericEdit_afterFilter1freq.Name = "numericEdit_afterFilter1freq";
            this.numericEdit_afterFilter1freq.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
            this.numericEdit_afterFilter1freq.Size = new System.Drawing.Size(87, 20);
            this.numericEdit_afterFilter1freq.TabIndex = 9;
            this.numericEdit_afterFilter1freq.ValueChanged += new System.EventHandler(this.numericEdit_afterFilter1freq_ValueChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(279, 12);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(68, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Data Rate 1:";
            // 
            // numericEdit_afterFilter2freq
            // 
            this.numericEdit_afterFilter2freq.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_afterFilter2freq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.numericEdit_afterFilter2freq.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.NoEdit;
            this.numericEdit_afterFilter2freq.Location = new System.Drawing.Point(520, 28);
            this.numericEdit_afterFilter2freq.Name = "numericEdit_afterFilter2freq";
            this.numericEdit_afterFilter2freq.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
            this.numericEdit_afterFilter2freq.Size = new System.Drawing.Size(87, 20);
            this.numericEdit_afterFilter2freq.TabIndex = 11;
            this.numericEdit_afterFilter2freq.ValueChanged += new System.EventHandler(this.numericEdit_afterFilter2freq_ValueChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(520, 12);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(68, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Data Rate 2:";
            // 
            // numericEdit_samplerate
            // 
            this.numericEdit_samplerate.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_samplerate.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.numericEdit_samplerate.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.NoEdit;
            this.numericEdit_samplerate.Location = new System.Drawing.Point(761, 120);
            this.numericEdit_samplerate.Name = "numericEdit_samplerate";
            this.numericEdit_samplerate.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
            this.numericEdit_samplerate.Size = new System.Drawing.Size(87, 20);
            this.numericEdit_samplerate.TabIndex = 13;
            this.numericEdit_samplerate.ValueChanged += new System.EventHandler(this.numericEdit_samplerate_ValueChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(757, 104);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(96, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "DAC Sample Rate:";
            // 
            // legend1
            // 
            this.legend1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.legend1.Items.AddRange(new NationalInstruments.UI.LegendItem[] {
            this.legendItem_sinx,
            this.legendItem_filter1,
            this.legendItem_filter2,
            this.legendItem_filter3,
            this.legendItem_overall});
            this.legend1.Location = new System.Drawing.Point(756, 229);
            this.legend1.Name = "legend1";
            this.legend1.Size = new System.Drawing.Size(87, 168);
            this.legend1.TabIndex = 14;
            // 
            // legendItem_sinx
            // 
            this.legendItem_sinx.Source = this.waveformPlot_sinx;
            this.legendItem_sinx.Text = "sin(x)/x";
            this.legendItem_sinx.Visible = false;
            // 
            // legendItem_filter1
            // 
            this.legendItem_filter1.Source = this.waveformPlot_filter1;
            this.legendItem_filter1.Text = "Filter 1";
            this.legendItem_filter1.Visible = false;
            // 
            // legendItem_filter2
            // 
            this.legendItem_filter2.Source = this.waveformPlot_filter2;
            this.legendItem_filter2.Text = "Filter 2";
            this.legendItem_filter2.Visible = false;
            // 
            // legendItem_filter3
            // 
            this.legendItem_filter3.Source = this.waveformPlot_filter3;
            this.legendItem_filter3.Text = "Filter 3";
            this.legendItem_filter3.Visible = false;
            // 
            // legendItem_overall
            // 
            this.legendItem_overall.Source = this.waveformPlot_overall;
            this.legendItem_overall.Text = "Overall";
            // 
            // numericEdit_passband1width
            // 
            this.numericEdit_passband1width.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numericEdit_passband1width.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_passband1width.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.numericEdit_passband1width.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.NoEdit;
            this.numericEdit_passband1width.Location = new System.Drawing.Point(444, 178);
            this.numericEdit_passband1width.Name = "numericEdit_passband1width";
            this.numericEdit_passband1width.Size = new System.Drawing.Size(89, 20);
            this.numericEdit_passband1width.TabIndex = 15;
            // 
            // label11
            // 
            this.label11.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(378, 181);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(60, 13);
            this.label11.TabIndex = 16;
            this.label11.Text = "Bandwidth:";
            // 
            // numericEdit_passband1start
            // 
            this.numericEdit_passband1start.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numericEdit_passband1start.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_passband1start.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.numericEdit_passband1start.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.NoEdit;
            this.numericEdit_passband1start.Location = new System.Drawing.Point(100, 178);
            this.numericEdit_passband1start.Name = "numericEdit_passband1start";
            this.numericEdit_passband1start.Size = new System.Drawing.Size(89, 20);
            this.numericEdit_passband1start.TabIndex = 17;
            // 
            // numericEdit_passband1end
            // 
            this.numericEdit_passband1end.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numericEdit_passband1end.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_passband1end.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.numericEdit_passband1end.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.NoEdit;
            this.numericEdit_passband1end.Location = new System.Drawing.Point(283, 178);
            this.numericEdit_passband1end.Name = "numericEdit_passband1end";
            this.numericEdit_passband1end.Size = new System.Drawing.Size(89, 20);
            this.numericEdit_passband1end.TabIndex = 18;
            // 
            // label12
            // 
            this.label12.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(12, 181);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(82, 13);
            this.label12.TabIndex = 19;
            this.label12.Text = "Passband Start:";
            // 
            // label13
            // 
            this.label13.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(195, 181);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(82, 13);
            this.label13.TabIndex = 20;
            this.label13.Text = "Passband Stop:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(9, 12);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(70, 13);
            this.label14.TabIndex = 21;
            this.label14.Text = "Data Source:";
            // 
            // comboBox_dataSource
            // 
            this.comboBox_dataSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_dataSource.FormattingEnabled = true;
            this.comboBox_dataSource.Items.AddRange(new object[] {
            "Impulse"});
            this.comboBox_dataSource.Location = new System.Drawing.Point(12, 28);
            this.comboBox_dataSource.Name = "comboBox_dataSource";
            this.comboBox_dataSource.Size = new System.Drawing.Size(113, 21);
            this.comboBox_dataSource.TabIndex = 22;
            this.comboBox_dataSource.SelectedIndexChanged += new System.EventHandler(this.comboBox_dataSource_SelectedIndexChanged);
            // 
            // checkBox_enableSinx
            // 
            this.checkBox_enableSinx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBox_enableSinx.AutoSize = true;
            this.checkBox_enableSinx.Location = new System.Drawing.Point(749, 203);
            this.checkBox_enableSinx.Name = "checkBox_enableSinx";
            this.checkBox_enableSinx.Size = new System.Drawing.Size(99, 17);
            this.checkBox_enableSinx.TabIndex = 23;
            this.checkBox_enableSinx.Text = "Display Sin(x)/x";
            this.checkBox_enableSinx.UseVisualStyleBackColor = true;
            this.checkBox_enableSinx.CheckedChanged += new System.EventHandler(this.checkBox_enableSinx_CheckedChanged);
            // 
            // label8
            // 
            this.label8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(539, 181);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(100, 13);
            this.label8.TabIndex = 24;
            this.label8.Text = "(-0.01dB Passband)";
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(539, 207);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(100, 13);
            this.label9.TabIndex = 31;
            this.label9.Text = "(-0.01dB Passband)";
            // 
            // label10
            // 
            this.label10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(195, 207);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(82, 13);
            this.label10.TabIndex = 30;
            this.label10.Text = "Passband Stop:";
            // 
            // label15
            // 
            this.label15.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(12, 207);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(82, 13);
            this.label15.TabIndex = 29;
            this.label15.Text = "Passband Start:";
            // 
            // numericEdit_passband2end
            // 
            this.numericEdit_passband2end.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numericEdit_passband2end.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_passband2end.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.numericEdit_passband2end.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.NoEdit;
            this.numericEdit_passband2end.Location = new System.Drawing.Point(283, 204);
            this.numericEdit_passband2end.Name = "numericEdit_passband2end";
            this.numericEdit_passband2end.Size = new System.Drawing.Size(89, 20);
            this.numericEdit_passband2end.TabIndex = 28;
            // 
            // numericEdit_passband2start
            // 
            this.numericEdit_passband2start.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numericEdit_passband2start.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_passband2start.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.numericEdit_passband2start.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.NoEdit;
            this.numericEdit_passband2start.Location = new System.Drawing.Point(100, 204);
            this.numericEdit_passband2start.Name = "numericEdit_passband2start";
            this.numericEdit_passband2start.Size = new System.Drawing.Size(89, 20);
            this.numericEdit_passband2start.TabIndex = 27;
            // 
            // label16
            // 
            this.label16.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(378, 207);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(60, 13);
            this.label16.TabIndex = 26;
            this.label16.Text = "Bandwidth:";
            // 
            // numericEdit_passband2width
            // 
            this.numericEdit_passband2width.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numericEdit_passband2width.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_passband2width.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.numericEdit_passband2width.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.NoEdit;
            this.numericEdit_passband2width.Location = new System.Drawing.Point(444, 204);
            this.numericEdit_passband2width.Name = "numericEdit_passband2width";
            this.numericEdit_passband2width.Size = new System.Drawing.Size(89, 20);
            this.numericEdit_passband2width.TabIndex = 25;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(12, 155);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(76, 13);
            this.label17.TabIndex = 32;
            this.label17.Text = "Register 0x1C:";
            // 
            // textBox_reg1C
            // 
            this.textBox_reg1C.Location = new System.Drawing.Point(94, 152);
            this.textBox_reg1C.Name = "textBox_reg1C";
            this.textBox_reg1C.ReadOnly = true;
            this.textBox_reg1C.Size = new System.Drawing.Size(60, 20);
            this.textBox_reg1C.TabIndex = 33;
            this.textBox_reg1C.Text = "0x01";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(160, 155);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(77, 13);
            this.label18.TabIndex = 34;
            this.label18.Text = "Register 0x1D:";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(309, 155);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(76, 13);
            this.label19.TabIndex = 36;
            this.label19.Text = "Register 0x1E:";
            // 
            // textBox_reg1E
            // 
            this.textBox_reg1E.Location = new System.Drawing.Point(391, 152);
            this.textBox_reg1E.Name = "textBox_reg1E";
            this.textBox_reg1E.ReadOnly = true;
            this.textBox_reg1E.Size = new System.Drawing.Size(60, 20);
            this.textBox_reg1E.TabIndex = 37;
            this.textBox_reg1E.Text = "0x01";
            // 
            // textBox_reg1D
            // 
            this.textBox_reg1D.Location = new System.Drawing.Point(243, 152);
            this.textBox_reg1D.Name = "textBox_reg1D";
            this.textBox_reg1D.ReadOnly = true;
            this.textBox_reg1D.Size = new System.Drawing.Size(60, 20);
            this.textBox_reg1D.TabIndex = 35;
            this.textBox_reg1D.Text = "0x01";
            // 
            // FilterTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBox_reg1E);
            this.Controls.Add(this.label19);
            this.Controls.Add(this.textBox_reg1D);
            this.Controls.Add(this.label18);
            this.Controls.Add(this.textBox_reg1C);
            this.Controls.Add(this.label17);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.numericEdit_passband2end);
            this.Controls.Add(this.numericEdit_passband2start);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.numericEdit_passband2width);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.checkBox_enableSinx);
            this.Controls.Add(this.comboBox_dataSource);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.numericEdit_passband1end);
            this.Controls.Add(this.numericEdit_passband1start);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.numericEdit_passband1width);
            this.Controls.Add(this.legend1);
            this.Controls.Add(this.numericEdit_samplerate);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.numericEdit_afterFilter2freq);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.numericEdit_afterFilter1freq);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.groupBox_filter3);
            this.Controls.Add(this.groupBox_filter2);
            this.Controls.Add(this.groupBox_filter1);
            this.Controls.Add(this.waveformGraph1);
            this.Controls.Add(this.numericEdit_sampleFrequency);
            this.Controls.Add(this.label1);
            this.Name = "FilterTool";
            this.Size = new System.Drawing.Size(855, 409);
            this.Load += new System.EventHandler(this.Form_filtertool_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form_filtertool_Paint);
            this.Resize += new System.EventHandler(this.Form_filtertool_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_sampleFrequency)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.waveformGraph1)).EndInit();
            this.groupBox_filter1.ResumeLayout(false);
            this.groupBox_filter1.PerformLayout();
            this.groupBox_filter2.ResumeLayout(false);
            this.groupBox_filter2.PerformLayout();
            this.groupBox_filter3.ResumeLayout(false);
            this.groupBox_filter3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_afterFilter1freq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_afterFilter2freq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_samplerate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.legend1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband1width)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband1start)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband1end)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband2end)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband2start)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband2width)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }        

        #endregion

        private System.Windows.Forms.Label label1;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_sampleFrequency;
        private NationalInstruments.UI.WindowsForms.WaveformGraph waveformGraph1;
        private NationalInstruments.UI.WaveformPlot waveformPlot_filter1;
        private NationalInstruments.UI.XAxis xAxis1;
        private NationalInstruments.UI.YAxis yAxis1;
        private NationalInstruments.UI.WaveformPlot waveformPlot_filter2;
        private NationalInstruments.UI.WaveformPlot waveformPlot_filter3;
        private NationalInstruments.UI.WaveformPlot waveformPlot_overall;
        private System.Windows.Forms.GroupBox groupBox_filter1;
        private System.Windows.Forms.CheckBox checkBox_filter1_enable;
        private System.Windows.Forms.GroupBox groupBox_filter2;
        private System.Windows.Forms.CheckBox checkBox_filter2_enable;
        private System.Windows.Forms.GroupBox groupBox_filter3;
        private System.Windows.Forms.CheckBox checkBox_filter3_enable;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBox_filter1CenterFreq;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBox_filter2CenterFreq;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBox_filter3CenterFreq;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_afterFilter1freq;
        private System.Windows.Forms.Label label5;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_afterFilter2freq;
        private System.Windows.Forms.Label label6;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_samplerate;
        private System.Windows.Forms.Label label7;
        private NationalInstruments.UI.WindowsForms.Legend legend1;
        private NationalInstruments.UI.LegendItem legendItem_filter1;
        private NationalInstruments.UI.LegendItem legendItem_filter2;
        private NationalInstruments.UI.LegendItem legendItem_filter3;
        private NationalInstruments.UI.LegendItem legendItem_overall;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_passband1width;
        private NationalInstruments.UI.XYRangeAnnotation xyRangeAnnotation_passband1;
        private System.Windows.Forms.Label label11;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_passband1start;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_passband1end;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.ComboBox comboBox_dataSource;
        private System.Windows.Forms.CheckBox checkBox_enableSinx;
        private System.Windows.Forms.Label label8;
        private NationalInstruments.UI.WaveformPlot waveformPlot_sinx;
        private NationalInstruments.UI.LegendItem legendItem_sinx;
        private NationalInstruments.UI.WaveformPlot waveformPlot_data;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label15;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_passband2end;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_passband2start;
        private System.Windows.Forms.Label label16;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_passband2width;
        private NationalInstruments.UI.XYRangeAnnotation xyRangeAnnotation_passband2;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox textBox_reg1C;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TextBox textBox_reg1E;
        private System.Windows.Forms.TextBox textBox_reg1D;
    }
}
