namespace DortaTor.IXNEBEX.EvalBoard.AD9146
{
    partial class UserInterface48pin
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DortaTor.Vector.Common.NullVector nullVector1 = new DortaTor.Vector.Common.NullVector();
            DortaTor.Vector.Common.NullVector nullVector2 = new DortaTor.Vector.Common.NullVector();
            this.numericUpDown_startOffset = new System.Windows.Forms.NumericUpDown();
            this.label_playModeCount = new System.Windows.Forms.Label();
            this.numericUpDown_playModeCount = new System.Windows.Forms.NumericUpDown();
            this.lPlayMode = new System.Windows.Forms.Label();
            this.comboBox_playMode = new System.Windows.Forms.ComboBox();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label26 = new System.Windows.Forms.Label();
            this.label_qdatavector = new System.Windows.Forms.Label();
            this.label_Idatavector = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.numericEdit_DCOfreq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label28 = new System.Windows.Forms.Label();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.comboBox_dataWidth = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox_frameSyncMode = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBox_txe = new System.Windows.Forms.CheckBox();
            this.button_txe_designer = new System.Windows.Forms.Button();
            this.button_stop = new System.Windows.Forms.Button();
            this.button_download = new System.Windows.Forms.Button();
            this.button_pause = new System.Windows.Forms.Button();
            this.button_play = new System.Windows.Forms.Button();
            this.vectorSelectionBoxI = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.vectorSelectionBoxQ = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_startOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_DCOfreq)).BeginInit();
            this.SuspendLayout();
            // 
            // numericUpDown_startOffset
            // 
            this.numericUpDown_startOffset.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericUpDown_startOffset.Hexadecimal = true;
            this.numericUpDown_startOffset.Location = new System.Drawing.Point(82, 84);
            this.numericUpDown_startOffset.Maximum = new decimal(new int[] {
            0,
            1,
            0,
            0});
            this.numericUpDown_startOffset.Name = "numericUpDown_startOffset";
            this.numericUpDown_startOffset.Size = new System.Drawing.Size(119, 20);
            this.numericUpDown_startOffset.TabIndex = 27;
            this.numericUpDown_startOffset.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label_playModeCount
            // 
            this.label_playModeCount.AutoSize = true;
            this.label_playModeCount.Enabled = false;
            this.label_playModeCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_playModeCount.Location = new System.Drawing.Point(184, 60);
            this.label_playModeCount.Name = "label_playModeCount";
            this.label_playModeCount.Size = new System.Drawing.Size(38, 13);
            this.label_playModeCount.TabIndex = 40;
            this.label_playModeCount.Text = "Count:";
            this.label_playModeCount.Visible = false;
            // 
            // numericUpDown_playModeCount
            // 
            this.numericUpDown_playModeCount.Enabled = false;
            this.numericUpDown_playModeCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericUpDown_playModeCount.Location = new System.Drawing.Point(228, 58);
            this.numericUpDown_playModeCount.Maximum = new decimal(new int[] {
            0,
            1,
            0,
            0});
            this.numericUpDown_playModeCount.Name = "numericUpDown_playModeCount";
            this.numericUpDown_playModeCount.Size = new System.Drawing.Size(117, 20);
            this.numericUpDown_playModeCount.TabIndex = 26;
            this.numericUpDown_playModeCount.TabStop = false;
            this.numericUpDown_playModeCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_playModeCount.ThousandsSeparator = true;
            this.numericUpDown_playModeCount.Visible = false;
            this.numericUpDown_playModeCount.ValueChanged += new System.EventHandler(this.numericUpDown_playModeCount_ValueChanged);
            // 
            // lPlayMode
            // 
            this.lPlayMode.AutoSize = true;
            this.lPlayMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lPlayMode.Location = new System.Drawing.Point(3, 60);
            this.lPlayMode.Name = "lPlayMode";
            this.lPlayMode.Size = new System.Drawing.Size(60, 13);
            this.lPlayMode.TabIndex = 39;
            this.lPlayMode.Text = "Play Mode:";
            this.lPlayMode.Visible = false;
            // 
            // comboBox_playMode
            // 
            this.comboBox_playMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_playMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_playMode.FormattingEnabled = true;
            this.comboBox_playMode.Items.AddRange(new object[] {
            "Loop",
            "Count"});
            this.comboBox_playMode.Location = new System.Drawing.Point(82, 57);
            this.comboBox_playMode.Name = "comboBox_playMode";
            this.comboBox_playMode.Size = new System.Drawing.Size(96, 21);
            this.comboBox_playMode.TabIndex = 24;
            this.comboBox_playMode.TabStop = false;
            this.comboBox_playMode.Visible = false;
            this.comboBox_playMode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_playMode_SelectionChangeCommitted);
            // 
            // progressBar_downloadProgress
            // 
            this.progressBar_downloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(82, 143);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 38;
            // 
            // label26
            // 
            this.label26.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label26.AutoSize = true;
            this.label26.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label26.Location = new System.Drawing.Point(3, 137);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(55, 26);
            this.label26.TabIndex = 35;
            this.label26.Text = "Download\r\nProgress:";
            // 
            // label_qdatavector
            // 
            this.label_qdatavector.AutoSize = true;
            this.label_qdatavector.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_qdatavector.Location = new System.Drawing.Point(3, 33);
            this.label_qdatavector.Name = "label_qdatavector";
            this.label_qdatavector.Size = new System.Drawing.Size(78, 13);
            this.label_qdatavector.TabIndex = 32;
            this.label_qdatavector.Text = "Q Data Vector:";
            // 
            // label_Idatavector
            // 
            this.label_Idatavector.AutoSize = true;
            this.label_Idatavector.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Idatavector.Location = new System.Drawing.Point(3, 6);
            this.label_Idatavector.Name = "label_Idatavector";
            this.label_Idatavector.Size = new System.Drawing.Size(73, 13);
            this.label_Idatavector.TabIndex = 29;
            this.label_Idatavector.Text = "I Data Vector:";
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label27.Location = new System.Drawing.Point(3, 86);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(63, 13);
            this.label27.TabIndex = 23;
            this.label27.Text = "Start Offset:";
            // 
            // numericEdit_DCOfreq
            // 
            this.numericEdit_DCOfreq.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numericEdit_DCOfreq.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_DCOfreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericEdit_DCOfreq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_DCOfreq.InteractionMode = default(NationalInstruments.UI.NumericEditInteractionModes);
            this.numericEdit_DCOfreq.Location = new System.Drawing.Point(555, 86);
            this.numericEdit_DCOfreq.Name = "numericEdit_DCOfreq";
            this.numericEdit_DCOfreq.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceValue;
            this.numericEdit_DCOfreq.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
            this.numericEdit_DCOfreq.Size = new System.Drawing.Size(102, 20);
            this.numericEdit_DCOfreq.TabIndex = 44;
            ((System.Windows.Forms.UpDownBase)(this.numericEdit_DCOfreq)).TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label28
            // 
            this.label28.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label28.AutoSize = true;
            this.label28.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label28.Location = new System.Drawing.Point(463, 90);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(86, 13);
            this.label28.TabIndex = 45;
            this.label28.Text = "DCO Frequency:";
            // 
            // timer_dcoDetect
            // 
            this.timer_dcoDetect.Interval = 1000;
            this.timer_dcoDetect.Tick += new System.EventHandler(this.timer_dcoDetect_Tick);
            // 
            // comboBox_dataWidth
            // 
            this.comboBox_dataWidth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_dataWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_dataWidth.Items.AddRange(new object[] {
            "8-bits (Byte)",
            "4-bits (Nibble)"});
            this.comboBox_dataWidth.Location = new System.Drawing.Point(421, 57);
            this.comboBox_dataWidth.Name = "comboBox_dataWidth";
            this.comboBox_dataWidth.Size = new System.Drawing.Size(147, 21);
            this.comboBox_dataWidth.TabIndex = 46;
            this.comboBox_dataWidth.SelectionChangeCommitted += new System.EventHandler(this.comboBox_dataWidth_SelectionChangeCommitted);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(351, 60);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 13);
            this.label1.TabIndex = 47;
            this.label1.Text = "Data Width:";
            // 
            // comboBox_frameSyncMode
            // 
            this.comboBox_frameSyncMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_frameSyncMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_frameSyncMode.FormattingEnabled = true;
            this.comboBox_frameSyncMode.Items.AddRange(new object[] {
            "One-Shot Per Loop",
            "DCI / 2",
            "DCI / 4",
            "DCI / 16",
            "DCI / 32"});
            this.comboBox_frameSyncMode.Location = new System.Drawing.Point(296, 82);
            this.comboBox_frameSyncMode.Name = "comboBox_frameSyncMode";
            this.comboBox_frameSyncMode.Size = new System.Drawing.Size(119, 21);
            this.comboBox_frameSyncMode.TabIndex = 48;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(224, 86);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(66, 13);
            this.label2.TabIndex = 49;
            this.label2.Text = "Frame Sync:";
            // 
            // checkBox_txe
            // 
            this.checkBox_txe.AutoSize = true;
            this.checkBox_txe.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBox_txe.Location = new System.Drawing.Point(6, 114);
            this.checkBox_txe.Name = "checkBox_txe";
            this.checkBox_txe.Size = new System.Drawing.Size(171, 17);
            this.checkBox_txe.TabIndex = 50;
            this.checkBox_txe.Text = "Enable \"TX ENABLE\" toggling";
            this.checkBox_txe.UseVisualStyleBackColor = true;
            this.checkBox_txe.CheckedChanged += new System.EventHandler(this.checkBox_txe_CheckedChanged);
            // 
            // button_txe_designer
            // 
            this.button_txe_designer.Enabled = false;
            this.button_txe_designer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_txe_designer.Location = new System.Drawing.Point(183, 110);
            this.button_txe_designer.Name = "button_txe_designer";
            this.button_txe_designer.Size = new System.Drawing.Size(195, 23);
            this.button_txe_designer.TabIndex = 51;
            this.button_txe_designer.Text = "TX ENABLE Waveform Designer";
            this.button_txe_designer.UseVisualStyleBackColor = true;
            this.button_txe_designer.Click += new System.EventHandler(this.button_txe_designer_Click);
            // 
            // button_stop
            // 
            this.button_stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_stop.Enabled = false;
            this.button_stop.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9146.Properties.Resources.StopHS;
            this.button_stop.Location = new System.Drawing.Point(627, 133);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 37;
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // button_download
            // 
            this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_download.Enabled = false;
            this.button_download.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9146.Properties.Resources.FillDownHS;
            this.button_download.Location = new System.Drawing.Point(519, 133);
            this.button_download.Name = "button_download";
            this.button_download.Size = new System.Drawing.Size(30, 30);
            this.button_download.TabIndex = 33;
            this.button_download.UseVisualStyleBackColor = true;
            this.button_download.Click += new System.EventHandler(this.button_download_Click);
            // 
            // button_pause
            // 
            this.button_pause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_pause.Enabled = false;
            this.button_pause.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9146.Properties.Resources.PauseHS;
            this.button_pause.Location = new System.Drawing.Point(591, 133);
            this.button_pause.Name = "button_pause";
            this.button_pause.Size = new System.Drawing.Size(30, 30);
            this.button_pause.TabIndex = 36;
            this.button_pause.TabStop = false;
            this.button_pause.UseVisualStyleBackColor = true;
            this.button_pause.Visible = false;
            this.button_pause.Click += new System.EventHandler(this.button_pause_Click);
            // 
            // button_play
            // 
            this.button_play.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_play.Enabled = false;
            this.button_play.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9146.Properties.Resources.PlayHS;
            this.button_play.Location = new System.Drawing.Point(555, 133);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 34;
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            this.button_play.MouseUp += new System.Windows.Forms.MouseEventHandler(this.button_play_MouseUp);
            // 
            // vectorSelectionBoxI
            // 
            this.vectorSelectionBoxI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBoxI.DataVectors = new DortaTor.Vector.Common.IDataVector[0];
            this.vectorSelectionBoxI.FixedVector = false;
            this.vectorSelectionBoxI.FixedVectorText = "";
            this.vectorSelectionBoxI.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBoxI.Location = new System.Drawing.Point(87, 3);
            this.vectorSelectionBoxI.Name = "vectorSelectionBoxI";
            this.vectorSelectionBoxI.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            this.vectorSelectionBoxI.Resolution = 16;
            this.vectorSelectionBoxI.SampleFrequency = 0D;
            this.vectorSelectionBoxI.SampleFrequencyTolerance = 0D;
            nullVector1.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector1.Resolution = int.MaxValue;
            nullVector1.SampleRate = double.NaN;
            nullVector1.SubIndex = "";
            this.vectorSelectionBoxI.SelectedVector = nullVector1;
            this.vectorSelectionBoxI.Size = new System.Drawing.Size(570, 21);
            this.vectorSelectionBoxI.TabIndex = 52;
            this.vectorSelectionBoxI.VectorLengthDivisor = 128;
            this.vectorSelectionBoxI.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBoxI.VectorLengthMinimum = 128;
            this.vectorSelectionBoxI.VectorLengthPaddUpTo = 0;
            this.vectorSelectionBoxI.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBox_VectorChangeCommitted);

            // 
            // vectorSelectionBoxQ
            // 
            this.vectorSelectionBoxQ.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBoxQ.DataVectors = new DortaTor.Vector.Common.IDataVector[0];
            this.vectorSelectionBoxQ.FixedVector = false;
            this.vectorSelectionBoxQ.FixedVectorText = "";
            this.vectorSelectionBoxQ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBoxQ.Location = new System.Drawing.Point(87, 30);
            this.vectorSelectionBoxQ.Name = "vectorSelectionBoxQ";
            this.vectorSelectionBoxQ.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            this.vectorSelectionBoxQ.Resolution = 16;
            this.vectorSelectionBoxQ.SampleFrequency = 0D;
            this.vectorSelectionBoxQ.SampleFrequencyTolerance = 0D;
            nullVector2.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector2.Resolution = int.MaxValue;
            nullVector2.SampleRate = double.NaN;
            nullVector2.SubIndex = "";
            this.vectorSelectionBoxQ.SelectedVector = nullVector2;
            this.vectorSelectionBoxQ.Size = new System.Drawing.Size(570, 21);
            this.vectorSelectionBoxQ.TabIndex = 53;
            this.vectorSelectionBoxQ.VectorLengthDivisor = 128;
            this.vectorSelectionBoxQ.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBoxQ.VectorLengthMinimum = 128;
            this.vectorSelectionBoxQ.VectorLengthPaddUpTo = 0;
            this.vectorSelectionBoxQ.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBox_VectorChangeCommitted);
            // 
            // UserInterface48pin
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.Controls.Add(this.vectorSelectionBoxQ);
            this.Controls.Add(this.vectorSelectionBoxI);
            this.Controls.Add(this.button_txe_designer);
            this.Controls.Add(this.checkBox_txe);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBox_frameSyncMode);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox_dataWidth);
            this.Controls.Add(this.label28);
            this.Controls.Add(this.numericEdit_DCOfreq);
            this.Controls.Add(this.button_stop);
            this.Controls.Add(this.numericUpDown_startOffset);
            this.Controls.Add(this.label_playModeCount);
            this.Controls.Add(this.numericUpDown_playModeCount);
            this.Controls.Add(this.lPlayMode);
            this.Controls.Add(this.comboBox_playMode);
            this.Controls.Add(this.progressBar_downloadProgress);
            this.Controls.Add(this.label26);
            this.Controls.Add(this.label_qdatavector);
            this.Controls.Add(this.label_Idatavector);
            this.Controls.Add(this.button_download);
            this.Controls.Add(this.button_pause);
            this.Controls.Add(this.button_play);
            this.Controls.Add(this.label27);
            this.Enabled = false;
            this.MinimumSize = new System.Drawing.Size(568, 144);
            this.Name = "UserInterface48pin";
            this.Size = new System.Drawing.Size(660, 166);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.UserInterface_48pin_MouseUp);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_startOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_DCOfreq)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button_stop;
        private System.Windows.Forms.NumericUpDown numericUpDown_startOffset;
        private System.Windows.Forms.Label label_playModeCount;
        private System.Windows.Forms.NumericUpDown numericUpDown_playModeCount;
        private System.Windows.Forms.Label lPlayMode;
        private System.Windows.Forms.ComboBox comboBox_playMode;
        private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label_qdatavector;
        private System.Windows.Forms.Label label_Idatavector;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.Button button_pause;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.Label label27;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_DCOfreq;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Timer timer_dcoDetect;
        private System.Windows.Forms.ComboBox comboBox_dataWidth;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBox_frameSyncMode;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox checkBox_txe;
        private System.Windows.Forms.Button button_txe_designer;
        internal DortaTor.IXNEBEX.Interfaces.VectorSelectionBox vectorSelectionBoxI;
        internal DortaTor.IXNEBEX.Interfaces.VectorSelectionBox vectorSelectionBoxQ;
    }
}
