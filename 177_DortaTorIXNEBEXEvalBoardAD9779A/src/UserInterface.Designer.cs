namespace DortaTor.IXNEBEX.EvalBoard.AD9779A
{
    public partial class UserInterface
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
            this.button_idlePattern = new System.Windows.Forms.Button();
            this.groupBox_dataPlayback.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_DCOfreq)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox_dataPlayback
            // 
            this.groupBox_dataPlayback.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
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
            this.groupBox_dataPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_dataPlayback.Location = new System.Drawing.Point(6, 3);
            this.groupBox_dataPlayback.Name = "groupBox_dataPlayback";
            this.groupBox_dataPlayback.Size = new System.Drawing.Size(411, 167);
            this.groupBox_dataPlayback.TabIndex = 9;
            this.groupBox_dataPlayback.TabStop = false;
            this.groupBox_dataPlayback.Text = "Data Playback";
            // 
            // vectorSelectionBoxQ
            // 
            this.vectorSelectionBoxQ.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBoxQ.DataVectors = new DortaTor.Vector.Common.IDataVector[0];
            this.vectorSelectionBoxQ.FixedVector = false;
            this.vectorSelectionBoxQ.FixedVectorText = "";
            this.vectorSelectionBoxQ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBoxQ.Location = new System.Drawing.Point(90, 46);
            this.vectorSelectionBoxQ.Name = "vectorSelectionBoxQ";
            this.vectorSelectionBoxQ.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            this.vectorSelectionBoxQ.Resolution = 16;
            this.vectorSelectionBoxQ.SampleFrequency = 0D;
            this.vectorSelectionBoxQ.SampleFrequencyTolerance = 0D;
            this.vectorSelectionBoxQ.SelectedVector = null;
            this.vectorSelectionBoxQ.Size = new System.Drawing.Size(315, 21);
            this.vectorSelectionBoxQ.TabIndex = 20;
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
            this.vectorSelectionBoxI.DataVectors = new DortaTor.Vector.Common.IDataVector[0];
            this.vectorSelectionBoxI.FixedVector = false;
            this.vectorSelectionBoxI.FixedVectorText = "";
            this.vectorSelectionBoxI.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBoxI.Location = new System.Drawing.Point(90, 19);
            this.vectorSelectionBoxI.Name = "vectorSelectionBoxI";
            this.vectorSelectionBoxI.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            this.vectorSelectionBoxI.Resolution = 16;
            this.vectorSelectionBoxI.SampleFrequency = 0D;
            this.vectorSelectionBoxI.SampleFrequencyTolerance = 0D;
            this.vectorSelectionBoxI.SelectedVector = null;
            this.vectorSelectionBoxI.Size = new System.Drawing.Size(315, 21);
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
            this.numericEdit_DCOfreq.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.None;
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
            this.button_stop.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9779A.Properties.Resources.stophs;
            this.button_stop.Location = new System.Drawing.Point(375, 131);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 10;
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // progressBar_downloadProgress
            // 
            this.progressBar_downloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(90, 141);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 10;
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 135);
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
            this.button_download.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9779A.Properties.Resources.filldownhs;
            this.button_download.Location = new System.Drawing.Point(267, 131);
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
            this.button_pause.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9779A.Properties.Resources.pausehs;
            this.button_pause.Location = new System.Drawing.Point(339, 131);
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
            this.button_play.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9779A.Properties.Resources.playhs;
            this.button_play.Location = new System.Drawing.Point(303, 131);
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
            // button_idlePattern
            // 
            this.button_idlePattern.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_idlePattern.Location = new System.Drawing.Point(6, 176);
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
            this.Size = new System.Drawing.Size(420, 205);
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_DCOfreq)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion Component Designer generated code

        #region Variable Declarations
        protected System.Windows.Forms.GroupBox groupBox_dataPlayback;
        private System.Windows.Forms.Button button_stop;
        private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
        private System.Windows.Forms.Label label9;
        protected System.Windows.Forms.Label label_Idatavector;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.Button button_pause;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.Timer timer_dcoDetect;
        private System.Windows.Forms.Button button_idlePattern;
        protected System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_DCOfreq;

        #endregion Variable Declarations
        protected Interfaces.VectorSelectionBox vectorSelectionBoxQ;
        protected Interfaces.VectorSelectionBox vectorSelectionBoxI;
    }
}
