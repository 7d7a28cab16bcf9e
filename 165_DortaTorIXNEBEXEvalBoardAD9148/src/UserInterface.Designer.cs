namespace DortaTor.IXNEBEX.EvalBoard.AD9148
{
    using System.ComponentModel;
    using System.Windows.Forms;

    using DortaTor.IXNEBEX.EvalBoard.AD9148.Properties;
    using DortaTor.IXNEBEX.Interfaces;

    partial class UserInterface
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DortaTor.Vector.Common.NullVector nullVector1 = new DortaTor.Vector.Common.NullVector();
            DortaTor.Vector.Common.NullVector nullVector2 = new DortaTor.Vector.Common.NullVector();
            DortaTor.Vector.Common.NullVector nullVector3 = new DortaTor.Vector.Common.NullVector();
            DortaTor.Vector.Common.NullVector nullVector4 = new DortaTor.Vector.Common.NullVector();
            this.groupBox_dataPlayback = new System.Windows.Forms.GroupBox();
            this.comboBox_frameSync = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.comboBox_interfaceMode = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.vectorSelectionBox4 = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.vectorSelectionBox3 = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.vectorSelectionBox2 = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.vectorSelectionBox1 = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.numericEdit_DCOfreq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.button_stop = new System.Windows.Forms.Button();
            this.numericUpDown_startOffset = new System.Windows.Forms.NumericUpDown();
            this.label_playModeCount = new System.Windows.Forms.Label();
            this.numericUpDown_playModeCount = new System.Windows.Forms.NumericUpDown();
            this.lPlayMode = new System.Windows.Forms.Label();
            this.comboBox_playMode = new System.Windows.Forms.ComboBox();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.label_Idatavector = new System.Windows.Forms.Label();
            this.button_download = new System.Windows.Forms.Button();
            this.button_pause = new System.Windows.Forms.Button();
            this.button_play = new System.Windows.Forms.Button();
            this.lStartOffset = new System.Windows.Forms.Label();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.button_idlePattern = new System.Windows.Forms.Button();
            this.groupBox_dataPlayback.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_DCOfreq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_startOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox_dataPlayback
            // 
            this.groupBox_dataPlayback.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_frameSync);
            this.groupBox_dataPlayback.Controls.Add(this.label7);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_interfaceMode);
            this.groupBox_dataPlayback.Controls.Add(this.label6);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionBox4);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionBox3);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionBox2);
            this.groupBox_dataPlayback.Controls.Add(this.label5);
            this.groupBox_dataPlayback.Controls.Add(this.label4);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionBox1);
            this.groupBox_dataPlayback.Controls.Add(this.numericEdit_DCOfreq);
            this.groupBox_dataPlayback.Controls.Add(this.label3);
            this.groupBox_dataPlayback.Controls.Add(this.label1);
            this.groupBox_dataPlayback.Controls.Add(this.button_stop);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_startOffset);
            this.groupBox_dataPlayback.Controls.Add(this.label_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.lPlayMode);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_playMode);
            this.groupBox_dataPlayback.Controls.Add(this.progressBar_downloadProgress);
            this.groupBox_dataPlayback.Controls.Add(this.label9);
            this.groupBox_dataPlayback.Controls.Add(this.label_Idatavector);
            this.groupBox_dataPlayback.Controls.Add(this.button_download);
            this.groupBox_dataPlayback.Controls.Add(this.button_pause);
            this.groupBox_dataPlayback.Controls.Add(this.button_play);
            this.groupBox_dataPlayback.Controls.Add(this.lStartOffset);
            this.groupBox_dataPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_dataPlayback.Location = new System.Drawing.Point(6, 3);
            this.groupBox_dataPlayback.Name = "groupBox_dataPlayback";
            this.groupBox_dataPlayback.Size = new System.Drawing.Size(411, 247);
            this.groupBox_dataPlayback.TabIndex = 9;
            this.groupBox_dataPlayback.TabStop = false;
            this.groupBox_dataPlayback.Text = "Data Playback";
            // 
            // comboBox_frameSync
            // 
            this.comboBox_frameSync.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_frameSync.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_frameSync.FormattingEnabled = true;
            this.comboBox_frameSync.Items.AddRange(new object[] {
            "DCI",
            "DCI/2",
            "DCI/4",
            "DCI/8",
            "DCI/16",
            "DCI/64",
            "Off"});
            this.comboBox_frameSync.Location = new System.Drawing.Point(299, 127);
            this.comboBox_frameSync.Name = "comboBox_frameSync";
            this.comboBox_frameSync.Size = new System.Drawing.Size(105, 21);
            this.comboBox_frameSync.TabIndex = 28;
            this.comboBox_frameSync.SelectionChangeCommitted += new System.EventHandler(this.comboBox_frameSync_SelectionChangeCommitted);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(210, 130);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(83, 13);
            this.label7.TabIndex = 27;
            this.label7.Text = "Frame/2nd DCI:";
            // 
            // comboBox_interfaceMode
            // 
            this.comboBox_interfaceMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_interfaceMode.FormattingEnabled = true;
            this.comboBox_interfaceMode.Items.AddRange(new object[] {
            "Two Port Mode",
            "One Port Mode",
            "Byte Mode"});
            this.comboBox_interfaceMode.Location = new System.Drawing.Point(90, 127);
            this.comboBox_interfaceMode.Name = "comboBox_interfaceMode";
            this.comboBox_interfaceMode.Size = new System.Drawing.Size(114, 21);
            this.comboBox_interfaceMode.TabIndex = 26;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(7, 130);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(82, 13);
            this.label6.TabIndex = 25;
            this.label6.Text = "Interface Mode:";
            // 
            // vectorSelectionBox4
            // 
            this.vectorSelectionBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBox4.DataVectors = new DortaTor.Vector.Common.IDataVector[0];
            this.vectorSelectionBox4.FixedVector = false;
            this.vectorSelectionBox4.FixedVectorText = "";
            this.vectorSelectionBox4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBox4.Location = new System.Drawing.Point(90, 100);
            this.vectorSelectionBox4.Name = "vectorSelectionBox4";
            this.vectorSelectionBox4.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            this.vectorSelectionBox4.Resolution = 16;
            this.vectorSelectionBox4.SampleFrequency = 0;
            this.vectorSelectionBox4.SampleFrequencyTolerance = 0;
            nullVector1.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector1.Resolution = int.MaxValue;
            nullVector1.SampleRate = double.NaN;
            nullVector1.SubIndex = "";
            this.vectorSelectionBox4.SelectedVector = nullVector1;
            this.vectorSelectionBox4.Size = new System.Drawing.Size(314, 21);
            this.vectorSelectionBox4.TabIndex = 24;
            this.vectorSelectionBox4.VectorLengthDivisor = 128;
            this.vectorSelectionBox4.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBox4.VectorLengthMinimum = 128;
            this.vectorSelectionBox4.VectorLengthPaddUpTo = 0;
            this.vectorSelectionBox4.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBox_VectorChangeCommitted);
            // 
            // vectorSelectionBox3
            // 
            this.vectorSelectionBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBox3.DataVectors = new DortaTor.Vector.Common.IDataVector[0];
            this.vectorSelectionBox3.FixedVector = false;
            this.vectorSelectionBox3.FixedVectorText = "";
            this.vectorSelectionBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBox3.Location = new System.Drawing.Point(90, 73);
            this.vectorSelectionBox3.Name = "vectorSelectionBox3";
            this.vectorSelectionBox3.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            this.vectorSelectionBox3.Resolution = 16;
            this.vectorSelectionBox3.SampleFrequency = 0;
            this.vectorSelectionBox3.SampleFrequencyTolerance = 0;
            nullVector2.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector2.Resolution = int.MaxValue;
            nullVector2.SampleRate = double.NaN;
            nullVector2.SubIndex = "";
            this.vectorSelectionBox3.SelectedVector = nullVector2;
            this.vectorSelectionBox3.Size = new System.Drawing.Size(314, 21);
            this.vectorSelectionBox3.TabIndex = 23;
            this.vectorSelectionBox3.VectorLengthDivisor = 128;
            this.vectorSelectionBox3.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBox3.VectorLengthMinimum = 128;
            this.vectorSelectionBox3.VectorLengthPaddUpTo = 0;
            this.vectorSelectionBox3.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBox_VectorChangeCommitted);
            // 
            // vectorSelectionBox2
            // 
            this.vectorSelectionBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBox2.DataVectors = new DortaTor.Vector.Common.IDataVector[0];
            this.vectorSelectionBox2.FixedVector = false;
            this.vectorSelectionBox2.FixedVectorText = "";
            this.vectorSelectionBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBox2.Location = new System.Drawing.Point(90, 46);
            this.vectorSelectionBox2.Name = "vectorSelectionBox2";
            this.vectorSelectionBox2.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            this.vectorSelectionBox2.Resolution = 16;
            this.vectorSelectionBox2.SampleFrequency = 0;
            this.vectorSelectionBox2.SampleFrequencyTolerance = 0;
            nullVector3.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector3.Resolution = int.MaxValue;
            nullVector3.SampleRate = double.NaN;
            nullVector3.SubIndex = "";
            this.vectorSelectionBox2.SelectedVector = nullVector3;
            this.vectorSelectionBox2.Size = new System.Drawing.Size(314, 21);
            this.vectorSelectionBox2.TabIndex = 22;
            this.vectorSelectionBox2.VectorLengthDivisor = 128;
            this.vectorSelectionBox2.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBox2.VectorLengthMinimum = 128;
            this.vectorSelectionBox2.VectorLengthPaddUpTo = 0;
            this.vectorSelectionBox2.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBox_VectorChangeCommitted);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 103);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(76, 13);
            this.label5.TabIndex = 21;
            this.label5.Text = "Data Vector 4:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(7, 77);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(76, 13);
            this.label4.TabIndex = 20;
            this.label4.Text = "Data Vector 3:";
            // 
            // vectorSelectionBox1
            // 
            this.vectorSelectionBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBox1.DataVectors = new DortaTor.Vector.Common.IDataVector[0];
            this.vectorSelectionBox1.FixedVector = false;
            this.vectorSelectionBox1.FixedVectorText = "";
            this.vectorSelectionBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBox1.Location = new System.Drawing.Point(90, 19);
            this.vectorSelectionBox1.Name = "vectorSelectionBox1";
            this.vectorSelectionBox1.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            this.vectorSelectionBox1.Resolution = 16;
            this.vectorSelectionBox1.SampleFrequency = 0;
            this.vectorSelectionBox1.SampleFrequencyTolerance = 0;
            nullVector4.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector4.Resolution = int.MaxValue;
            nullVector4.SampleRate = double.NaN;
            nullVector4.SubIndex = "";
            this.vectorSelectionBox1.SelectedVector = nullVector4;
            this.vectorSelectionBox1.Size = new System.Drawing.Size(314, 21);
            this.vectorSelectionBox1.TabIndex = 19;
            this.vectorSelectionBox1.VectorLengthDivisor = 128;
            this.vectorSelectionBox1.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBox1.VectorLengthMinimum = 128;
            this.vectorSelectionBox1.VectorLengthPaddUpTo = 0;
            this.vectorSelectionBox1.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBox_VectorChangeCommitted);
            // 
            // numericEdit_DCOfreq
            // 
            this.numericEdit_DCOfreq.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_DCOfreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericEdit_DCOfreq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_DCOfreq.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.None;
            this.numericEdit_DCOfreq.Location = new System.Drawing.Point(325, 182);
            this.numericEdit_DCOfreq.Name = "numericEdit_DCOfreq";
            this.numericEdit_DCOfreq.Size = new System.Drawing.Size(79, 20);
            this.numericEdit_DCOfreq.TabIndex = 18;
            this.numericEdit_DCOfreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(233, 184);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(86, 13);
            this.label3.TabIndex = 17;
            this.label3.Text = "DCO Frequency:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 50);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(76, 13);
            this.label1.TabIndex = 15;
            this.label1.Text = "Data Vector 2:";
            // 
            // button_stop
            // 
            this.button_stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_stop.Enabled = false;
            this.button_stop.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9148.Properties.Resources.stophs;
            this.button_stop.Location = new System.Drawing.Point(375, 211);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 10;
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // numericUpDown_startOffset
            // 
            this.numericUpDown_startOffset.Hexadecimal = true;
            this.numericUpDown_startOffset.Location = new System.Drawing.Point(90, 182);
            this.numericUpDown_startOffset.Maximum = new decimal(new int[] {
            0,
            1,
            0,
            0});
            this.numericUpDown_startOffset.Name = "numericUpDown_startOffset";
            this.numericUpDown_startOffset.Size = new System.Drawing.Size(119, 20);
            this.numericUpDown_startOffset.TabIndex = 4;
            this.numericUpDown_startOffset.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_startOffset.ValueChanged += new System.EventHandler(this.numericUpDown_startOffset_ValueChanged);
            // 
            // label_playModeCount
            // 
            this.label_playModeCount.AutoSize = true;
            this.label_playModeCount.Enabled = false;
            this.label_playModeCount.Location = new System.Drawing.Point(192, 157);
            this.label_playModeCount.Name = "label_playModeCount";
            this.label_playModeCount.Size = new System.Drawing.Size(38, 13);
            this.label_playModeCount.TabIndex = 14;
            this.label_playModeCount.Text = "Count:";
            this.label_playModeCount.Visible = false;
            // 
            // numericUpDown_playModeCount
            // 
            this.numericUpDown_playModeCount.Enabled = false;
            this.numericUpDown_playModeCount.Location = new System.Drawing.Point(236, 155);
            this.numericUpDown_playModeCount.Maximum = new decimal(new int[] {
            0,
            1,
            0,
            0});
            this.numericUpDown_playModeCount.Name = "numericUpDown_playModeCount";
            this.numericUpDown_playModeCount.Size = new System.Drawing.Size(117, 20);
            this.numericUpDown_playModeCount.TabIndex = 3;
            this.numericUpDown_playModeCount.TabStop = false;
            this.numericUpDown_playModeCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_playModeCount.ThousandsSeparator = true;
            this.numericUpDown_playModeCount.Visible = false;
            this.numericUpDown_playModeCount.ValueChanged += new System.EventHandler(this.numericUpDown_playModeCount_ValueChanged);
            // 
            // lPlayMode
            // 
            this.lPlayMode.AutoSize = true;
            this.lPlayMode.Location = new System.Drawing.Point(6, 157);
            this.lPlayMode.Name = "lPlayMode";
            this.lPlayMode.Size = new System.Drawing.Size(60, 13);
            this.lPlayMode.TabIndex = 12;
            this.lPlayMode.Text = "Play Mode:";
            this.lPlayMode.Visible = false;
            // 
            // comboBox_playMode
            // 
            this.comboBox_playMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_playMode.FormattingEnabled = true;
            this.comboBox_playMode.Items.AddRange(new object[] {
            "Loop",
            "Count"});
            this.comboBox_playMode.Location = new System.Drawing.Point(90, 154);
            this.comboBox_playMode.Name = "comboBox_playMode";
            this.comboBox_playMode.Size = new System.Drawing.Size(96, 21);
            this.comboBox_playMode.TabIndex = 2;
            this.comboBox_playMode.TabStop = false;
            this.comboBox_playMode.Visible = false;
            this.comboBox_playMode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_playMode_SelectionChangeCommitted);
            // 
            // progressBar_downloadProgress
            // 
            this.progressBar_downloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(90, 221);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 10;
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 215);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(55, 26);
            this.label9.TabIndex = 9;
            this.label9.Text = "Download\r\nProgress:";
            // 
            // label_Idatavector
            // 
            this.label_Idatavector.AutoSize = true;
            this.label_Idatavector.Location = new System.Drawing.Point(6, 22);
            this.label_Idatavector.Name = "label_Idatavector";
            this.label_Idatavector.Size = new System.Drawing.Size(76, 13);
            this.label_Idatavector.TabIndex = 5;
            this.label_Idatavector.Text = "Data Vector 1:";
            // 
            // button_download
            // 
            this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_download.Enabled = false;
            this.button_download.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9148.Properties.Resources.filldownhs;
            this.button_download.Location = new System.Drawing.Point(267, 211);
            this.button_download.Name = "button_download";
            this.button_download.Size = new System.Drawing.Size(30, 30);
            this.button_download.TabIndex = 7;
            this.button_download.UseVisualStyleBackColor = true;
            this.button_download.Click += new System.EventHandler(this.button_download_Click);
            // 
            // button_pause
            // 
            this.button_pause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_pause.Enabled = false;
            this.button_pause.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9148.Properties.Resources.pausehs;
            this.button_pause.Location = new System.Drawing.Point(339, 211);
            this.button_pause.Name = "button_pause";
            this.button_pause.Size = new System.Drawing.Size(30, 30);
            this.button_pause.TabIndex = 9;
            this.button_pause.TabStop = false;
            this.button_pause.UseVisualStyleBackColor = true;
            this.button_pause.Visible = false;
            this.button_pause.Click += new System.EventHandler(this.button_pause_Click);
            // 
            // button_play
            // 
            this.button_play.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_play.Enabled = false;
            this.button_play.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9148.Properties.Resources.playhs;
            this.button_play.Location = new System.Drawing.Point(303, 211);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 8;
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            // 
            // lStartOffset
            // 
            this.lStartOffset.AutoSize = true;
            this.lStartOffset.Location = new System.Drawing.Point(7, 184);
            this.lStartOffset.Name = "lStartOffset";
            this.lStartOffset.Size = new System.Drawing.Size(63, 13);
            this.lStartOffset.TabIndex = 0;
            this.lStartOffset.Text = "Start Offset:";
            // 
            // timer_dcoDetect
            // 
            this.timer_dcoDetect.Interval = 1000;
            this.timer_dcoDetect.Tick += new System.EventHandler(this.timer_dcoDetect_Tick);
            // 
            // button_idlePattern
            // 
            this.button_idlePattern.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_idlePattern.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_idlePattern.Location = new System.Drawing.Point(6, 256);
            this.button_idlePattern.Name = "button_idlePattern";
            this.button_idlePattern.Size = new System.Drawing.Size(83, 23);
            this.button_idlePattern.TabIndex = 11;
            this.button_idlePattern.TabStop = false;
            this.button_idlePattern.Text = "Idle Pattern";
            this.button_idlePattern.UseVisualStyleBackColor = true;
            this.button_idlePattern.Visible = false;
            this.button_idlePattern.Click += new System.EventHandler(this.button_idlePattern_Click);
            // 
            // UserInterface
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.Controls.Add(this.button_idlePattern);
            this.Controls.Add(this.groupBox_dataPlayback);
            this.Enabled = false;
            this.MinimumSize = new System.Drawing.Size(420, 0);
            this.Name = "UserInterface";
            this.Size = new System.Drawing.Size(420, 285);
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_DCOfreq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_startOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private GroupBox groupBox_dataPlayback;
        private Button button_stop;
        private NumericUpDown numericUpDown_startOffset;
        private Label lPlayMode;
        private ComboBox comboBox_playMode;
        private ProgressBar progressBar_downloadProgress;
        private Label label9;
        private Label label_Idatavector;
        private Button button_download;
        private Button button_pause;
        private Button button_play;
        private Label lStartOffset;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_DCOfreq;
        private Label label3;
        private Timer timer_dcoDetect;
        private Button button_idlePattern;
        private Label label1;
        private VectorSelectionBox vectorSelectionBox1;
        private VectorSelectionBox vectorSelectionBox4;
        private VectorSelectionBox vectorSelectionBox3;
        private VectorSelectionBox vectorSelectionBox2;
        private Label label5;
        private Label label4;
        private ComboBox comboBox_interfaceMode;
        private Label label6;
        private Label label7;
        private ComboBox comboBox_frameSync;
        private Label label_playModeCount;
        private NumericUpDown numericUpDown_playModeCount;

    }
}
