using NationalInstruments.UI.WindowsForms;
using NationalInstruments.UI;
using DortaTor.Vector.Common;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.Generic
{
    partial class GenericUserInterfaceSDPH1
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
            NullVector nullVectorQ = new NullVector();
            NullVector nullVectorI = new NullVector();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericUserInterfaceSDPH1));
            this.groupBox_dataPlayback = new System.Windows.Forms.GroupBox();
            this.button_pause = new System.Windows.Forms.Button();
            this.button_play = new System.Windows.Forms.Button();
            this.button_stop = new System.Windows.Forms.Button();
            this.panel_slaveStatus = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBox_slaveStatus = new System.Windows.Forms.PictureBox();
            this.vectorSelectionBoxQ = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.vectorSelectionBoxI = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.numericUpDown_dataWidth = new System.Windows.Forms.NumericUpDown();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.label_qdatavector = new System.Windows.Forms.Label();
            this.label_Idatavector = new System.Windows.Forms.Label();
            this.button_download = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.textBox_dcoFreq = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.timer_pollPlaybackDone = new System.Windows.Forms.Timer(this.components);
            this.toolTip_IQcombo = new System.Windows.Forms.ToolTip(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.groupBox_dataPlayback.SuspendLayout();
            this.panel_slaveStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_slaveStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_dataWidth)).BeginInit();
            this.panel3.SuspendLayout();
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
            this.groupBox_dataPlayback.Controls.Add(this.label15);
            this.groupBox_dataPlayback.Controls.Add(this.label14);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_dataWidth);
            this.groupBox_dataPlayback.Controls.Add(this.progressBar_downloadProgress);
            this.groupBox_dataPlayback.Controls.Add(this.label9);
            this.groupBox_dataPlayback.Controls.Add(this.label_qdatavector);
            this.groupBox_dataPlayback.Controls.Add(this.label_Idatavector);
            this.groupBox_dataPlayback.Controls.Add(this.button_download);
            this.groupBox_dataPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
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
            this.vectorSelectionBoxQ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.vectorSelectionBoxQ.Location = new System.Drawing.Point(90, 44);
            this.vectorSelectionBoxQ.Name = "vectorSelectionBoxQ";
            this.vectorSelectionBoxQ.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.Q15;
            this.vectorSelectionBoxQ.Resolution = 16;
            this.vectorSelectionBoxQ.SampleFrequency = 0;
            this.vectorSelectionBoxQ.SampleFrequencyTolerance = 0;
            nullVectorQ.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.Q15;
            nullVectorQ.Resolution = 2147483647;
            nullVectorQ.SampleRate = double.NaN;
            nullVectorQ.SubIndex = "";
            this.vectorSelectionBoxQ.SelectedVector = nullVectorQ;
            this.vectorSelectionBoxQ.Size = new System.Drawing.Size(263, 21);
            this.vectorSelectionBoxQ.TabIndex = 24;
            this.vectorSelectionBoxQ.VectorLengthDivisor = 128;
            this.vectorSelectionBoxQ.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBoxQ.VectorLengthMinimum = 128;
            this.vectorSelectionBoxQ.VectorLengthPaddUpTo = 0;
            this.vectorSelectionBoxQ.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBox_VectorChangeCommitted);
            // 
            // vectorSelectionBoxI
            // 
            this.vectorSelectionBoxI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBoxI.DataVectors = new DortaTor.Vector.Common.DataVector[0];
            this.vectorSelectionBoxI.FixedVector = false;
            this.vectorSelectionBoxI.FixedVectorText = "";
            this.vectorSelectionBoxI.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.vectorSelectionBoxI.Location = new System.Drawing.Point(90, 19);
            this.vectorSelectionBoxI.Name = "vectorSelectionBoxI";
            this.vectorSelectionBoxI.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.Q15;
            this.vectorSelectionBoxI.Resolution = 16;
            this.vectorSelectionBoxI.SampleFrequency = 0;
            this.vectorSelectionBoxI.SampleFrequencyTolerance = 0;
            nullVectorI.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.Q15;
            nullVectorI.Resolution = 2147483647;
            nullVectorI.SampleRate = double.NaN;
            nullVectorI.SubIndex = "";
            this.vectorSelectionBoxI.SelectedVector = nullVectorI;
            this.vectorSelectionBoxI.Size = new System.Drawing.Size(263, 21);
            this.vectorSelectionBoxI.TabIndex = 23;
            this.vectorSelectionBoxI.VectorLengthDivisor = 128;
            this.vectorSelectionBoxI.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBoxI.VectorLengthMinimum = 128;
            this.vectorSelectionBoxI.VectorLengthPaddUpTo = 0;
            this.vectorSelectionBoxI.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBox_VectorChangeCommitted);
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
            this.panel3.Controls.Add(this.textBox_dcoFreq);
            this.panel3.Controls.Add(this.label13);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(144, 206);
            this.panel3.TabIndex = 2;
            // 
            // textBox_dcoFreq
            // 
            this.textBox_dcoFreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.textBox_dcoFreq.Location = new System.Drawing.Point(6, 62);
            this.textBox_dcoFreq.Name = "textBox_dcoFreq";
            this.textBox_dcoFreq.ReadOnly = true;
            this.textBox_dcoFreq.Size = new System.Drawing.Size(133, 20);
            this.textBox_dcoFreq.TabIndex = 30;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.label13.Location = new System.Drawing.Point(3, 46);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(116, 13);
            this.label13.TabIndex = 29;
            this.label13.Text = "Data Clock Frequency:";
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
            // GenericUserInterfaceSDPH1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel3);
            this.MinimumSize = new System.Drawing.Size(509, 206);
            this.Name = "GenericUserInterfaceSDPH1";
            this.Size = new System.Drawing.Size(509, 206);
            this.Load += new System.EventHandler(this.GenericUserInterface_Load);
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            this.panel_slaveStatus.ResumeLayout(false);
            this.panel_slaveStatus.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_slaveStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_dataWidth)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        internal delegate void dDataChanged();
        #endregion

        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.TextBox textBox_dcoFreq;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.GroupBox groupBox_dataPlayback;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.NumericUpDown numericUpDown_dataWidth;
        private System.Windows.Forms.Button button_stop;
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
        private VectorSelectionBox vectorSelectionBoxI;
        private VectorSelectionBox vectorSelectionBoxQ;
        private System.Collections.Generic.List<DataVector> available_filesI = new System.Collections.Generic.List<DataVector>();
        private System.Collections.Generic.List<DataVector> available_filesQ = new System.Collections.Generic.List<DataVector>();
        private DataVector NoneFile = new NullVector();
        private System.Windows.Forms.PictureBox pictureBox_slaveStatus;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel panel_slaveStatus;
        private System.Windows.Forms.Label label3;

    }
}
