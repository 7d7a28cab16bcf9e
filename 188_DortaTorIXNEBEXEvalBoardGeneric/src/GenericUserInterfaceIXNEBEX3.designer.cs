namespace DortaTor.IXNEBEX.EvalBoard.Generic
{
    partial class GenericUserInterfaceIXNEBEX3
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DortaTor.Vector.Common.NullVector nullVector2 = new DortaTor.Vector.Common.NullVector();
            DortaTor.Vector.Common.NullVector nullVector1 = new DortaTor.Vector.Common.NullVector();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericUserInterfaceIXNEBEX3));
            this.groupBox_dataPlayback = new System.Windows.Forms.GroupBox();
            this.button_pause = new System.Windows.Forms.Button();
            this.button_play = new System.Windows.Forms.Button();
            this.button_stop = new System.Windows.Forms.Button();
            this.panel_slaveStatus = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBox_slaveStatus = new System.Windows.Forms.PictureBox();
            this.vectorSelectionBoxQ = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.vectorSelectionBoxI = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.comboBox_dataAlignment = new System.Windows.Forms.ComboBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.numericUpDown_dataWidth = new System.Windows.Forms.NumericUpDown();
            this.label_playModeCount = new System.Windows.Forms.Label();
            this.numericUpDown_playModeCount = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.comboBox_playMode = new System.Windows.Forms.ComboBox();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.label_qdatavector = new System.Windows.Forms.Label();
            this.label_Idatavector = new System.Windows.Forms.Label();
            this.button_download = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.checkBox_enableCMOSdelay = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.numericEdit_CMOSdelay = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.textBox_dcoFreq = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.button_idlePattern = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.timer_pollPlaybackDone = new System.Windows.Forms.Timer(this.components);
            this.toolTip_IQcombo = new System.Windows.Forms.ToolTip(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.groupBox_dataPlayback.SuspendLayout();
            this.panel_slaveStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_slaveStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_dataWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).BeginInit();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_CMOSdelay)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_dataPlayback
            // 
            this.groupBox_dataPlayback.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_dataPlayback.Controls.Add(this.button_pause);
            this.groupBox_dataPlayback.Controls.Add(this.button_play);
            this.groupBox_dataPlayback.Controls.Add(this.button_stop);
            this.groupBox_dataPlayback.Controls.Add(this.panel_slaveStatus);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionBoxQ);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionBoxI);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_dataAlignment);
            this.groupBox_dataPlayback.Controls.Add(this.label16);
            this.groupBox_dataPlayback.Controls.Add(this.label15);
            this.groupBox_dataPlayback.Controls.Add(this.label14);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_dataWidth);
            this.groupBox_dataPlayback.Controls.Add(this.label_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.label12);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_playMode);
            this.groupBox_dataPlayback.Controls.Add(this.progressBar_downloadProgress);
            this.groupBox_dataPlayback.Controls.Add(this.label9);
            this.groupBox_dataPlayback.Controls.Add(this.label_qdatavector);
            this.groupBox_dataPlayback.Controls.Add(this.label_Idatavector);
            this.groupBox_dataPlayback.Controls.Add(this.button_download);
            this.groupBox_dataPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_dataPlayback.Location = new System.Drawing.Point(3, 3);
            this.groupBox_dataPlayback.Name = "groupBox_dataPlayback";
            this.groupBox_dataPlayback.Size = new System.Drawing.Size(359, 200);
            this.groupBox_dataPlayback.TabIndex = 8;
            this.groupBox_dataPlayback.TabStop = false;
            this.groupBox_dataPlayback.Text = "Data Playback";
            // 
            // button_pause
            // 
            this.button_pause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_pause.Enabled = false;
            this.button_pause.Image = global::DortaTor.IXNEBEX.EvalBoard.Generic.Properties.Resources.pausehs;
            this.button_pause.Location = new System.Drawing.Point(287, 164);
            this.button_pause.Name = "button_pause";
            this.button_pause.Size = new System.Drawing.Size(30, 30);
            this.button_pause.TabIndex = 9;
            this.button_pause.UseVisualStyleBackColor = true;
            this.button_pause.Click += new System.EventHandler(this.button_pause_Click);
            // 
            // button_play
            // 
            this.button_play.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_play.Enabled = false;
            this.button_play.Image = global::DortaTor.IXNEBEX.EvalBoard.Generic.Properties.Resources.playhs;
            this.button_play.Location = new System.Drawing.Point(251, 164);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 8;
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            // 
            // button_stop
            // 
            this.button_stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_stop.Enabled = false;
            this.button_stop.Image = global::DortaTor.IXNEBEX.EvalBoard.Generic.Properties.Resources.stophs;
            this.button_stop.Location = new System.Drawing.Point(323, 164);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 10;
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // panel_slaveStatus
            // 
            this.panel_slaveStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_slaveStatus.Controls.Add(this.label3);
            this.panel_slaveStatus.Controls.Add(this.pictureBox_slaveStatus);
            this.panel_slaveStatus.Location = new System.Drawing.Point(251, 164);
            this.panel_slaveStatus.Name = "panel_slaveStatus";
            this.panel_slaveStatus.Size = new System.Drawing.Size(102, 30);
            this.panel_slaveStatus.TabIndex = 26;
            this.panel_slaveStatus.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 13);
            this.label3.TabIndex = 26;
            this.label3.Text = "Status:";
            // 
            // pictureBox_slaveStatus
            // 
            this.pictureBox_slaveStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox_slaveStatus.Location = new System.Drawing.Point(50, 0);
            this.pictureBox_slaveStatus.Name = "pictureBox_slaveStatus";
            this.pictureBox_slaveStatus.Size = new System.Drawing.Size(30, 30);
            this.pictureBox_slaveStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox_slaveStatus.TabIndex = 25;
            this.pictureBox_slaveStatus.TabStop = false;
            // 
            // vectorSelectionBoxQ
            // 
            this.vectorSelectionBoxQ.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBoxQ.DataVectors = new DortaTor.Vector.Common.DataVector[0];
            this.vectorSelectionBoxQ.FixedVector = false;
            this.vectorSelectionBoxQ.FixedVectorText = "";
            this.vectorSelectionBoxQ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBoxQ.Location = new System.Drawing.Point(90, 44);
            this.vectorSelectionBoxQ.Name = "vectorSelectionBoxQ";
            this.vectorSelectionBoxQ.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.Integer;
            this.vectorSelectionBoxQ.Resolution = 16;
            this.vectorSelectionBoxQ.SampleFrequency = 0;
            this.vectorSelectionBoxQ.SampleFrequencyTolerance = 0;
            nullVector2.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.Integer;
            nullVector2.Resolution = 2147483647;
            nullVector2.SampleRate = double.NaN;
            nullVector2.SubIndex = "";
            this.vectorSelectionBoxQ.SelectedVector = nullVector2;
            this.vectorSelectionBoxQ.Size = new System.Drawing.Size(263, 21);
            this.vectorSelectionBoxQ.TabIndex = 24;
            this.vectorSelectionBoxQ.VectorLengthDivisor = 128;
            this.vectorSelectionBoxQ.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBoxQ.VectorLengthMinimum = 128;
            this.vectorSelectionBoxQ.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBox_VectorChangeCommitted);
            // 
            // vectorSelectionBoxI
            // 
            this.vectorSelectionBoxI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBoxI.DataVectors = new DortaTor.Vector.Common.DataVector[0];
            this.vectorSelectionBoxI.FixedVector = false;
            this.vectorSelectionBoxI.FixedVectorText = "";
            this.vectorSelectionBoxI.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBoxI.Location = new System.Drawing.Point(90, 19);
            this.vectorSelectionBoxI.Name = "vectorSelectionBoxI";
            this.vectorSelectionBoxI.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.Integer;
            this.vectorSelectionBoxI.Resolution = 16;
            this.vectorSelectionBoxI.SampleFrequency = 0;
            this.vectorSelectionBoxI.SampleFrequencyTolerance = 0;
            nullVector1.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.Integer;
            nullVector1.Resolution = 2147483647;
            nullVector1.SampleRate = double.NaN;
            nullVector1.SubIndex = "";
            this.vectorSelectionBoxI.SelectedVector = nullVector1;
            this.vectorSelectionBoxI.Size = new System.Drawing.Size(263, 21);
            this.vectorSelectionBoxI.TabIndex = 23;
            this.vectorSelectionBoxI.VectorLengthDivisor = 128;
            this.vectorSelectionBoxI.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBoxI.VectorLengthMinimum = 128;
            this.vectorSelectionBoxI.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBox_VectorChangeCommitted);
            // 
            // comboBox_dataAlignment
            // 
            this.comboBox_dataAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_dataAlignment.FormattingEnabled = true;
            this.comboBox_dataAlignment.Items.AddRange(new object[] {
            "MSB Justified",
            "LSB Justified"});
            this.comboBox_dataAlignment.Location = new System.Drawing.Point(245, 99);
            this.comboBox_dataAlignment.Name = "comboBox_dataAlignment";
            this.comboBox_dataAlignment.Size = new System.Drawing.Size(108, 21);
            this.comboBox_dataAlignment.TabIndex = 6;
            this.comboBox_dataAlignment.SelectionChangeCommitted += new System.EventHandler(this.comboBox_dataAlignment_SelectionChangeCommitted);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(183, 102);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(56, 13);
            this.label16.TabIndex = 20;
            this.label16.Text = "Alignment:";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 102);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(64, 13);
            this.label15.TabIndex = 19;
            this.label15.Text = "Data Width:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(147, 102);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(23, 13);
            this.label14.TabIndex = 18;
            this.label14.Text = "bits";
            // 
            // numericUpDown_dataWidth
            // 
            this.numericUpDown_dataWidth.Location = new System.Drawing.Point(90, 100);
            this.numericUpDown_dataWidth.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.numericUpDown_dataWidth.Name = "numericUpDown_dataWidth";
            this.numericUpDown_dataWidth.Size = new System.Drawing.Size(51, 20);
            this.numericUpDown_dataWidth.TabIndex = 5;
            this.numericUpDown_dataWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_dataWidth.ValueChanged += new System.EventHandler(this.numericUpDown_dataWidth_ValueChanged);
            // 
            // label_playModeCount
            // 
            this.label_playModeCount.AutoSize = true;
            this.label_playModeCount.Enabled = false;
            this.label_playModeCount.Location = new System.Drawing.Point(192, 75);
            this.label_playModeCount.Name = "label_playModeCount";
            this.label_playModeCount.Size = new System.Drawing.Size(38, 13);
            this.label_playModeCount.TabIndex = 14;
            this.label_playModeCount.Text = "Count:";
            // 
            // numericUpDown_playModeCount
            // 
            this.numericUpDown_playModeCount.Enabled = false;
            this.numericUpDown_playModeCount.Location = new System.Drawing.Point(236, 73);
            this.numericUpDown_playModeCount.Maximum = new decimal(new int[] {
            0,
            1,
            0,
            0});
            this.numericUpDown_playModeCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_playModeCount.Name = "numericUpDown_playModeCount";
            this.numericUpDown_playModeCount.Size = new System.Drawing.Size(117, 20);
            this.numericUpDown_playModeCount.TabIndex = 3;
            this.numericUpDown_playModeCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_playModeCount.ThousandsSeparator = true;
            this.numericUpDown_playModeCount.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_playModeCount.ValueChanged += new System.EventHandler(this.numericUpDown_playModeCount_ValueChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(6, 75);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(60, 13);
            this.label12.TabIndex = 12;
            this.label12.Text = "Play Mode:";
            // 
            // comboBox_playMode
            // 
            this.comboBox_playMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_playMode.FormattingEnabled = true;
            this.comboBox_playMode.Items.AddRange(new object[] {
            "Loop",
            "Count"});
            this.comboBox_playMode.Location = new System.Drawing.Point(90, 72);
            this.comboBox_playMode.Name = "comboBox_playMode";
            this.comboBox_playMode.Size = new System.Drawing.Size(96, 21);
            this.comboBox_playMode.TabIndex = 2;
            this.comboBox_playMode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_playMode_SelectionChangeCommitted);
            // 
            // progressBar_downloadProgress
            // 
            this.progressBar_downloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(90, 174);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 10;
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 168);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(55, 26);
            this.label9.TabIndex = 9;
            this.label9.Text = "Download\r\nProgress:";
            // 
            // label_qdatavector
            // 
            this.label_qdatavector.AutoSize = true;
            this.label_qdatavector.Location = new System.Drawing.Point(6, 48);
            this.label_qdatavector.Name = "label_qdatavector";
            this.label_qdatavector.Size = new System.Drawing.Size(78, 13);
            this.label_qdatavector.TabIndex = 7;
            this.label_qdatavector.Text = "Q Data Vector:";
            // 
            // label_Idatavector
            // 
            this.label_Idatavector.AutoSize = true;
            this.label_Idatavector.Location = new System.Drawing.Point(6, 21);
            this.label_Idatavector.Name = "label_Idatavector";
            this.label_Idatavector.Size = new System.Drawing.Size(73, 13);
            this.label_Idatavector.TabIndex = 5;
            this.label_Idatavector.Text = "I Data Vector:";
            // 
            // button_download
            // 
            this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_download.Enabled = false;
            this.button_download.Image = global::DortaTor.IXNEBEX.EvalBoard.Generic.Properties.Resources.FillDownHS;
            this.button_download.Location = new System.Drawing.Point(215, 164);
            this.button_download.Name = "button_download";
            this.button_download.Size = new System.Drawing.Size(30, 30);
            this.button_download.TabIndex = 7;
            this.button_download.UseVisualStyleBackColor = true;
            this.button_download.Click += new System.EventHandler(this.button_download_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.checkBox_enableCMOSdelay);
            this.panel3.Controls.Add(this.label1);
            this.panel3.Controls.Add(this.numericEdit_CMOSdelay);
            this.panel3.Controls.Add(this.textBox_dcoFreq);
            this.panel3.Controls.Add(this.label13);
            this.panel3.Controls.Add(this.button_idlePattern);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(144, 206);
            this.panel3.TabIndex = 2;
            // 
            // checkBox_enableCMOSdelay
            // 
            this.checkBox_enableCMOSdelay.AutoSize = true;
            this.checkBox_enableCMOSdelay.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBox_enableCMOSdelay.Location = new System.Drawing.Point(6, 157);
            this.checkBox_enableCMOSdelay.Name = "checkBox_enableCMOSdelay";
            this.checkBox_enableCMOSdelay.Size = new System.Drawing.Size(121, 17);
            this.checkBox_enableCMOSdelay.TabIndex = 35;
            this.checkBox_enableCMOSdelay.Text = "Enable CMOS delay";
            this.checkBox_enableCMOSdelay.UseVisualStyleBackColor = true;
            this.checkBox_enableCMOSdelay.CheckedChanged += new System.EventHandler(this.checkBox_enableCMOSdelay_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Enabled = false;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(22, 183);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 13);
            this.label1.TabIndex = 34;
            this.label1.Text = "Delay:";
            // 
            // numericEdit_CMOSdelay
            // 
            this.numericEdit_CMOSdelay.CoercionInterval = 1.0000000000000001E-11;
            this.numericEdit_CMOSdelay.CoercionIntervalBase = 2.2000000000000001E-09;
            this.numericEdit_CMOSdelay.CoercionMode = NationalInstruments.UI.NumericCoercionMode.ToInterval;
            this.numericEdit_CMOSdelay.Enabled = false;
            this.numericEdit_CMOSdelay.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericEdit_CMOSdelay.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S's'", true);
            this.numericEdit_CMOSdelay.Location = new System.Drawing.Point(65, 180);
            this.numericEdit_CMOSdelay.Name = "numericEdit_CMOSdelay";
            this.numericEdit_CMOSdelay.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToNearestValidValue;
            this.numericEdit_CMOSdelay.Range = new NationalInstruments.UI.Range(2.2000000000000001E-09, 1.243E-08);
            this.numericEdit_CMOSdelay.Size = new System.Drawing.Size(73, 20);
            this.numericEdit_CMOSdelay.TabIndex = 33;
            this.numericEdit_CMOSdelay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericEdit_CMOSdelay.Value = 2.2000000000000001E-09;
            this.numericEdit_CMOSdelay.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_CMOSdelay_AfterChangeValue);
            // 
            // textBox_dcoFreq
            // 
            this.textBox_dcoFreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_dcoFreq.Location = new System.Drawing.Point(6, 62);
            this.textBox_dcoFreq.Name = "textBox_dcoFreq";
            this.textBox_dcoFreq.ReadOnly = true;
            this.textBox_dcoFreq.Size = new System.Drawing.Size(133, 20);
            this.textBox_dcoFreq.TabIndex = 30;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(3, 46);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(116, 13);
            this.label13.TabIndex = 29;
            this.label13.Text = "Data Clock Frequency:";
            // 
            // button_idlePattern
            // 
            this.button_idlePattern.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_idlePattern.Location = new System.Drawing.Point(6, 128);
            this.button_idlePattern.Name = "button_idlePattern";
            this.button_idlePattern.Size = new System.Drawing.Size(132, 23);
            this.button_idlePattern.TabIndex = 24;
            this.button_idlePattern.Text = "Idle Pattern...";
            this.button_idlePattern.UseVisualStyleBackColor = true;
            this.button_idlePattern.Click += new System.EventHandler(this.button_idlePattern_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox_dataPlayback);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(144, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(365, 206);
            this.panel1.TabIndex = 9;
            // 
            // timer_dcoDetect
            // 
            this.timer_dcoDetect.Interval = 500;
            this.timer_dcoDetect.Tick += new System.EventHandler(this.timer_dcoDetect_Tick);
            // 
            // timer_pollPlaybackDone
            // 
            this.timer_pollPlaybackDone.Tick += new System.EventHandler(this.timer_pollPlaybackDone_Tick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Download");
            // 
            // GenericUserInterfaceIXNEBEX3
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel3);
            this.MinimumSize = new System.Drawing.Size(509, 206);
            this.Name = "GenericUserInterfaceIXNEBEX3";
            this.Size = new System.Drawing.Size(509, 206);
            this.Load += new System.EventHandler(this.GenericUserInterface_Load);
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            this.panel_slaveStatus.ResumeLayout(false);
            this.panel_slaveStatus.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_slaveStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_dataWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_CMOSdelay)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.TextBox textBox_dcoFreq;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Button button_idlePattern;
        private System.Windows.Forms.GroupBox groupBox_dataPlayback;
        private System.Windows.Forms.ComboBox comboBox_dataAlignment;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.NumericUpDown numericUpDown_dataWidth;
        private System.Windows.Forms.Button button_stop;
        private System.Windows.Forms.Label label_playModeCount;
        private System.Windows.Forms.NumericUpDown numericUpDown_playModeCount;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox comboBox_playMode;
        private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label_qdatavector;
        private System.Windows.Forms.Label label_Idatavector;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.Button button_pause;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Timer timer_dcoDetect;
        private System.Windows.Forms.Timer timer_pollPlaybackDone;
        private System.Windows.Forms.ToolTip toolTip_IQcombo;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_CMOSdelay;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBox_enableCMOSdelay;
        private DortaTor.IXNEBEX.Interfaces.VectorSelectionBox vectorSelectionBoxI;
        private DortaTor.IXNEBEX.Interfaces.VectorSelectionBox vectorSelectionBoxQ;
        private System.Windows.Forms.PictureBox pictureBox_slaveStatus;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel panel_slaveStatus;
        private System.Windows.Forms.Label label3;

    }
}
