namespace DortaTor.IXNEBEX.EvalBoard.AD9747
{
    partial class TwoChannelUI
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox_dataPlayback = new System.Windows.Forms.GroupBox();
            this.label28 = new System.Windows.Forms.Label();
            this.numericEdit_DCOfreq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.numericUpDown_dataWidth = new System.Windows.Forms.NumericUpDown();
            this.button_stop = new System.Windows.Forms.Button();
            this.numericUpDown_startOffset = new System.Windows.Forms.NumericUpDown();
            this.label_playModeCount = new System.Windows.Forms.Label();
            this.numericUpDown_playModeCount = new System.Windows.Forms.NumericUpDown();
            this.lPlayMode = new System.Windows.Forms.Label();
            this.comboBox_playMode = new System.Windows.Forms.ComboBox();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label26 = new System.Windows.Forms.Label();
            this.comboBox_dataVectorQ = new System.Windows.Forms.ComboBox();
            this.label_qdatavector = new System.Windows.Forms.Label();
            this.comboBox_dataVectorI = new System.Windows.Forms.ComboBox();
            this.label_Idatavector = new System.Windows.Forms.Label();
            this.button_download = new System.Windows.Forms.Button();
            this.button_pause = new System.Windows.Forms.Button();
            this.button_play = new System.Windows.Forms.Button();
            this.lStartOffset = new System.Windows.Forms.Label();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.groupBox_dataPlayback.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_DCOfreq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_dataWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_startOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox_dataPlayback
            // 
            this.groupBox_dataPlayback.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_dataPlayback.Controls.Add(this.label28);
            this.groupBox_dataPlayback.Controls.Add(this.numericEdit_DCOfreq);
            this.groupBox_dataPlayback.Controls.Add(this.label15);
            this.groupBox_dataPlayback.Controls.Add(this.label14);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_dataWidth);
            this.groupBox_dataPlayback.Controls.Add(this.button_stop);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_startOffset);
            this.groupBox_dataPlayback.Controls.Add(this.label_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.lPlayMode);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_playMode);
            this.groupBox_dataPlayback.Controls.Add(this.progressBar_downloadProgress);
            this.groupBox_dataPlayback.Controls.Add(this.label26);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_dataVectorQ);
            this.groupBox_dataPlayback.Controls.Add(this.label_qdatavector);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_dataVectorI);
            this.groupBox_dataPlayback.Controls.Add(this.label_Idatavector);
            this.groupBox_dataPlayback.Controls.Add(this.button_download);
            this.groupBox_dataPlayback.Controls.Add(this.button_pause);
            this.groupBox_dataPlayback.Controls.Add(this.button_play);
            this.groupBox_dataPlayback.Controls.Add(this.lStartOffset);
            this.groupBox_dataPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_dataPlayback.Location = new System.Drawing.Point(3, 3);
            this.groupBox_dataPlayback.Name = "groupBox_dataPlayback";
            this.groupBox_dataPlayback.Size = new System.Drawing.Size(990, 189);
            this.groupBox_dataPlayback.TabIndex = 10;
            this.groupBox_dataPlayback.TabStop = false;
            this.groupBox_dataPlayback.Text = "Data Playback";
            // 
            // label28
            // 
            this.label28.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(786, 129);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(86, 13);
            this.label28.TabIndex = 22;
            this.label28.Text = "DCO Frequency:";
            // 
            // numericEdit_DCOfreq
            // 
            this.numericEdit_DCOfreq.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numericEdit_DCOfreq.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_DCOfreq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.numericEdit_DCOfreq.InteractionMode = default(NationalInstruments.UI.NumericEditInteractionModes);
            this.numericEdit_DCOfreq.Location = new System.Drawing.Point(878, 126);
            this.numericEdit_DCOfreq.Name = "numericEdit_DCOfreq";
            this.numericEdit_DCOfreq.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_DCOfreq.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
            this.numericEdit_DCOfreq.Size = new System.Drawing.Size(102, 20);
            this.numericEdit_DCOfreq.TabIndex = 21;
            this.numericEdit_DCOfreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 128);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(64, 13);
            this.label15.TabIndex = 19;
            this.label15.Text = "Data Width:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(144, 129);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(23, 13);
            this.label14.TabIndex = 18;
            this.label14.Text = "bits";
            // 
            // numericUpDown_dataWidth
            // 
            this.numericUpDown_dataWidth.Location = new System.Drawing.Point(90, 126);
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
            // button_stop
            // 
            this.button_stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_stop.Enabled = false;
            this.button_stop.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9747.Properties.Resources.stophs;
            this.button_stop.Location = new System.Drawing.Point(954, 153);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 10;
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // numericUpDown_startOffset
            // 
            this.numericUpDown_startOffset.Hexadecimal = true;
            this.numericUpDown_startOffset.Location = new System.Drawing.Point(90, 100);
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
            this.label_playModeCount.Location = new System.Drawing.Point(192, 76);
            this.label_playModeCount.Name = "label_playModeCount";
            this.label_playModeCount.Size = new System.Drawing.Size(38, 13);
            this.label_playModeCount.TabIndex = 14;
            this.label_playModeCount.Text = "Count:";
            this.label_playModeCount.Visible = false;
            // 
            // numericUpDown_playModeCount
            // 
            this.numericUpDown_playModeCount.Enabled = false;
            this.numericUpDown_playModeCount.Location = new System.Drawing.Point(236, 74);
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
            this.lPlayMode.Location = new System.Drawing.Point(6, 76);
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
            this.comboBox_playMode.Location = new System.Drawing.Point(90, 73);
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
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(90, 163);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 10;
            // 
            // label26
            // 
            this.label26.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(6, 157);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(55, 26);
            this.label26.TabIndex = 9;
            this.label26.Text = "Download\r\nProgress:";
            // 
            // comboBox_dataVectorQ
            // 
            this.comboBox_dataVectorQ.AllowDrop = true;
            this.comboBox_dataVectorQ.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_dataVectorQ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_dataVectorQ.FormattingEnabled = true;
            this.comboBox_dataVectorQ.Location = new System.Drawing.Point(90, 46);
            this.comboBox_dataVectorQ.Name = "comboBox_dataVectorQ";
            this.comboBox_dataVectorQ.Size = new System.Drawing.Size(894, 21);
            this.comboBox_dataVectorQ.TabIndex = 3;
            this.comboBox_dataVectorQ.SelectionChangeCommitted += new System.EventHandler(this.comboBox_dataVector_SelectionChangeCommitted);
            // 
            // label_qdatavector
            // 
            this.label_qdatavector.AutoSize = true;
            this.label_qdatavector.Location = new System.Drawing.Point(6, 49);
            this.label_qdatavector.Name = "label_qdatavector";
            this.label_qdatavector.Size = new System.Drawing.Size(78, 13);
            this.label_qdatavector.TabIndex = 7;
            this.label_qdatavector.Text = "Q Data Vector:";
            // 
            // comboBox_dataVectorI
            // 
            this.comboBox_dataVectorI.AllowDrop = true;
            this.comboBox_dataVectorI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_dataVectorI.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_dataVectorI.FormattingEnabled = true;
            this.comboBox_dataVectorI.Location = new System.Drawing.Point(90, 19);
            this.comboBox_dataVectorI.Name = "comboBox_dataVectorI";
            this.comboBox_dataVectorI.Size = new System.Drawing.Size(894, 21);
            this.comboBox_dataVectorI.TabIndex = 6;
            this.comboBox_dataVectorI.SelectionChangeCommitted += new System.EventHandler(this.comboBox_dataVector_SelectionChangeCommitted);
            // 
            // label_Idatavector
            // 
            this.label_Idatavector.AutoSize = true;
            this.label_Idatavector.Location = new System.Drawing.Point(6, 22);
            this.label_Idatavector.Name = "label_Idatavector";
            this.label_Idatavector.Size = new System.Drawing.Size(73, 13);
            this.label_Idatavector.TabIndex = 5;
            this.label_Idatavector.Text = "I Data Vector:";
            // 
            // button_download
            // 
            this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_download.Enabled = false;
            this.button_download.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9747.Properties.Resources.filldownhs;
            this.button_download.Location = new System.Drawing.Point(846, 153);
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
            this.button_pause.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9747.Properties.Resources.pausehs;
            this.button_pause.Location = new System.Drawing.Point(918, 153);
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
            this.button_play.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9747.Properties.Resources.playhs;
            this.button_play.Location = new System.Drawing.Point(882, 153);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 8;
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            // 
            // lStartOffset
            // 
            this.lStartOffset.AutoSize = true;
            this.lStartOffset.Location = new System.Drawing.Point(6, 102);
            this.lStartOffset.Name = "lStartOffset";
            this.lStartOffset.Size = new System.Drawing.Size(63, 13);
            this.lStartOffset.TabIndex = 0;
            this.lStartOffset.Text = "Start Offset:";
            // 
            // timer_dcoDetect
            // 
            this.timer_dcoDetect.Enabled = true;
            this.timer_dcoDetect.Interval = 1000;
            this.timer_dcoDetect.Tick += new System.EventHandler(this.timer_dcoDetect_Tick);
            // 
            // TwoChannelUI
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.Controls.Add(this.groupBox_dataPlayback);
            this.Enabled = false;
            this.Name = "TwoChannelUI";
            this.Size = new System.Drawing.Size(996, 196);
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_DCOfreq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_dataWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_startOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox_dataPlayback;
        private System.Windows.Forms.Label label28;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_DCOfreq;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.NumericUpDown numericUpDown_dataWidth;
        private System.Windows.Forms.Button button_stop;
        private System.Windows.Forms.NumericUpDown numericUpDown_startOffset;
        private System.Windows.Forms.Label label_playModeCount;
        private System.Windows.Forms.NumericUpDown numericUpDown_playModeCount;
        private System.Windows.Forms.Label lPlayMode;
        private System.Windows.Forms.ComboBox comboBox_playMode;
        private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.ComboBox comboBox_dataVectorQ;
        private System.Windows.Forms.Label label_qdatavector;
        private System.Windows.Forms.ComboBox comboBox_dataVectorI;
        private System.Windows.Forms.Label label_Idatavector;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.Button button_pause;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.Label lStartOffset;
        private System.Windows.Forms.Timer timer_dcoDetect;
    }
}
