namespace DortaTor.IXNEBEX.EvalBoard.AD9717
{
    partial class LegacyUserInterface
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
            this.device.DownloadDataVectorAsyncCompleted -= new DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes.DownloadDataVectorCompletedEventHandler(this.device_DownloadDataVectorAsyncCompleted);
            this.device.DownloadDataVectorStatusUpdate -= new DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes.DownloadDataVectorStatusUpdateEventHandler(this.device_DownloadDataVectorStatusUpdate);
            this.device.DownloadDataVectorError -= new DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes.DownloadDataVectorErrorEventHandler(this.device_DownloadDataVectorError);
            this.device.SynchronizationModeChanged -= new DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes.SynchronizationModeEventHandler(this.device_SynchronizationModeChanged);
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LegacyUserInterface));
            this.button_stop = new System.Windows.Forms.Button();
            this.button_download = new System.Windows.Forms.Button();
            this.button_pause = new System.Windows.Forms.Button();
            this.button_play = new System.Windows.Forms.Button();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.comboBox_dataVectorI = new System.Windows.Forms.ComboBox();
            this.comboBox_dataVectorQ = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.numericEdit_dataClockFreq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.comboBox_TX_QFIRST = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.checkBox_enableCMOSdelay = new System.Windows.Forms.CheckBox();
            this.numericEdit_CMOSdelay = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBox_partNumber = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_dataClockFreq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_CMOSdelay)).BeginInit();
            this.SuspendLayout();
            // 
            // button_stop
            // 
            this.button_stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_stop.Enabled = false;
            this.button_stop.Image = ((System.Drawing.Image)(resources.GetObject("button_stop.Image")));
            this.button_stop.Location = new System.Drawing.Point(467, 130);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 40;
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // button_download
            // 
            this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_download.Enabled = false;
            this.button_download.Image = ((System.Drawing.Image)(resources.GetObject("button_download.Image")));
            this.button_download.Location = new System.Drawing.Point(359, 130);
            this.button_download.Name = "button_download";
            this.button_download.Size = new System.Drawing.Size(30, 30);
            this.button_download.TabIndex = 37;
            this.button_download.UseVisualStyleBackColor = true;
            this.button_download.Click += new System.EventHandler(this.button_download_Click);
            // 
            // button_pause
            // 
            this.button_pause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_pause.Enabled = false;
            this.button_pause.Image = ((System.Drawing.Image)(resources.GetObject("button_pause.Image")));
            this.button_pause.Location = new System.Drawing.Point(431, 130);
            this.button_pause.Name = "button_pause";
            this.button_pause.Size = new System.Drawing.Size(30, 30);
            this.button_pause.TabIndex = 39;
            this.button_pause.UseVisualStyleBackColor = true;
            this.button_pause.Click += new System.EventHandler(this.button_pause_Click);
            // 
            // button_play
            // 
            this.button_play.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_play.Enabled = false;
            this.button_play.Image = ((System.Drawing.Image)(resources.GetObject("button_play.Image")));
            this.button_play.Location = new System.Drawing.Point(395, 130);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 38;
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            this.button_play.MouseUp += new System.Windows.Forms.MouseEventHandler(this.button_play_MouseUp);
            // 
            // progressBar_downloadProgress
            // 
            this.progressBar_downloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(234, 136);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 42;
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(126, 139);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(102, 13);
            this.label9.TabIndex = 41;
            this.label9.Text = "Download Progress:";
            // 
            // comboBox_dataVectorI
            // 
            this.comboBox_dataVectorI.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_dataVectorI.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_dataVectorI.FormattingEnabled = true;
            this.comboBox_dataVectorI.Location = new System.Drawing.Point(94, 30);
            this.comboBox_dataVectorI.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.comboBox_dataVectorI.Name = "comboBox_dataVectorI";
            this.comboBox_dataVectorI.Size = new System.Drawing.Size(402, 21);
            this.comboBox_dataVectorI.TabIndex = 46;
            this.comboBox_dataVectorI.SelectionChangeCommitted += new System.EventHandler(this.comboBox_dataVectorI_SelectionChangeCommitted);
            this.comboBox_dataVectorI.SelectedIndexChanged += new System.EventHandler(this.comboBox_dataVectorI_SelectedIndexChanged);
            // 
            // comboBox_dataVectorQ
            // 
            this.comboBox_dataVectorQ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_dataVectorQ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_dataVectorQ.FormattingEnabled = true;
            this.comboBox_dataVectorQ.Location = new System.Drawing.Point(94, 57);
            this.comboBox_dataVectorQ.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.comboBox_dataVectorQ.Name = "comboBox_dataVectorQ";
            this.comboBox_dataVectorQ.Size = new System.Drawing.Size(402, 21);
            this.comboBox_dataVectorQ.TabIndex = 45;
            this.comboBox_dataVectorQ.SelectionChangeCommitted += new System.EventHandler(this.comboBox_dataVectorQ_SelectionChangeCommitted);
            this.comboBox_dataVectorQ.SelectedIndexChanged += new System.EventHandler(this.comboBox_dataVectorQ_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(4, 60);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(78, 13);
            this.label2.TabIndex = 44;
            this.label2.Text = "Q Data Vector:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(4, 33);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 13);
            this.label1.TabIndex = 43;
            this.label1.Text = "I Data Vector:";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(4, 122);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(116, 13);
            this.label3.TabIndex = 47;
            this.label3.Text = "Data Clock Frequency:";
            // 
            // numericEdit_dataClockFreq
            // 
            this.numericEdit_dataClockFreq.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numericEdit_dataClockFreq.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_dataClockFreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericEdit_dataClockFreq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_dataClockFreq.InteractionMode = ((NationalInstruments.UI.NumericEditInteractionModes)(0));
            this.numericEdit_dataClockFreq.Location = new System.Drawing.Point(7, 138);
            this.numericEdit_dataClockFreq.Name = "numericEdit_dataClockFreq";
            this.numericEdit_dataClockFreq.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.PreventUserValue;
            this.numericEdit_dataClockFreq.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
            this.numericEdit_dataClockFreq.Size = new System.Drawing.Size(108, 20);
            this.numericEdit_dataClockFreq.TabIndex = 48;
            this.numericEdit_dataClockFreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericEdit_dataClockFreq.ValidationMode = NationalInstruments.UI.NumericEditValidationMode.ValidateOnFocusLostOrEnter;
            // 
            // timer_dcoDetect
            // 
            this.timer_dcoDetect.Interval = 1000;
            this.timer_dcoDetect.Tick += new System.EventHandler(this.timer_dcoDetect_Tick);
            // 
            // comboBox_TX_QFIRST
            // 
            this.comboBox_TX_QFIRST.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_TX_QFIRST.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_TX_QFIRST.FormattingEnabled = true;
            this.comboBox_TX_QFIRST.Items.AddRange(new object[] {
            "Q First",
            "I First"});
            this.comboBox_TX_QFIRST.Location = new System.Drawing.Point(290, 84);
            this.comboBox_TX_QFIRST.Name = "comboBox_TX_QFIRST";
            this.comboBox_TX_QFIRST.Size = new System.Drawing.Size(121, 21);
            this.comboBox_TX_QFIRST.TabIndex = 50;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(231, 87);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 13);
            this.label5.TabIndex = 53;
            this.label5.Text = "TX Order:";
            // 
            // checkBox_enableCMOSdelay
            // 
            this.checkBox_enableCMOSdelay.AutoSize = true;
            this.checkBox_enableCMOSdelay.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBox_enableCMOSdelay.Location = new System.Drawing.Point(7, 88);
            this.checkBox_enableCMOSdelay.Name = "checkBox_enableCMOSdelay";
            this.checkBox_enableCMOSdelay.Size = new System.Drawing.Size(121, 17);
            this.checkBox_enableCMOSdelay.TabIndex = 57;
            this.checkBox_enableCMOSdelay.Text = "Enable CMOS delay";
            this.checkBox_enableCMOSdelay.UseVisualStyleBackColor = true;
            this.checkBox_enableCMOSdelay.CheckedChanged += new System.EventHandler(this.checkBox_enableCMOSdelay_CheckedChanged);
            // 
            // numericEdit_CMOSdelay
            // 
            this.numericEdit_CMOSdelay.CoercionInterval = 1E-11;
            this.numericEdit_CMOSdelay.CoercionIntervalBase = 2.2000000000000001E-09D;
            this.numericEdit_CMOSdelay.CoercionMode = NationalInstruments.UI.NumericCoercionMode.ToInterval;
            this.numericEdit_CMOSdelay.Enabled = false;
            this.numericEdit_CMOSdelay.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericEdit_CMOSdelay.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S's'", true);
            this.numericEdit_CMOSdelay.Location = new System.Drawing.Point(134, 87);
            this.numericEdit_CMOSdelay.Name = "numericEdit_CMOSdelay";
            this.numericEdit_CMOSdelay.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.PreventUserValue;
            this.numericEdit_CMOSdelay.Range = new NationalInstruments.UI.Range(2.2000000000000001E-09D, 1.243E-08D);
            this.numericEdit_CMOSdelay.Size = new System.Drawing.Size(73, 20);
            this.numericEdit_CMOSdelay.TabIndex = 55;
            this.numericEdit_CMOSdelay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericEdit_CMOSdelay.Value = 2.2000000000000001E-09D;
            this.numericEdit_CMOSdelay.ValueChanged += new System.EventHandler(this.numericEdit_CMOSdelay_ValueChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(4, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(69, 13);
            this.label4.TabIndex = 58;
            this.label4.Text = "Part Number:";
            // 
            // comboBox_partNumber
            // 
            this.comboBox_partNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_partNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_partNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_partNumber.FormattingEnabled = true;
            this.comboBox_partNumber.Items.AddRange(new object[] {
            "AD9117 (14-bit)",
            "AD9116 (12-bit)",
            "AD9115 (10-bit)",
            "AD9114 (8-bit)",
            "AD9717 (14-bit)",
            "AD9716 (12-bit)",
            "AD9715 (10-bit)",
            "AD9714 (8-bit)"});
            this.comboBox_partNumber.Location = new System.Drawing.Point(94, 3);
            this.comboBox_partNumber.Name = "comboBox_partNumber";
            this.comboBox_partNumber.Size = new System.Drawing.Size(402, 21);
            this.comboBox_partNumber.TabIndex = 59;
            // 
            // UserInterface
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBox_partNumber);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.checkBox_enableCMOSdelay);
            this.Controls.Add(this.numericEdit_CMOSdelay);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.comboBox_TX_QFIRST);
            this.Controls.Add(this.numericEdit_dataClockFreq);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.comboBox_dataVectorI);
            this.Controls.Add(this.comboBox_dataVectorQ);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar_downloadProgress);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.button_stop);
            this.Controls.Add(this.button_download);
            this.Controls.Add(this.button_pause);
            this.Controls.Add(this.button_play);
            this.MinimumSize = new System.Drawing.Size(500, 0);
            this.Name = "UserInterface";
            this.Size = new System.Drawing.Size(500, 163);
            this.Load += new System.EventHandler(this.UserInterface_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_dataClockFreq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_CMOSdelay)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button_stop;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.Button button_pause;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox comboBox_dataVectorI;
        private System.Windows.Forms.ComboBox comboBox_dataVectorQ;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_dataClockFreq;
        private System.Windows.Forms.Timer timer_dcoDetect;
        private System.Windows.Forms.ComboBox comboBox_TX_QFIRST;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox checkBox_enableCMOSdelay;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_CMOSdelay;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBox_partNumber;
    }
}
