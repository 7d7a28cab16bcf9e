using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.EvalBoard.AD9963
{
    partial class UserInterface
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox_dataPlayback;
        private System.Windows.Forms.Button button_stop;
        private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label_Idatavector;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.Button button_pause;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.Timer timer_dcoDetect;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_DCOfreq;
        private DortaTor.IXNEBEX.Interfaces.VectorSelectionBox vectorSelectionBoxQ;
        private DortaTor.IXNEBEX.Interfaces.VectorSelectionBox vectorSelectionBoxI;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBox_Bus;
        private System.Windows.Forms.ComboBox comboBox_TX_QFIRST;
        private System.Windows.Forms.ComboBox comboBox_TXIQ_PHZ;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            NullVector nullVectorQ = new NullVector();
            NullVector nullVectorI = new NullVector();
            this.groupBox_dataPlayback = new System.Windows.Forms.GroupBox();
            this.vectorSelectionBoxQ = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.vectorSelectionBoxI = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.numericEdit_DCOfreq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.button_stop = new System.Windows.Forms.Button();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.label_Idatavector = new System.Windows.Forms.Label();
            this.button_download = new System.Windows.Forms.Button();
            this.button_pause = new System.Windows.Forms.Button();
            this.button_play = new System.Windows.Forms.Button();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBox_Bus = new System.Windows.Forms.ComboBox();
            this.comboBox_TX_QFIRST = new System.Windows.Forms.ComboBox();
            this.comboBox_TXIQ_PHZ = new System.Windows.Forms.ComboBox();
            this.groupBox_dataPlayback.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_DCOfreq)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox_dataPlayback
            // 
            this.groupBox_dataPlayback.Controls.Add(this.label6);
            this.groupBox_dataPlayback.Controls.Add(this.label5);
            this.groupBox_dataPlayback.Controls.Add(this.label4);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_Bus);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_TX_QFIRST);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_TXIQ_PHZ);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionBoxQ);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionBoxI);
            this.groupBox_dataPlayback.Controls.Add(this.numericEdit_DCOfreq);
            this.groupBox_dataPlayback.Controls.Add(this.label3);
            this.groupBox_dataPlayback.Controls.Add(this.label1);
            this.groupBox_dataPlayback.Controls.Add(this.button_stop);
            this.groupBox_dataPlayback.Controls.Add(this.progressBar_downloadProgress);
            this.groupBox_dataPlayback.Controls.Add(this.label9);
            this.groupBox_dataPlayback.Controls.Add(this.label_Idatavector);
            this.groupBox_dataPlayback.Controls.Add(this.button_download);
            this.groupBox_dataPlayback.Controls.Add(this.button_pause);
            this.groupBox_dataPlayback.Controls.Add(this.button_play);
            this.groupBox_dataPlayback.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox_dataPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_dataPlayback.Location = new System.Drawing.Point(0, 0);
            this.groupBox_dataPlayback.Name = "groupBox_dataPlayback";
            this.groupBox_dataPlayback.Size = new System.Drawing.Size(420, 173);
            this.groupBox_dataPlayback.TabIndex = 9;
            this.groupBox_dataPlayback.TabStop = false;
            this.groupBox_dataPlayback.Text = "Data Playback";
            // 
            // vectorSelectionBoxQ
            // 
            this.vectorSelectionBoxQ.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBoxQ.DataVectors = new IDataVector[0];
            this.vectorSelectionBoxQ.FixedVector = false;
            this.vectorSelectionBoxQ.FixedVectorText = "";
            this.vectorSelectionBoxQ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBoxQ.Location = new System.Drawing.Point(90, 46);
            this.vectorSelectionBoxQ.Name = "vectorSelectionBoxQ";
            this.vectorSelectionBoxQ.NumberFormat = DataVectorNumberFormat.TwosCompliment;
            this.vectorSelectionBoxQ.Resolution = 16;
            this.vectorSelectionBoxQ.SampleFrequency = 0D;
            this.vectorSelectionBoxQ.SampleFrequencyTolerance = 0D;
            nullVectorQ.NumberFormat = DataVectorNumberFormat.TwosCompliment;
            nullVectorQ.Resolution = 2147483647;
            nullVectorQ.SampleRate = double.NaN;
            nullVectorQ.SubIndex = "";
            this.vectorSelectionBoxQ.SelectedVector = nullVectorQ;
            this.vectorSelectionBoxQ.Size = new System.Drawing.Size(324, 21);
            this.vectorSelectionBoxQ.TabIndex = 20;
            this.vectorSelectionBoxQ.VectorLengthDivisor = 128;
            this.vectorSelectionBoxQ.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBoxQ.VectorLengthMinimum = 128;
            this.vectorSelectionBoxQ.VectorLengthPaddUpTo = 0;
            this.vectorSelectionBoxQ.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBox_VectorChangeCommitted);
            // 
            // vectorSelectionBoxI
            // 
            this.vectorSelectionBoxI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBoxI.DataVectors = new IDataVector[0];
            this.vectorSelectionBoxI.FixedVector = false;
            this.vectorSelectionBoxI.FixedVectorText = "";
            this.vectorSelectionBoxI.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBoxI.Location = new System.Drawing.Point(90, 19);
            this.vectorSelectionBoxI.Name = "vectorSelectionBoxI";
            this.vectorSelectionBoxI.NumberFormat = DataVectorNumberFormat.TwosCompliment;
            this.vectorSelectionBoxI.Resolution = 16;
            this.vectorSelectionBoxI.SampleFrequency = 0D;
            this.vectorSelectionBoxI.SampleFrequencyTolerance = 0D;
            nullVectorI.NumberFormat = DataVectorNumberFormat.TwosCompliment;
            nullVectorI.Resolution = 2147483647;
            nullVectorI.SampleRate = double.NaN;
            nullVectorI.SubIndex = "";
            this.vectorSelectionBoxI.SelectedVector = nullVectorI;
            this.vectorSelectionBoxI.Size = new System.Drawing.Size(324, 21);
            this.vectorSelectionBoxI.TabIndex = 19;
            this.vectorSelectionBoxI.VectorLengthDivisor = 128;
            this.vectorSelectionBoxI.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBoxI.VectorLengthMinimum = 128;
            this.vectorSelectionBoxI.VectorLengthPaddUpTo = 0;
            this.vectorSelectionBoxI.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBox_VectorChangeCommitted);
            // 
            // numericEdit_DCOfreq
            // 
            this.numericEdit_DCOfreq.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_DCOfreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericEdit_DCOfreq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_DCOfreq.InteractionMode = default(NationalInstruments.UI.NumericEditInteractionModes);
            this.numericEdit_DCOfreq.Location = new System.Drawing.Point(325, 101);
            this.numericEdit_DCOfreq.Name = "numericEdit_DCOfreq";
            this.numericEdit_DCOfreq.Size = new System.Drawing.Size(79, 20);
            this.numericEdit_DCOfreq.TabIndex = 18;
            this.numericEdit_DCOfreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(233, 103);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(86, 13);
            this.label3.TabIndex = 17;
            this.label3.Text = "DCO Frequency:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 49);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 15;
            this.label1.Text = "Data Vector Q:";
            // 
            // button_stop
            // 
            this.button_stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_stop.Enabled = false;
            this.button_stop.Image = Properties.Resources.stophs;
            this.button_stop.Location = new System.Drawing.Point(384, 137);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 10;
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // progressBar_downloadProgress
            // 
            this.progressBar_downloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(90, 147);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 10;
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 141);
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
            this.label_Idatavector.Size = new System.Drawing.Size(73, 13);
            this.label_Idatavector.TabIndex = 5;
            this.label_Idatavector.Text = "Data Vector I:";
            // 
            // button_download
            // 
            this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_download.Enabled = false;
            this.button_download.Image = Properties.Resources.filldownhs;
            this.button_download.Location = new System.Drawing.Point(276, 137);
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
            this.button_pause.Image = Properties.Resources.pausehs;
            this.button_pause.Location = new System.Drawing.Point(348, 137);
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
            this.button_play.Image = Properties.Resources.playhs;
            this.button_play.Location = new System.Drawing.Point(312, 137);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 8;
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            // 
            // timer_dcoDetect
            // 
            this.timer_dcoDetect.Interval = 1000;
            this.timer_dcoDetect.Tick += new System.EventHandler(this.timer_dcoDetect_Tick);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(6, 105);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(28, 13);
            this.label6.TabIndex = 60;
            this.label6.Text = "Bus:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(233, 78);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 13);
            this.label5.TabIndex = 59;
            this.label5.Text = "TX Order:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(6, 78);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(68, 13);
            this.label4.TabIndex = 58;
            this.label4.Text = "TXIQ Phase:";
            // 
            // comboBox_Bus
            // 
            this.comboBox_Bus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Bus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_Bus.FormattingEnabled = true;
            this.comboBox_Bus.Items.AddRange(new object[] {
            "TXPORT",
            "TRXPORT"});
            this.comboBox_Bus.Location = new System.Drawing.Point(96, 102);
            this.comboBox_Bus.Name = "comboBox_Bus";
            this.comboBox_Bus.Size = new System.Drawing.Size(121, 21);
            this.comboBox_Bus.TabIndex = 57;
            // 
            // comboBox_TX_QFIRST
            // 
            this.comboBox_TX_QFIRST.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_TX_QFIRST.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_TX_QFIRST.FormattingEnabled = true;
            this.comboBox_TX_QFIRST.Items.AddRange(new object[] {
            "Q First",
            "I First"});
            this.comboBox_TX_QFIRST.Location = new System.Drawing.Point(292, 75);
            this.comboBox_TX_QFIRST.Name = "comboBox_TX_QFIRST";
            this.comboBox_TX_QFIRST.Size = new System.Drawing.Size(121, 21);
            this.comboBox_TX_QFIRST.TabIndex = 56;
            // 
            // comboBox_TXIQ_PHZ
            // 
            this.comboBox_TXIQ_PHZ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_TXIQ_PHZ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_TXIQ_PHZ.FormattingEnabled = true;
            this.comboBox_TXIQ_PHZ.Items.AddRange(new object[] {
            "High = I",
            "High = Q"});
            this.comboBox_TXIQ_PHZ.Location = new System.Drawing.Point(96, 75);
            this.comboBox_TXIQ_PHZ.Name = "comboBox_TXIQ_PHZ";
            this.comboBox_TXIQ_PHZ.Size = new System.Drawing.Size(121, 21);
            this.comboBox_TXIQ_PHZ.TabIndex = 55;
            // 
            // UserInterface
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.Controls.Add(this.groupBox_dataPlayback);
            this.Enabled = false;
            this.MinimumSize = new System.Drawing.Size(420, 0);
            this.Name = "UserInterface";
            this.Size = new System.Drawing.Size(420, 173);
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_DCOfreq)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
