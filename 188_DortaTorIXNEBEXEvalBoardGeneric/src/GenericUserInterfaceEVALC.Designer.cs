using System;
using System.Drawing;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.EvalBoard.Generic
{
    internal partial class GenericUserInterfaceEVALC : IEvalBoardDevice
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.TextBox textBox_dcoFreq;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.GroupBox groupBox_dataPlayback;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.RadioButton radioButton_interleavedVect;
        private System.Windows.Forms.RadioButton radioButton_indepVectors;
        private System.Windows.Forms.ComboBox comboBox_dataAlignment;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        /// <summary>
        /// Data width 0..16 bits; device values outside this range make nowEnabled fall back to its
        /// defaults.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numericUpDown_dataWidth;
        private System.Windows.Forms.Button button_stop;
        /// <summary>
        /// Hexadecimal entry, range 0 to 2^32, converted to UInt64 for the device.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numericUpDown_startOffset;
        private System.Windows.Forms.Label label_playModeCount;
        private System.Windows.Forms.NumericUpDown numericUpDown_playModeCount;
        private System.Windows.Forms.Label label12;
        /// <summary>
        /// Items "Loop" and "Count" are matched by text and by index 0/1 in the code-behind.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox_playMode;
        private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label_qdatavector;
        private System.Windows.Forms.Label label_Idatavector;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.Button button_pause;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// 1000 ms interval; it refreshes the clock frequency and, in slave mode, re-arms playback.
        /// </summary>
        private System.Windows.Forms.Timer timer_dcoDetect;
        private System.Windows.Forms.Timer timer_pollPlaybackDone;
        private System.Windows.Forms.ToolTip toolTip_IQcombo;
        private DortaTor.IXNEBEX.Interfaces.VectorSelectionBox vectorSelectionBoxI;
        private DortaTor.IXNEBEX.Interfaces.VectorSelectionBox vectorSelectionBoxQ;
        private System.Windows.Forms.PictureBox pictureBox_slaveStatus;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel panel_slaveStatus;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton radioButton_twovectmux;
        private System.Windows.Forms.CheckBox checkBox_IQenable;
        /// <summary>
        /// Bit position 0..15, the target of the shift applied in the multiplexed download.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numericUpDown_IQbitpos;
        /// <summary>
        /// Index 0 is "I High" and index 1 is "Q High"; the download code tests SelectedIndex == 1.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox_IQpolatiry;

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DortaTor.Vector.Common.NullVector nullVector1 = new DortaTor.Vector.Common.NullVector();
            DortaTor.Vector.Common.NullVector nullVector2 = new DortaTor.Vector.Common.NullVector();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericUserInterfaceEVALC));
            this.groupBox_dataPlayback = new System.Windows.Forms.GroupBox();
            this.comboBox_IQpolatiry = new System.Windows.Forms.ComboBox();
            this.numericUpDown_IQbitpos = new System.Windows.Forms.NumericUpDown();
            this.checkBox_IQenable = new System.Windows.Forms.CheckBox();
            this.button_pause = new System.Windows.Forms.Button();
            this.button_play = new System.Windows.Forms.Button();
            this.button_stop = new System.Windows.Forms.Button();
            this.panel_slaveStatus = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBox_slaveStatus = new System.Windows.Forms.PictureBox();
            this.vectorSelectionBoxQ = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.vectorSelectionBoxI = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.radioButton_twovectmux = new System.Windows.Forms.RadioButton();
            this.radioButton_interleavedVect = new System.Windows.Forms.RadioButton();
            this.radioButton_indepVectors = new System.Windows.Forms.RadioButton();
            this.comboBox_dataAlignment = new System.Windows.Forms.ComboBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.numericUpDown_dataWidth = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_startOffset = new System.Windows.Forms.NumericUpDown();
            this.label_playModeCount = new System.Windows.Forms.Label();
            this.numericUpDown_playModeCount = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.comboBox_playMode = new System.Windows.Forms.ComboBox();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.label_qdatavector = new System.Windows.Forms.Label();
            this.label_Idatavector = new System.Windows.Forms.Label();
            this.button_download = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.textBox_dcoFreq = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.timer_pollPlaybackDone = new System.Windows.Forms.Timer(this.components);
            this.toolTip_IQcombo = new System.Windows.Forms.ToolTip(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.groupBox_dataPlayback.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_IQbitpos)).BeginInit();
            this.panel_slaveStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_slaveStatus)).BeginInit();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_dataWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_startOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).BeginInit();
            this.panel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_dataPlayback
            // 
            this.groupBox_dataPlayback.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_IQpolatiry);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_IQbitpos);
            this.groupBox_dataPlayback.Controls.Add(this.checkBox_IQenable);
            this.groupBox_dataPlayback.Controls.Add(this.button_pause);
            this.groupBox_dataPlayback.Controls.Add(this.button_play);
            this.groupBox_dataPlayback.Controls.Add(this.button_stop);
            this.groupBox_dataPlayback.Controls.Add(this.panel_slaveStatus);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionBoxQ);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionBoxI);
            this.groupBox_dataPlayback.Controls.Add(this.panel4);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_dataAlignment);
            this.groupBox_dataPlayback.Controls.Add(this.label16);
            this.groupBox_dataPlayback.Controls.Add(this.label15);
            this.groupBox_dataPlayback.Controls.Add(this.label14);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_dataWidth);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_startOffset);
            this.groupBox_dataPlayback.Controls.Add(this.label_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.label12);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_playMode);
            this.groupBox_dataPlayback.Controls.Add(this.progressBar_downloadProgress);
            this.groupBox_dataPlayback.Controls.Add(this.label9);
            this.groupBox_dataPlayback.Controls.Add(this.label_qdatavector);
            this.groupBox_dataPlayback.Controls.Add(this.label_Idatavector);
            this.groupBox_dataPlayback.Controls.Add(this.button_download);
            this.groupBox_dataPlayback.Controls.Add(this.label2);
            this.groupBox_dataPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_dataPlayback.Location = new System.Drawing.Point(3, 3);
            this.groupBox_dataPlayback.Name = "groupBox_dataPlayback";
            this.groupBox_dataPlayback.Size = new System.Drawing.Size(386, 274);
            this.groupBox_dataPlayback.TabIndex = 8;
            this.groupBox_dataPlayback.TabStop = false;
            this.groupBox_dataPlayback.Text = "Data Playback";
            // 
            // comboBox_IQpolatiry
            // 
            this.comboBox_IQpolatiry.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_IQpolatiry.Enabled = false;
            this.comboBox_IQpolatiry.FormattingEnabled = true;
            this.comboBox_IQpolatiry.Items.AddRange(new object[] {
            "I High",
            "Q High"});
            this.comboBox_IQpolatiry.Location = new System.Drawing.Point(225, 206);
            this.comboBox_IQpolatiry.Name = "comboBox_IQpolatiry";
            this.comboBox_IQpolatiry.Size = new System.Drawing.Size(61, 21);
            this.comboBox_IQpolatiry.TabIndex = 31;
            // 
            // numericUpDown_IQbitpos
            // 
            this.numericUpDown_IQbitpos.Enabled = false;
            this.numericUpDown_IQbitpos.Location = new System.Drawing.Point(178, 206);
            this.numericUpDown_IQbitpos.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.numericUpDown_IQbitpos.Name = "numericUpDown_IQbitpos";
            this.numericUpDown_IQbitpos.Size = new System.Drawing.Size(41, 20);
            this.numericUpDown_IQbitpos.TabIndex = 30;
            // 
            // checkBox_IQenable
            // 
            this.checkBox_IQenable.AutoSize = true;
            this.checkBox_IQenable.Enabled = false;
            this.checkBox_IQenable.Location = new System.Drawing.Point(90, 208);
            this.checkBox_IQenable.Name = "checkBox_IQenable";
            this.checkBox_IQenable.Size = new System.Drawing.Size(88, 17);
            this.checkBox_IQenable.TabIndex = 29;
            this.checkBox_IQenable.Text = "IQ Select Bit:";
            this.checkBox_IQenable.UseVisualStyleBackColor = true;
            // 
            // button_pause
            // 
            this.button_pause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_pause.Enabled = false;
            this.button_pause.Image = global::DortaTor.IXNEBEX.EvalBoard.Generic.Properties.Resources.pausehs;
            this.button_pause.Location = new System.Drawing.Point(314, 238);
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
            this.button_play.Location = new System.Drawing.Point(278, 238);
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
            this.button_stop.Location = new System.Drawing.Point(350, 238);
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
            this.panel_slaveStatus.Location = new System.Drawing.Point(278, 238);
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
            this.vectorSelectionBoxQ.Location = new System.Drawing.Point(90, 98);
            this.vectorSelectionBoxQ.Name = "vectorSelectionBoxQ";
            this.vectorSelectionBoxQ.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosComplement;
            this.vectorSelectionBoxQ.Resolution = 16;
            this.vectorSelectionBoxQ.SampleFrequency = 0D;
            this.vectorSelectionBoxQ.SampleFrequencyTolerance = 0D;
            nullVector1.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosComplement;
            nullVector1.Resolution = 2147483647;
            nullVector1.SampleRate = double.NaN;
            nullVector1.SubIndex = "";
            this.vectorSelectionBoxQ.SelectedVector = nullVector1;
            this.vectorSelectionBoxQ.Size = new System.Drawing.Size(290, 21);
            this.vectorSelectionBoxQ.TabIndex = 24;
            this.vectorSelectionBoxQ.VectorLengthDivisor = 128;
            this.vectorSelectionBoxQ.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBox_VectorChangeCommitted);
            // 
            // vectorSelectionBoxI
            // 
            this.vectorSelectionBoxI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBoxI.DataVectors = new DortaTor.Vector.Common.DataVector[0];
            this.vectorSelectionBoxI.FixedVector = false;
            this.vectorSelectionBoxI.FixedVectorText = "";
            this.vectorSelectionBoxI.Location = new System.Drawing.Point(90, 73);
            this.vectorSelectionBoxI.Name = "vectorSelectionBoxI";
            this.vectorSelectionBoxI.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosComplement;
            this.vectorSelectionBoxI.Resolution = 16;
            this.vectorSelectionBoxI.SampleFrequency = 0D;
            this.vectorSelectionBoxI.SampleFrequencyTolerance = 0D;
            nullVector2.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosComplement;
            nullVector2.Resolution = 2147483647;
            nullVector2.SampleRate = double.NaN;
            nullVector2.SubIndex = "";
            this.vectorSelectionBoxI.SelectedVector = nullVector2;
            this.vectorSelectionBoxI.Size = new System.Drawing.Size(290, 21);
            this.vectorSelectionBoxI.TabIndex = 23;
            this.vectorSelectionBoxI.VectorLengthDivisor = 128;
            this.vectorSelectionBoxI.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBox_VectorChangeCommitted);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.radioButton_twovectmux);
            this.panel4.Controls.Add(this.radioButton_interleavedVect);
            this.panel4.Controls.Add(this.radioButton_indepVectors);
            this.panel4.Location = new System.Drawing.Point(6, 19);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(347, 48);
            this.panel4.TabIndex = 22;
            // 
            // radioButton_twovectmux
            // 
            this.radioButton_twovectmux.AutoSize = true;
            this.radioButton_twovectmux.Location = new System.Drawing.Point(0, 23);
            this.radioButton_twovectmux.Name = "radioButton_twovectmux";
            this.radioButton_twovectmux.Size = new System.Drawing.Size(198, 17);
            this.radioButton_twovectmux.TabIndex = 2;
            this.radioButton_twovectmux.TabStop = true;
            this.radioButton_twovectmux.Text = "Two Vectors Multiplexed to One Port";
            this.radioButton_twovectmux.UseVisualStyleBackColor = true;
            this.radioButton_twovectmux.CheckedChanged += new System.EventHandler(this.radioButton_twovectmux_CheckedChanged);
            // 
            // radioButton_interleavedVect
            // 
            this.radioButton_interleavedVect.AutoSize = true;
            this.radioButton_interleavedVect.Location = new System.Drawing.Point(154, 0);
            this.radioButton_interleavedVect.Name = "radioButton_interleavedVect";
            this.radioButton_interleavedVect.Size = new System.Drawing.Size(135, 17);
            this.radioButton_interleavedVect.TabIndex = 1;
            this.radioButton_interleavedVect.TabStop = true;
            this.radioButton_interleavedVect.Text = "One Interleaved Vector";
            this.radioButton_interleavedVect.UseVisualStyleBackColor = true;
            this.radioButton_interleavedVect.CheckedChanged += new System.EventHandler(this.radioButton_interleavedVect_CheckedChanged);
            // 
            // radioButton_indepVectors
            // 
            this.radioButton_indepVectors.AutoSize = true;
            this.radioButton_indepVectors.Checked = true;
            this.radioButton_indepVectors.Location = new System.Drawing.Point(0, 0);
            this.radioButton_indepVectors.Name = "radioButton_indepVectors";
            this.radioButton_indepVectors.Size = new System.Drawing.Size(148, 17);
            this.radioButton_indepVectors.TabIndex = 0;
            this.radioButton_indepVectors.TabStop = true;
            this.radioButton_indepVectors.Text = "Two Independent Vectors";
            this.radioButton_indepVectors.UseVisualStyleBackColor = true;
            this.radioButton_indepVectors.CheckedChanged += new System.EventHandler(this.radioButton_indepVectors_CheckedChanged);
            // 
            // comboBox_dataAlignment
            // 
            this.comboBox_dataAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_dataAlignment.FormattingEnabled = true;
            this.comboBox_dataAlignment.Items.AddRange(new object[] {
            "MSB Justified",
            "LSB Justified"});
            this.comboBox_dataAlignment.Location = new System.Drawing.Point(245, 179);
            this.comboBox_dataAlignment.Name = "comboBox_dataAlignment";
            this.comboBox_dataAlignment.Size = new System.Drawing.Size(108, 21);
            this.comboBox_dataAlignment.TabIndex = 6;
            this.comboBox_dataAlignment.SelectionChangeCommitted += new System.EventHandler(this.comboBox_dataAlignment_SelectionChangeCommitted);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(183, 182);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(56, 13);
            this.label16.TabIndex = 20;
            this.label16.Text = "Alignment:";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 182);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(64, 13);
            this.label15.TabIndex = 19;
            this.label15.Text = "Data Width:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(147, 182);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(23, 13);
            this.label14.TabIndex = 18;
            this.label14.Text = "bits";
            // 
            // numericUpDown_dataWidth
            // 
            this.numericUpDown_dataWidth.Location = new System.Drawing.Point(90, 180);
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
            // numericUpDown_startOffset
            // 
            this.numericUpDown_startOffset.Hexadecimal = true;
            this.numericUpDown_startOffset.Location = new System.Drawing.Point(90, 154);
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
            this.label_playModeCount.Location = new System.Drawing.Point(192, 129);
            this.label_playModeCount.Name = "label_playModeCount";
            this.label_playModeCount.Size = new System.Drawing.Size(38, 13);
            this.label_playModeCount.TabIndex = 14;
            this.label_playModeCount.Text = "Count:";
            // 
            // numericUpDown_playModeCount
            // 
            this.numericUpDown_playModeCount.Enabled = false;
            this.numericUpDown_playModeCount.Location = new System.Drawing.Point(236, 127);
            this.numericUpDown_playModeCount.Maximum = new decimal(new int[] {
            0,
            1,
            0,
            0});
            this.numericUpDown_playModeCount.Name = "numericUpDown_playModeCount";
            this.numericUpDown_playModeCount.Size = new System.Drawing.Size(117, 20);
            this.numericUpDown_playModeCount.TabIndex = 3;
            this.numericUpDown_playModeCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_playModeCount.ThousandsSeparator = true;
            this.numericUpDown_playModeCount.ValueChanged += new System.EventHandler(this.numericUpDown_playModeCount_ValueChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(6, 129);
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
            this.comboBox_playMode.Location = new System.Drawing.Point(90, 126);
            this.comboBox_playMode.Name = "comboBox_playMode";
            this.comboBox_playMode.Size = new System.Drawing.Size(96, 21);
            this.comboBox_playMode.TabIndex = 2;
            this.comboBox_playMode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_playMode_SelectionChangeCommitted);
            // 
            // progressBar_downloadProgress
            // 
            this.progressBar_downloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(90, 248);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 10;
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 242);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(55, 26);
            this.label9.TabIndex = 9;
            this.label9.Text = "Download\r\nProgress:";
            // 
            // label_qdatavector
            // 
            this.label_qdatavector.AutoSize = true;
            this.label_qdatavector.Location = new System.Drawing.Point(6, 102);
            this.label_qdatavector.Name = "label_qdatavector";
            this.label_qdatavector.Size = new System.Drawing.Size(78, 13);
            this.label_qdatavector.TabIndex = 7;
            this.label_qdatavector.Text = "Q Data Vector:";
            // 
            // label_Idatavector
            // 
            this.label_Idatavector.AutoSize = true;
            this.label_Idatavector.Location = new System.Drawing.Point(6, 75);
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
            this.button_download.Location = new System.Drawing.Point(242, 238);
            this.button_download.Name = "button_download";
            this.button_download.Size = new System.Drawing.Size(30, 30);
            this.button_download.TabIndex = 7;
            this.button_download.UseVisualStyleBackColor = true;
            this.button_download.Click += new System.EventHandler(this.button_download_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 156);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Start Offset:";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.textBox_dcoFreq);
            this.panel3.Controls.Add(this.label13);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(144, 280);
            this.panel3.TabIndex = 2;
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
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox_dataPlayback);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(144, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(392, 280);
            this.panel1.TabIndex = 9;
            // 
            // timer_dcoDetect
            // 
            this.timer_dcoDetect.Interval = 1000;
            this.timer_dcoDetect.Tick += new System.EventHandler(this.timer_dcoDetect_Tick);
            // 
            // timer_pollPlaybackDone
            // 
            this.timer_pollPlaybackDone.Tick += new System.EventHandler(this.timer_pollPlaybackDone_Tick);
            // 
            // toolTip_IQcombo
            // 
            this.toolTip_IQcombo.Popup += new System.Windows.Forms.PopupEventHandler(this.toolTip_IQcombo_Popup);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Download");
            // 
            // GenericUserInterfaceEVALC
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel3);
            this.MinimumSize = new System.Drawing.Size(509, 242);
            this.Name = "GenericUserInterfaceEVALC";
            this.Size = new System.Drawing.Size(536, 280);
            this.Load += new System.EventHandler(this.GenericUserInterface_Load);
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_IQbitpos)).EndInit();
            this.panel_slaveStatus.ResumeLayout(false);
            this.panel_slaveStatus.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_slaveStatus)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_dataWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_startOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
