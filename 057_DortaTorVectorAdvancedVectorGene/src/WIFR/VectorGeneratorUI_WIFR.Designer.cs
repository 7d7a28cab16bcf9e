namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR
{
    partial class VectorGeneratorUI_WIFR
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
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VectorGeneratorUI_WIFR));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.numericEdit_clockFreq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.panel_resolution = new System.Windows.Forms.Panel();
            this.numericEdit_dacResolution = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.panel_overallAmplitude = new System.Windows.Forms.Panel();
            this.numericEdit_peakAmplitude = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label11 = new System.Windows.Forms.Label();
            this.panel_dataFormat = new System.Windows.Forms.Panel();
            this.label12 = new System.Windows.Forms.Label();
            this.comboBox_unsigned = new System.Windows.Forms.ComboBox();
            this.panel_complex = new System.Windows.Forms.Panel();
            this.checkBox_generateComplex = new System.Windows.Forms.CheckBox();
            this.panel_generate = new System.Windows.Forms.Panel();
            this.button_generate = new System.Windows.Forms.Button();
            this.label_generateneeded = new System.Windows.Forms.Label();
            this.panel_main = new System.Windows.Forms.Panel();
            this.label_nocarriers = new System.Windows.Forms.Label();
            this.label_par = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.button_moveDown = new System.Windows.Forms.Button();
            this.button_moveUp = new System.Windows.Forms.Button();
            this.treeView_carriers = new System.Windows.Forms.TreeView();
            this.label2 = new System.Windows.Forms.Label();
            this.button_addcarriers = new System.Windows.Forms.Button();
            this.numericEdit_addcarrier_numberofcarriers = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label9 = new System.Windows.Forms.Label();
            this.comboBox_addcarrier_standard = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.numericEdit_addcarrier_amplitude = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label7 = new System.Windows.Forms.Label();
            this.numericEdit_addcarrier_centerfreq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label4 = new System.Windows.Forms.Label();
            this.contextMenuStrip_carriers = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_carrierProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_carrierDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.flowLayoutPanel_addCarrier = new System.Windows.Forms.FlowLayoutPanel();
            this.panel8 = new System.Windows.Forms.Panel();
            this.panel9 = new System.Windows.Forms.Panel();
            this.panel10 = new System.Windows.Forms.Panel();
            this.panel11 = new System.Windows.Forms.Panel();
            this.panel_addcarrier_carrierSpacing = new System.Windows.Forms.Panel();
            this.numericEdit_addcarrier_carrierspacing = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label10 = new System.Windows.Forms.Label();
            this.panel13 = new System.Windows.Forms.Panel();
            this.groupBox_addCarrier = new System.Windows.Forms.GroupBox();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_clockFreq)).BeginInit();
            this.panel_resolution.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_dacResolution)).BeginInit();
            this.panel_overallAmplitude.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_peakAmplitude)).BeginInit();
            this.panel_dataFormat.SuspendLayout();
            this.panel_complex.SuspendLayout();
            this.panel_generate.SuspendLayout();
            this.panel_main.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_numberofcarriers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_amplitude)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_centerfreq)).BeginInit();
            this.contextMenuStrip_carriers.SuspendLayout();
            this.flowLayoutPanel_addCarrier.SuspendLayout();
            this.panel8.SuspendLayout();
            this.panel9.SuspendLayout();
            this.panel10.SuspendLayout();
            this.panel11.SuspendLayout();
            this.panel_addcarrier_carrierSpacing.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_carrierspacing)).BeginInit();
            this.panel13.SuspendLayout();
            this.groupBox_addCarrier.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.flowLayoutPanel1.Controls.Add(this.panel1);
            this.flowLayoutPanel1.Controls.Add(this.panel_resolution);
            this.flowLayoutPanel1.Controls.Add(this.panel_overallAmplitude);
            this.flowLayoutPanel1.Controls.Add(this.panel_dataFormat);
            this.flowLayoutPanel1.Controls.Add(this.panel_complex);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(976, 32);
            this.flowLayoutPanel1.TabIndex = 79;
            this.flowLayoutPanel1.SizeChanged += new System.EventHandler(this.flowLayoutPanel1_SizeChanged);
            this.flowLayoutPanel1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel1
            // 
            this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.numericEdit_clockFreq);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(198, 26);
            this.panel1.TabIndex = 0;
            this.panel1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 13);
            this.label1.TabIndex = 67;
            this.label1.Text = "Data Rate:";
            this.label1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // numericEdit_clockFreq
            // 
            this.numericEdit_clockFreq.CoercionInterval = 1000D;
            this.numericEdit_clockFreq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S6\'Hz\'", true);
            this.numericEdit_clockFreq.Location = new System.Drawing.Point(80, 3);
            this.numericEdit_clockFreq.Name = "numericEdit_clockFreq";
            this.numericEdit_clockFreq.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceValue;
            this.numericEdit_clockFreq.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
            this.numericEdit_clockFreq.Size = new System.Drawing.Size(112, 20);
            this.numericEdit_clockFreq.TabIndex = 75;
            this.numericEdit_clockFreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericEdit_clockFreq.Value = 122880000D;
            this.numericEdit_clockFreq.ValueChanged += new System.EventHandler(this.numericEdit_clockFreq_ValueChanged);
            this.numericEdit_clockFreq.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_clockFreq_AfterChangeValue);
            this.numericEdit_clockFreq.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel_resolution
            // 
            this.panel_resolution.Controls.Add(this.numericEdit_dacResolution);
            this.panel_resolution.Controls.Add(this.label6);
            this.panel_resolution.Controls.Add(this.label5);
            this.panel_resolution.Location = new System.Drawing.Point(207, 3);
            this.panel_resolution.Name = "panel_resolution";
            this.panel_resolution.Size = new System.Drawing.Size(135, 26);
            this.panel_resolution.TabIndex = 1;
            this.panel_resolution.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // numericEdit_dacResolution
            // 
            this.numericEdit_dacResolution.CoercionMode = NationalInstruments.UI.NumericCoercionMode.ToInterval;
            this.numericEdit_dacResolution.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateGenericMode("0");
            this.numericEdit_dacResolution.Location = new System.Drawing.Point(69, 3);
            this.numericEdit_dacResolution.Name = "numericEdit_dacResolution";
            this.numericEdit_dacResolution.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceValue;
            this.numericEdit_dacResolution.Range = new NationalInstruments.UI.Range(8D, 16D);
            this.numericEdit_dacResolution.Size = new System.Drawing.Size(42, 20);
            this.numericEdit_dacResolution.TabIndex = 76;
            this.numericEdit_dacResolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericEdit_dacResolution.Value = 16D;
            this.numericEdit_dacResolution.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(3, 6);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(60, 13);
            this.label6.TabIndex = 68;
            this.label6.Text = "Resolution:";
            this.label6.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(109, 6);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(23, 13);
            this.label5.TabIndex = 69;
            this.label5.Text = "bits";
            this.label5.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel_overallAmplitude
            // 
            this.panel_overallAmplitude.Controls.Add(this.numericEdit_peakAmplitude);
            this.panel_overallAmplitude.Controls.Add(this.label11);
            this.panel_overallAmplitude.Location = new System.Drawing.Point(348, 3);
            this.panel_overallAmplitude.Name = "panel_overallAmplitude";
            this.panel_overallAmplitude.Size = new System.Drawing.Size(160, 26);
            this.panel_overallAmplitude.TabIndex = 4;
            this.panel_overallAmplitude.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // numericEdit_peakAmplitude
            // 
            this.numericEdit_peakAmplitude.CoercionInterval = 0.01D;
            this.numericEdit_peakAmplitude.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateGenericMode("0.00 dB");
            this.numericEdit_peakAmplitude.Location = new System.Drawing.Point(88, 3);
            this.numericEdit_peakAmplitude.Name = "numericEdit_peakAmplitude";
            this.numericEdit_peakAmplitude.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceValue;
            this.numericEdit_peakAmplitude.Range = new NationalInstruments.UI.Range(double.NegativeInfinity, 0D);
            this.numericEdit_peakAmplitude.Size = new System.Drawing.Size(72, 20);
            this.numericEdit_peakAmplitude.TabIndex = 73;
            this.numericEdit_peakAmplitude.ValueChanged += new System.EventHandler(this.numericEdit_peakAmplitude_ValueChanged);
            this.numericEdit_peakAmplitude.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(3, 6);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(79, 13);
            this.label11.TabIndex = 72;
            this.label11.Text = "Digital Backoff:";
            this.label11.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel_dataFormat
            // 
            this.panel_dataFormat.Controls.Add(this.label12);
            this.panel_dataFormat.Controls.Add(this.comboBox_unsigned);
            this.panel_dataFormat.Location = new System.Drawing.Point(514, 3);
            this.panel_dataFormat.Name = "panel_dataFormat";
            this.panel_dataFormat.Size = new System.Drawing.Size(192, 26);
            this.panel_dataFormat.TabIndex = 2;
            this.panel_dataFormat.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(0, 6);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(82, 13);
            this.label12.TabIndex = 72;
            this.label12.Text = "Number Format:";
            // 
            // comboBox_unsigned
            // 
            this.comboBox_unsigned.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_unsigned.FormattingEnabled = true;
            this.comboBox_unsigned.Items.AddRange(new object[] {
            "Unsigned",
            "2\'s Complement"});
            this.comboBox_unsigned.Location = new System.Drawing.Point(82, 2);
            this.comboBox_unsigned.Name = "comboBox_unsigned";
            this.comboBox_unsigned.Size = new System.Drawing.Size(106, 21);
            this.comboBox_unsigned.TabIndex = 71;
            // 
            // panel_complex
            // 
            this.panel_complex.Controls.Add(this.checkBox_generateComplex);
            this.panel_complex.Location = new System.Drawing.Point(712, 3);
            this.panel_complex.Name = "panel_complex";
            this.panel_complex.Size = new System.Drawing.Size(177, 26);
            this.panel_complex.TabIndex = 3;
            this.panel_complex.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // checkBox_generateComplex
            // 
            this.checkBox_generateComplex.AutoSize = true;
            this.checkBox_generateComplex.Checked = true;
            this.checkBox_generateComplex.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_generateComplex.Location = new System.Drawing.Point(3, 5);
            this.checkBox_generateComplex.Name = "checkBox_generateComplex";
            this.checkBox_generateComplex.Size = new System.Drawing.Size(171, 17);
            this.checkBox_generateComplex.TabIndex = 71;
            this.checkBox_generateComplex.Text = "Generate Complex Data (I && Q)";
            this.checkBox_generateComplex.UseVisualStyleBackColor = true;
            this.checkBox_generateComplex.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel_generate
            // 
            this.panel_generate.BackColor = System.Drawing.Color.White;
            this.panel_generate.Controls.Add(this.button_generate);
            this.panel_generate.Controls.Add(this.label_generateneeded);
            this.panel_generate.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel_generate.Location = new System.Drawing.Point(0, 390);
            this.panel_generate.Name = "panel_generate";
            this.panel_generate.Size = new System.Drawing.Size(976, 28);
            this.panel_generate.TabIndex = 80;
            this.panel_generate.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // button_generate
            // 
            this.button_generate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_generate.BackColor = System.Drawing.SystemColors.Control;
            this.button_generate.Location = new System.Drawing.Point(899, 3);
            this.button_generate.Name = "button_generate";
            this.button_generate.Size = new System.Drawing.Size(74, 21);
            this.button_generate.TabIndex = 79;
            this.button_generate.Text = "Generate";
            this.button_generate.UseVisualStyleBackColor = false;
            this.button_generate.Click += new System.EventHandler(this.button_generate_Click);
            this.button_generate.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label_generateneeded
            // 
            this.label_generateneeded.AutoSize = true;
            this.label_generateneeded.Location = new System.Drawing.Point(6, 7);
            this.label_generateneeded.Name = "label_generateneeded";
            this.label_generateneeded.Size = new System.Drawing.Size(291, 13);
            this.label_generateneeded.TabIndex = 73;
            this.label_generateneeded.Text = "Vector settings changed! Re-generate vector before use  -->";
            this.label_generateneeded.Visible = false;
            this.label_generateneeded.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel_main
            // 
            this.panel_main.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_main.BackColor = System.Drawing.Color.White;
            this.panel_main.Controls.Add(this.label_nocarriers);
            this.panel_main.Controls.Add(this.label_par);
            this.panel_main.Controls.Add(this.label3);
            this.panel_main.Controls.Add(this.button_moveDown);
            this.panel_main.Controls.Add(this.button_moveUp);
            this.panel_main.Controls.Add(this.treeView_carriers);
            this.panel_main.Controls.Add(this.label2);
            this.panel_main.Location = new System.Drawing.Point(0, 32);
            this.panel_main.Name = "panel_main";
            this.panel_main.Size = new System.Drawing.Size(977, 297);
            this.panel_main.TabIndex = 81;
            this.panel_main.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label_nocarriers
            // 
            this.label_nocarriers.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_nocarriers.ForeColor = System.Drawing.Color.Gray;
            this.label_nocarriers.Location = new System.Drawing.Point(6, 30);
            this.label_nocarriers.Name = "label_nocarriers";
            this.label_nocarriers.Size = new System.Drawing.Size(925, 32);
            this.label_nocarriers.TabIndex = 85;
            this.label_nocarriers.Text = "No carriers have been added to this vector!\r\nUse the controls below to add carrie" +
    "rs.";
            this.label_nocarriers.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_nocarriers.VisibleChanged += new System.EventHandler(this.label_nocarriers_VisibleChanged);
            // 
            // label_par
            // 
            this.label_par.AutoSize = true;
            this.label_par.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_par.Location = new System.Drawing.Point(153, 3);
            this.label_par.Name = "label_par";
            this.label_par.Size = new System.Drawing.Size(272, 13);
            this.label_par.TabIndex = 82;
            this.label_par.Text = "Peak-to-Average Ratio of last generated vector: N/A dB";
            this.label_par.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(799, 3);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(132, 13);
            this.label3.TabIndex = 81;
            this.label3.Text = "Double-click Carrier to Edit";
            this.label3.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // button_moveDown
            // 
            this.button_moveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_moveDown.BackColor = System.Drawing.SystemColors.Control;
            this.button_moveDown.Image = global::DortaTor.Vector.AdvancedVectorGenerator.Properties.Resources.BuilderDialog_movedown;
            this.button_moveDown.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.button_moveDown.Location = new System.Drawing.Point(940, 50);
            this.button_moveDown.Name = "button_moveDown";
            this.button_moveDown.Size = new System.Drawing.Size(28, 25);
            this.button_moveDown.TabIndex = 80;
            this.button_moveDown.UseVisualStyleBackColor = false;
            this.button_moveDown.Click += new System.EventHandler(this.button_moveDown_Click);
            this.button_moveDown.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // button_moveUp
            // 
            this.button_moveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_moveUp.BackColor = System.Drawing.SystemColors.Control;
            this.button_moveUp.Image = ((System.Drawing.Image)(resources.GetObject("button_moveUp.Image")));
            this.button_moveUp.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.button_moveUp.Location = new System.Drawing.Point(940, 19);
            this.button_moveUp.Name = "button_moveUp";
            this.button_moveUp.Size = new System.Drawing.Size(28, 25);
            this.button_moveUp.TabIndex = 79;
            this.button_moveUp.UseVisualStyleBackColor = false;
            this.button_moveUp.Click += new System.EventHandler(this.button_moveUp_Click);
            this.button_moveUp.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // treeView_carriers
            // 
            this.treeView_carriers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeView_carriers.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.treeView_carriers.FullRowSelect = true;
            this.treeView_carriers.Location = new System.Drawing.Point(6, 19);
            this.treeView_carriers.Name = "treeView_carriers";
            this.treeView_carriers.ShowLines = false;
            this.treeView_carriers.Size = new System.Drawing.Size(928, 272);
            this.treeView_carriers.TabIndex = 78;
            this.treeView_carriers.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.treeView_carriers_DrawNode);
            this.treeView_carriers.SizeChanged += new System.EventHandler(this.treeView_carriers_SizeChanged);
            this.treeView_carriers.Click += new System.EventHandler(this.treeView_carriers_Click);
            this.treeView_carriers.DoubleClick += new System.EventHandler(this.treeView_carriers_DoubleClick);
            this.treeView_carriers.Enter += new System.EventHandler(this.treeView_carriers_Enter);
            this.treeView_carriers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeView_carriers_KeyDown);
            this.treeView_carriers.MouseClick += new System.Windows.Forms.MouseEventHandler(this.treeView_carriers_MouseClick);
            this.treeView_carriers.MouseCaptureChanged += new System.EventHandler(this.treeView_carriers_MouseCaptureChanged);
            this.treeView_carriers.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView_carriers_MouseDown);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(45, 13);
            this.label2.TabIndex = 66;
            this.label2.Text = "Carriers:";
            this.label2.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // button_addcarriers
            // 
            this.button_addcarriers.BackColor = System.Drawing.SystemColors.Control;
            this.button_addcarriers.Location = new System.Drawing.Point(3, 1);
            this.button_addcarriers.Name = "button_addcarriers";
            this.button_addcarriers.Size = new System.Drawing.Size(74, 22);
            this.button_addcarriers.TabIndex = 77;
            this.button_addcarriers.Text = "Add Carriers";
            this.button_addcarriers.UseVisualStyleBackColor = false;
            this.button_addcarriers.Click += new System.EventHandler(this.button_addcarriers_Click);
            // 
            // numericEdit_addcarrier_numberofcarriers
            // 
            this.numericEdit_addcarrier_numberofcarriers.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateGenericMode("0");
            this.numericEdit_addcarrier_numberofcarriers.Location = new System.Drawing.Point(86, 3);
            this.numericEdit_addcarrier_numberofcarriers.Name = "numericEdit_addcarrier_numberofcarriers";
            this.numericEdit_addcarrier_numberofcarriers.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceValue;
            this.numericEdit_addcarrier_numberofcarriers.Range = new NationalInstruments.UI.Range(1D, 999D);
            this.numericEdit_addcarrier_numberofcarriers.Size = new System.Drawing.Size(47, 20);
            this.numericEdit_addcarrier_numberofcarriers.TabIndex = 76;
            this.numericEdit_addcarrier_numberofcarriers.Value = 1D;
            this.numericEdit_addcarrier_numberofcarriers.ValueChanged += new System.EventHandler(this.numericEdit_addcarrier_numberofcarriers_ValueChanged);
            this.numericEdit_addcarrier_numberofcarriers.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(3, 6);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(77, 13);
            this.label9.TabIndex = 75;
            this.label9.Text = "No. of Carriers:";
            this.label9.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // comboBox_addcarrier_standard
            // 
            this.comboBox_addcarrier_standard.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_addcarrier_standard.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_addcarrier_standard.FormattingEnabled = true;
            this.comboBox_addcarrier_standard.Location = new System.Drawing.Point(62, 3);
            this.comboBox_addcarrier_standard.Name = "comboBox_addcarrier_standard";
            this.comboBox_addcarrier_standard.Size = new System.Drawing.Size(124, 21);
            this.comboBox_addcarrier_standard.TabIndex = 73;
            this.comboBox_addcarrier_standard.SelectionChangeCommitted += new System.EventHandler(this.comboBox_addcarrier_standard_SelectionChangeCommitted);
            this.comboBox_addcarrier_standard.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(3, 6);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(53, 13);
            this.label8.TabIndex = 72;
            this.label8.Text = "Standard:";
            this.label8.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // numericEdit_addcarrier_amplitude
            // 
            this.numericEdit_addcarrier_amplitude.CoercionInterval = 0.01D;
            this.numericEdit_addcarrier_amplitude.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateGenericMode("0.00 dB");
            this.numericEdit_addcarrier_amplitude.Location = new System.Drawing.Point(107, 3);
            this.numericEdit_addcarrier_amplitude.Name = "numericEdit_addcarrier_amplitude";
            this.numericEdit_addcarrier_amplitude.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceValue;
            this.numericEdit_addcarrier_amplitude.Range = new NationalInstruments.UI.Range(double.NegativeInfinity, 0D);
            this.numericEdit_addcarrier_amplitude.Size = new System.Drawing.Size(72, 20);
            this.numericEdit_addcarrier_amplitude.TabIndex = 71;
            this.numericEdit_addcarrier_amplitude.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(3, 6);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(98, 13);
            this.label7.TabIndex = 70;
            this.label7.Text = "Relative Amplitude:";
            this.label7.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // numericEdit_addcarrier_centerfreq
            // 
            this.numericEdit_addcarrier_centerfreq.CoercionInterval = 1000000D;
            this.numericEdit_addcarrier_centerfreq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.numericEdit_addcarrier_centerfreq.Location = new System.Drawing.Point(103, 3);
            this.numericEdit_addcarrier_centerfreq.Name = "numericEdit_addcarrier_centerfreq";
            this.numericEdit_addcarrier_centerfreq.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceValue;
            this.numericEdit_addcarrier_centerfreq.Size = new System.Drawing.Size(94, 20);
            this.numericEdit_addcarrier_centerfreq.TabIndex = 69;
            this.numericEdit_addcarrier_centerfreq.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(94, 13);
            this.label4.TabIndex = 68;
            this.label4.Text = "Center Frequency:";
            this.label4.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // contextMenuStrip_carriers
            // 
            this.contextMenuStrip_carriers.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_carrierProperties,
            this.ToolStripMenuItem_carrierDelete});
            this.contextMenuStrip_carriers.Name = "contextMenuStrip_carriers";
            this.contextMenuStrip_carriers.Size = new System.Drawing.Size(135, 48);
            this.contextMenuStrip_carriers.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_carriers_Opening);
            // 
            // toolStripMenuItem_carrierProperties
            // 
            this.toolStripMenuItem_carrierProperties.Image = global::DortaTor.Vector.AdvancedVectorGenerator.Properties.Resources.PropertiesHS;
            this.toolStripMenuItem_carrierProperties.Name = "toolStripMenuItem_carrierProperties";
            this.toolStripMenuItem_carrierProperties.Size = new System.Drawing.Size(134, 22);
            this.toolStripMenuItem_carrierProperties.Text = "Properties";
            this.toolStripMenuItem_carrierProperties.Click += new System.EventHandler(this.toolStripMenuItem_carrierProperties_Click);
            // 
            // ToolStripMenuItem_carrierDelete
            // 
            this.ToolStripMenuItem_carrierDelete.Image = global::DortaTor.Vector.AdvancedVectorGenerator.Properties.Resources.DeleteHS;
            this.ToolStripMenuItem_carrierDelete.Name = "ToolStripMenuItem_carrierDelete";
            this.ToolStripMenuItem_carrierDelete.Size = new System.Drawing.Size(134, 22);
            this.ToolStripMenuItem_carrierDelete.Text = "Delete";
            this.ToolStripMenuItem_carrierDelete.Click += new System.EventHandler(this.deletToolStripMenuItem_carrierDelete_Click);
            // 
            // flowLayoutPanel_addCarrier
            // 
            this.flowLayoutPanel_addCarrier.AutoSize = true;
            this.flowLayoutPanel_addCarrier.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel_addCarrier.BackColor = System.Drawing.Color.White;
            this.flowLayoutPanel_addCarrier.Controls.Add(this.panel8);
            this.flowLayoutPanel_addCarrier.Controls.Add(this.panel9);
            this.flowLayoutPanel_addCarrier.Controls.Add(this.panel10);
            this.flowLayoutPanel_addCarrier.Controls.Add(this.panel11);
            this.flowLayoutPanel_addCarrier.Controls.Add(this.panel_addcarrier_carrierSpacing);
            this.flowLayoutPanel_addCarrier.Controls.Add(this.panel13);
            this.flowLayoutPanel_addCarrier.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel_addCarrier.Location = new System.Drawing.Point(3, 16);
            this.flowLayoutPanel_addCarrier.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel_addCarrier.Name = "flowLayoutPanel_addCarrier";
            this.flowLayoutPanel_addCarrier.Size = new System.Drawing.Size(922, 50);
            this.flowLayoutPanel_addCarrier.TabIndex = 82;
            this.flowLayoutPanel_addCarrier.SizeChanged += new System.EventHandler(this.flowLayoutPanel_addCarrier_SizeChanged);
            // 
            // panel8
            // 
            this.panel8.Controls.Add(this.numericEdit_addcarrier_centerfreq);
            this.panel8.Controls.Add(this.label4);
            this.panel8.Location = new System.Drawing.Point(0, 0);
            this.panel8.Margin = new System.Windows.Forms.Padding(0);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(200, 25);
            this.panel8.TabIndex = 1;
            this.panel8.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel9
            // 
            this.panel9.Controls.Add(this.numericEdit_addcarrier_amplitude);
            this.panel9.Controls.Add(this.label7);
            this.panel9.Location = new System.Drawing.Point(200, 0);
            this.panel9.Margin = new System.Windows.Forms.Padding(0);
            this.panel9.Name = "panel9";
            this.panel9.Size = new System.Drawing.Size(177, 25);
            this.panel9.TabIndex = 2;
            this.panel9.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel10
            // 
            this.panel10.Controls.Add(this.comboBox_addcarrier_standard);
            this.panel10.Controls.Add(this.label8);
            this.panel10.Location = new System.Drawing.Point(377, 0);
            this.panel10.Margin = new System.Windows.Forms.Padding(0);
            this.panel10.Name = "panel10";
            this.panel10.Size = new System.Drawing.Size(188, 25);
            this.panel10.TabIndex = 3;
            this.panel10.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel11
            // 
            this.panel11.Controls.Add(this.numericEdit_addcarrier_numberofcarriers);
            this.panel11.Controls.Add(this.label9);
            this.panel11.Location = new System.Drawing.Point(565, 0);
            this.panel11.Margin = new System.Windows.Forms.Padding(0);
            this.panel11.Name = "panel11";
            this.panel11.Size = new System.Drawing.Size(138, 25);
            this.panel11.TabIndex = 4;
            this.panel11.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel_addcarrier_carrierSpacing
            // 
            this.panel_addcarrier_carrierSpacing.Controls.Add(this.numericEdit_addcarrier_carrierspacing);
            this.panel_addcarrier_carrierSpacing.Controls.Add(this.label10);
            this.panel_addcarrier_carrierSpacing.Enabled = false;
            this.panel_addcarrier_carrierSpacing.Location = new System.Drawing.Point(703, 0);
            this.panel_addcarrier_carrierSpacing.Margin = new System.Windows.Forms.Padding(0);
            this.panel_addcarrier_carrierSpacing.Name = "panel_addcarrier_carrierSpacing";
            this.panel_addcarrier_carrierSpacing.Size = new System.Drawing.Size(189, 25);
            this.panel_addcarrier_carrierSpacing.TabIndex = 5;
            this.panel_addcarrier_carrierSpacing.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // numericEdit_addcarrier_carrierspacing
            // 
            this.numericEdit_addcarrier_carrierspacing.CoercionInterval = 1000000D;
            this.numericEdit_addcarrier_carrierspacing.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.numericEdit_addcarrier_carrierspacing.Location = new System.Drawing.Point(91, 3);
            this.numericEdit_addcarrier_carrierspacing.Name = "numericEdit_addcarrier_carrierspacing";
            this.numericEdit_addcarrier_carrierspacing.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceValue;
            this.numericEdit_addcarrier_carrierspacing.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
            this.numericEdit_addcarrier_carrierspacing.Size = new System.Drawing.Size(94, 20);
            this.numericEdit_addcarrier_carrierspacing.TabIndex = 70;
            this.numericEdit_addcarrier_carrierspacing.Value = 1000000D;
            this.numericEdit_addcarrier_carrierspacing.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(3, 6);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(82, 13);
            this.label10.TabIndex = 0;
            this.label10.Text = "Carrier Spacing:";
            this.label10.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel13
            // 
            this.panel13.Controls.Add(this.button_addcarriers);
            this.panel13.Location = new System.Drawing.Point(0, 25);
            this.panel13.Margin = new System.Windows.Forms.Padding(0);
            this.panel13.Name = "panel13";
            this.panel13.Size = new System.Drawing.Size(80, 25);
            this.panel13.TabIndex = 6;
            this.panel13.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // groupBox_addCarrier
            // 
            this.groupBox_addCarrier.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_addCarrier.Controls.Add(this.flowLayoutPanel_addCarrier);
            this.groupBox_addCarrier.Location = new System.Drawing.Point(6, 335);
            this.groupBox_addCarrier.Name = "groupBox_addCarrier";
            this.groupBox_addCarrier.Size = new System.Drawing.Size(928, 52);
            this.groupBox_addCarrier.TabIndex = 83;
            this.groupBox_addCarrier.TabStop = false;
            this.groupBox_addCarrier.Text = "Add Carrier";
            // 
            // helpProvider1
            // 
            this.helpProvider1.HelpNamespace = "Advanced_Vector_Generator.chm";
            // 
            // VectorGeneratorUI_WIFR
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.groupBox_addCarrier);
            this.Controls.Add(this.panel_main);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.panel_generate);
            this.helpProvider1.SetHelpKeyword(this, "Advanced_Vector_Generator\\Wireless_Infrastructure.htm");
            this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            this.Name = "VectorGeneratorUI_WIFR";
            this.helpProvider1.SetShowHelp(this, true);
            this.Size = new System.Drawing.Size(976, 418);
            this.Load += new System.EventHandler(this.VectorGeneratorUI_Load);
            this.SizeChanged += new System.EventHandler(this.VectorGeneratorUI_SizeChanged);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.VectorGeneratorUI_WIFR_MouseClick);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_clockFreq)).EndInit();
            this.panel_resolution.ResumeLayout(false);
            this.panel_resolution.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_dacResolution)).EndInit();
            this.panel_overallAmplitude.ResumeLayout(false);
            this.panel_overallAmplitude.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_peakAmplitude)).EndInit();
            this.panel_dataFormat.ResumeLayout(false);
            this.panel_dataFormat.PerformLayout();
            this.panel_complex.ResumeLayout(false);
            this.panel_complex.PerformLayout();
            this.panel_generate.ResumeLayout(false);
            this.panel_generate.PerformLayout();
            this.panel_main.ResumeLayout(false);
            this.panel_main.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_numberofcarriers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_amplitude)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_centerfreq)).EndInit();
            this.contextMenuStrip_carriers.ResumeLayout(false);
            this.flowLayoutPanel_addCarrier.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            this.panel8.PerformLayout();
            this.panel9.ResumeLayout(false);
            this.panel9.PerformLayout();
            this.panel10.ResumeLayout(false);
            this.panel10.PerformLayout();
            this.panel11.ResumeLayout(false);
            this.panel11.PerformLayout();
            this.panel_addcarrier_carrierSpacing.ResumeLayout(false);
            this.panel_addcarrier_carrierSpacing.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_carrierspacing)).EndInit();
            this.panel13.ResumeLayout(false);
            this.groupBox_addCarrier.ResumeLayout(false);
            this.groupBox_addCarrier.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_clockFreq;
        private System.Windows.Forms.Panel panel_resolution;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_dacResolution;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel panel_dataFormat;
        private System.Windows.Forms.Panel panel_complex;
        private System.Windows.Forms.CheckBox checkBox_generateComplex;
        private System.Windows.Forms.Panel panel_generate;
        private System.Windows.Forms.Button button_generate;
        private System.Windows.Forms.Label label_generateneeded;
        private System.Windows.Forms.Panel panel_main;
        private System.Windows.Forms.Label label2;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_addcarrier_centerfreq;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label7;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_addcarrier_amplitude;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBox_addcarrier_standard;
        private System.Windows.Forms.Label label8;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_addcarrier_numberofcarriers;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button button_addcarriers;
        private System.Windows.Forms.TreeView treeView_carriers;
        private System.Windows.Forms.Button button_moveUp;
        private System.Windows.Forms.Button button_moveDown;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_carriers;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_carrierDelete;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_carrierProperties;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel_addCarrier;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Panel panel10;
        private System.Windows.Forms.Panel panel11;
        private System.Windows.Forms.Panel panel_addcarrier_carrierSpacing;
        private System.Windows.Forms.Panel panel13;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_addcarrier_carrierspacing;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.GroupBox groupBox_addCarrier;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panel_overallAmplitude;
        private System.Windows.Forms.Label label11;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_peakAmplitude;
        private System.Windows.Forms.Label label_par;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.ComboBox comboBox_unsigned;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label_nocarriers;



    }
}
