using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.EvalBoard.AD9172
{
    partial class AD9172UserControl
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
            if (disposing)
            {
                TearDown();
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
            NullVector nullVector1 = new NullVector();
            NullVector nullVector2 = new NullVector();
            NullVector nullVector3 = new NullVector();
            NullVector nullVector4 = new NullVector();
            NullVector nullVector5 = new NullVector();
            NullVector nullVector6 = new NullVector();
            this.panel_jesdMode = new System.Windows.Forms.Panel();
            this.comboBox_jesdMode = new System.Windows.Forms.ComboBox();
            this.label_jesdMode = new System.Windows.Forms.Label();
            this.checkBox_dualLink = new System.Windows.Forms.CheckBox();
            this.panel_PlayControl = new System.Windows.Forms.Panel();
            this.button_stop = new System.Windows.Forms.Button();
            this.button_play = new System.Windows.Forms.Button();
            this.button_download = new System.Windows.Forms.Button();
            this.button_sync = new System.Windows.Forms.Button();
            this.panel_linkStatus1 = new System.Windows.Forms.Panel();
            this.label_link1 = new System.Windows.Forms.Label();
            this.pictureBox_linkStatus1 = new System.Windows.Forms.PictureBox();
            this.panel_base = new System.Windows.Forms.Panel();
            this.label_TriggerStatus = new System.Windows.Forms.Label();
            this.comboBox_SubclassTriggerOption = new System.Windows.Forms.ComboBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.comboBox_Subclass = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButton_real = new System.Windows.Forms.RadioButton();
            this.radioButton_complex = new System.Windows.Forms.RadioButton();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.textBox_syncStatus = new System.Windows.Forms.TextBox();
            this.label_statusInfo = new System.Windows.Forms.Label();
            this.panel_jesdStatus = new System.Windows.Forms.Panel();
            this.textBox_jesdParamsHw = new System.Windows.Forms.TextBox();
            this.label_jesdStatus = new System.Windows.Forms.Label();
            this.panel_serialLineRate = new System.Windows.Forms.Panel();
            this.textBox_serialLineRate = new System.Windows.Forms.TextBox();
            this.label_serialLineRate = new System.Windows.Forms.Label();
            this.panel_linkStatus2 = new System.Windows.Forms.Panel();
            this.label_link2 = new System.Windows.Forms.Label();
            this.pictureBox_linkStatus2 = new System.Windows.Forms.PictureBox();
            this.vectorSelectionArray1 = new VectorSelectionArray();
            this.vectorSelectionArray2 = new VectorSelectionArray();
            this.checkBox_SobOut = new System.Windows.Forms.CheckBox();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.backgroundWorker2 = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker3 = new System.ComponentModel.BackgroundWorker();
            this.panel_jesdMode.SuspendLayout();
            this.panel_PlayControl.SuspendLayout();
            this.panel_linkStatus1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_linkStatus1)).BeginInit();
            this.panel_base.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel_jesdStatus.SuspendLayout();
            this.panel_serialLineRate.SuspendLayout();
            this.panel_linkStatus2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_linkStatus2)).BeginInit();
            this.SuspendLayout();
            // 
            // panel_jesdMode
            // 
            this.panel_jesdMode.Controls.Add(this.comboBox_jesdMode);
            this.panel_jesdMode.Controls.Add(this.label_jesdMode);
            this.panel_jesdMode.Location = new System.Drawing.Point(13, 8);
            this.panel_jesdMode.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.panel_jesdMode.Name = "panel_jesdMode";
            this.panel_jesdMode.Size = new System.Drawing.Size(345, 33);
            this.panel_jesdMode.TabIndex = 2;
            // 
            // comboBox_jesdMode
            // 
            this.comboBox_jesdMode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_jesdMode.DisplayMember = "Mode";
            this.comboBox_jesdMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_jesdMode.FormattingEnabled = true;
            this.comboBox_jesdMode.Location = new System.Drawing.Point(70, 6);
            this.comboBox_jesdMode.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.comboBox_jesdMode.Name = "comboBox_jesdMode";
            this.comboBox_jesdMode.Size = new System.Drawing.Size(271, 21);
            this.comboBox_jesdMode.TabIndex = 1;
            this.toolTip1.SetToolTip(this.comboBox_jesdMode, "Select the JESD204 link mode.\r\nList items are fitered based on Dual Link selection.");
            this.comboBox_jesdMode.ValueMember = "Mode";
            this.comboBox_jesdMode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_jesdMode_SelectionChangeCommitted);
            // 
            // label_jesdMode
            // 
            this.label_jesdMode.AutoSize = true;
            this.label_jesdMode.Location = new System.Drawing.Point(2, 10);
            this.label_jesdMode.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label_jesdMode.Name = "label_jesdMode";
            this.label_jesdMode.Size = new System.Drawing.Size(64, 13);
            this.label_jesdMode.TabIndex = 0;
            this.label_jesdMode.Text = "JESD Mode";
            // 
            // checkBox_dualLink
            // 
            this.checkBox_dualLink.AutoSize = true;
            this.checkBox_dualLink.Location = new System.Drawing.Point(3, 3);
            this.checkBox_dualLink.Name = "checkBox_dualLink";
            this.checkBox_dualLink.Size = new System.Drawing.Size(71, 17);
            this.checkBox_dualLink.TabIndex = 3;
            this.checkBox_dualLink.Text = "Dual Link";
            this.toolTip1.SetToolTip(this.checkBox_dualLink, "Selects single or dual link. Dual link selects two DAC for most JESD modes.");
            this.checkBox_dualLink.UseVisualStyleBackColor = true;
            this.checkBox_dualLink.CheckedChanged += new System.EventHandler(this.checkBox_dualLink_CheckedChanged);
            // 
            // panel_PlayControl
            // 
            this.panel_PlayControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_PlayControl.Controls.Add(this.button_stop);
            this.panel_PlayControl.Controls.Add(this.button_play);
            this.panel_PlayControl.Controls.Add(this.button_download);
            this.panel_PlayControl.Controls.Add(this.button_sync);
            this.panel_PlayControl.Location = new System.Drawing.Point(658, 172);
            this.panel_PlayControl.Name = "panel_PlayControl";
            this.panel_PlayControl.Size = new System.Drawing.Size(169, 36);
            this.panel_PlayControl.TabIndex = 7;
            // 
            // button_stop
            // 
            this.button_stop.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9172.Properties.Resources.stophs;
            this.button_stop.Location = new System.Drawing.Point(133, 3);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 3;
            this.toolTip1.SetToolTip(this.button_stop, "Stop playing vector. Link will remain up.");
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // button_play
            // 
            this.button_play.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9172.Properties.Resources.playhs;
            this.button_play.Location = new System.Drawing.Point(97, 3);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 2;
            this.toolTip1.SetToolTip(this.button_play, "Start playback of vector from memory.");
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            // 
            // button_download
            // 
            this.button_download.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9172.Properties.Resources.filldownhs;
            this.button_download.Location = new System.Drawing.Point(3, 3);
            this.button_download.Name = "button_download";
            this.button_download.Size = new System.Drawing.Size(30, 30);
            this.button_download.TabIndex = 0;
            this.toolTip1.SetToolTip(this.button_download, "Calculate and download selected vectors to IXNEBEX device.");
            this.button_download.UseVisualStyleBackColor = true;
            this.button_download.Click += new System.EventHandler(this.button_download_Click);
            // 
            // button_sync
            // 
            this.button_sync.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9172.Properties.Resources.refreshhs;
            this.button_sync.Location = new System.Drawing.Point(49, 3);
            this.button_sync.Name = "button_sync";
            this.button_sync.Size = new System.Drawing.Size(30, 30);
            this.button_sync.TabIndex = 1;
            this.toolTip1.SetToolTip(this.button_sync, "Select and lock IXNEBEX device PLL based on actual serial lane rate. Also resets TX serdes.");
            this.button_sync.UseVisualStyleBackColor = true;
            this.button_sync.Click += new System.EventHandler(this.button_sync_Click);
            // 
            // panel_linkStatus1
            // 
            this.panel_linkStatus1.Controls.Add(this.label_link1);
            this.panel_linkStatus1.Controls.Add(this.pictureBox_linkStatus1);
            this.panel_linkStatus1.Location = new System.Drawing.Point(225, 172);
            this.panel_linkStatus1.Name = "panel_linkStatus1";
            this.panel_linkStatus1.Size = new System.Drawing.Size(79, 32);
            this.panel_linkStatus1.TabIndex = 8;
            // 
            // label_link1
            // 
            this.label_link1.AutoSize = true;
            this.label_link1.Location = new System.Drawing.Point(4, 10);
            this.label_link1.Name = "label_link1";
            this.label_link1.Size = new System.Drawing.Size(36, 13);
            this.label_link1.TabIndex = 1;
            this.label_link1.Text = "Link 0";
            // 
            // pictureBox_linkStatus1
            // 
            this.pictureBox_linkStatus1.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9172.Properties.Resources.OK_24x24_72;
            this.pictureBox_linkStatus1.Location = new System.Drawing.Point(40, 5);
            this.pictureBox_linkStatus1.Name = "pictureBox_linkStatus1";
            this.pictureBox_linkStatus1.Size = new System.Drawing.Size(24, 24);
            this.pictureBox_linkStatus1.TabIndex = 0;
            this.pictureBox_linkStatus1.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox_linkStatus1, "Current sync status for link 1. ");
            // 
            // panel_base
            // 
            this.panel_base.Controls.Add(this.label_TriggerStatus);
            this.panel_base.Controls.Add(this.comboBox_SubclassTriggerOption);
            this.panel_base.Controls.Add(this.checkBox1);
            this.panel_base.Controls.Add(this.comboBox_Subclass);
            this.panel_base.Controls.Add(this.panel1);
            this.panel_base.Controls.Add(this.progressBar1);
            this.panel_base.Controls.Add(this.textBox_syncStatus);
            this.panel_base.Controls.Add(this.label_statusInfo);
            this.panel_base.Controls.Add(this.panel_jesdStatus);
            this.panel_base.Controls.Add(this.panel_serialLineRate);
            this.panel_base.Controls.Add(this.panel_linkStatus2);
            this.panel_base.Controls.Add(this.panel_linkStatus1);
            this.panel_base.Controls.Add(this.panel_PlayControl);
            this.panel_base.Controls.Add(this.vectorSelectionArray1);
            this.panel_base.Controls.Add(this.vectorSelectionArray2);
            this.panel_base.Controls.Add(this.panel_jesdMode);
            this.panel_base.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_base.Location = new System.Drawing.Point(0, 0);
            this.panel_base.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.panel_base.Name = "panel_base";
            this.panel_base.Size = new System.Drawing.Size(833, 237);
            this.panel_base.TabIndex = 2;
            // 
            // label_TriggerStatus
            // 
            this.label_TriggerStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label_TriggerStatus.Location = new System.Drawing.Point(591, 45);
            this.label_TriggerStatus.Name = "label_TriggerStatus";
            this.label_TriggerStatus.Size = new System.Drawing.Size(110, 20);
            this.label_TriggerStatus.TabIndex = 21;
            this.label_TriggerStatus.Text = "Trg'd Toggling";
            this.label_TriggerStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboBox_SubclassTriggerOption
            // 
            this.comboBox_SubclassTriggerOption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_SubclassTriggerOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_SubclassTriggerOption.FormattingEnabled = true;
            this.comboBox_SubclassTriggerOption.Location = new System.Drawing.Point(707, 44);
            this.comboBox_SubclassTriggerOption.Name = "comboBox_SubclassTriggerOption";
            this.comboBox_SubclassTriggerOption.Size = new System.Drawing.Size(120, 21);
            this.comboBox_SubclassTriggerOption.TabIndex = 20;
            this.toolTip1.SetToolTip(this.comboBox_SubclassTriggerOption, "Selects the subclass mode.\r\nSYSREF is sourced by eval board.");
            this.comboBox_SubclassTriggerOption.SelectionChangeCommitted += new System.EventHandler(this.comboBox_SubclassTriggerOption_SelectionChangeCommitted);
            // 
            // checkBox1
            // 
            this.checkBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(585, 190);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(70, 17);
            this.checkBox1.TabIndex = 19;
            this.checkBox1.Text = "Auto PLL";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // comboBox_Subclass
            // 
            this.comboBox_Subclass.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_Subclass.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Subclass.FormattingEnabled = true;
            this.comboBox_Subclass.Items.AddRange(new object[] {
            "Subclass 0",
            "Subclass 1",
            "Subclass 1 + Trig"});
            this.comboBox_Subclass.Location = new System.Drawing.Point(707, 44);
            this.comboBox_Subclass.Name = "comboBox_Subclass";
            this.comboBox_Subclass.Size = new System.Drawing.Size(120, 21);
            this.comboBox_Subclass.TabIndex = 18;
            this.toolTip1.SetToolTip(this.comboBox_Subclass, "Selects the subclass mode.\r\nSYSREF is sourced by eval board.");
            this.comboBox_Subclass.Visible = false;
            this.comboBox_Subclass.SelectionChangeCommitted += new System.EventHandler(this.comboBox1_SelectionChangeCommitted);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioButton_real);
            this.panel1.Controls.Add(this.checkBox_dualLink);
            this.panel1.Controls.Add(this.radioButton_complex);
            this.panel1.Location = new System.Drawing.Point(83, 44);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(274, 23);
            this.panel1.TabIndex = 17;
            // 
            // radioButton_real
            // 
            this.radioButton_real.AutoSize = true;
            this.radioButton_real.Location = new System.Drawing.Point(223, 2);
            this.radioButton_real.Name = "radioButton_real";
            this.radioButton_real.Size = new System.Drawing.Size(47, 17);
            this.radioButton_real.TabIndex = 0;
            this.radioButton_real.TabStop = true;
            this.radioButton_real.Text = "Real";
            this.toolTip1.SetToolTip(this.radioButton_real, "Real mode (1x-1x interpolation)");
            this.radioButton_real.UseVisualStyleBackColor = true;
            this.radioButton_real.CheckedChanged += new System.EventHandler(this.radioButton_real_CheckedChanged);
            // 
            // radioButton_complex
            // 
            this.radioButton_complex.AutoSize = true;
            this.radioButton_complex.Location = new System.Drawing.Point(149, 2);
            this.radioButton_complex.Name = "radioButton_complex";
            this.radioButton_complex.Size = new System.Drawing.Size(65, 17);
            this.radioButton_complex.TabIndex = 0;
            this.radioButton_complex.TabStop = true;
            this.radioButton_complex.Text = "Complex";
            this.toolTip1.SetToolTip(this.radioButton_complex, "Complex mode (non 1x-1x interpolation)");
            this.radioButton_complex.UseVisualStyleBackColor = true;
            this.radioButton_complex.CheckedChanged += new System.EventHandler(this.radioButton_complex_CheckedChanged);
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(440, 177);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(157, 11);
            this.progressBar1.TabIndex = 15;
            // 
            // textBox_syncStatus
            // 
            this.textBox_syncStatus.Location = new System.Drawing.Point(13, 210);
            this.textBox_syncStatus.Name = "textBox_syncStatus";
            this.textBox_syncStatus.ReadOnly = true;
            this.textBox_syncStatus.Size = new System.Drawing.Size(814, 20);
            this.textBox_syncStatus.TabIndex = 3;
            // 
            // label_statusInfo
            // 
            this.label_statusInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label_statusInfo.AutoSize = true;
            this.label_statusInfo.Location = new System.Drawing.Point(437, 191);
            this.label_statusInfo.Name = "label_statusInfo";
            this.label_statusInfo.Size = new System.Drawing.Size(120, 13);
            this.label_statusInfo.TabIndex = 14;
            this.label_statusInfo.Text = "control status messages";
            // 
            // panel_jesdStatus
            // 
            this.panel_jesdStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_jesdStatus.Controls.Add(this.textBox_jesdParamsHw);
            this.panel_jesdStatus.Controls.Add(this.label_jesdStatus);
            this.panel_jesdStatus.Location = new System.Drawing.Point(437, 8);
            this.panel_jesdStatus.Name = "panel_jesdStatus";
            this.panel_jesdStatus.Size = new System.Drawing.Size(393, 32);
            this.panel_jesdStatus.TabIndex = 11;
            // 
            // textBox_jesdParamsHw
            // 
            this.textBox_jesdParamsHw.AcceptsTab = true;
            this.textBox_jesdParamsHw.Location = new System.Drawing.Point(73, 6);
            this.textBox_jesdParamsHw.Name = "textBox_jesdParamsHw";
            this.textBox_jesdParamsHw.ReadOnly = true;
            this.textBox_jesdParamsHw.Size = new System.Drawing.Size(317, 20);
            this.textBox_jesdParamsHw.TabIndex = 2;
            this.toolTip1.SetToolTip(this.textBox_jesdParamsHw, "Displays current IXNEBEX device JESD204 parameter values.");
            // 
            // label_jesdStatus
            // 
            this.label_jesdStatus.AutoSize = true;
            this.label_jesdStatus.Location = new System.Drawing.Point(3, 9);
            this.label_jesdStatus.Name = "label_jesdStatus";
            this.label_jesdStatus.Size = new System.Drawing.Size(65, 13);
            this.label_jesdStatus.TabIndex = 0;
            this.label_jesdStatus.Text = "Link Params";
            // 
            // panel_serialLineRate
            // 
            this.panel_serialLineRate.Controls.Add(this.textBox_serialLineRate);
            this.panel_serialLineRate.Controls.Add(this.label_serialLineRate);
            this.panel_serialLineRate.Location = new System.Drawing.Point(13, 172);
            this.panel_serialLineRate.Name = "panel_serialLineRate";
            this.panel_serialLineRate.Size = new System.Drawing.Size(200, 32);
            this.panel_serialLineRate.TabIndex = 10;
            // 
            // textBox_serialLineRate
            // 
            this.textBox_serialLineRate.Location = new System.Drawing.Point(91, 6);
            this.textBox_serialLineRate.Name = "textBox_serialLineRate";
            this.textBox_serialLineRate.ReadOnly = true;
            this.textBox_serialLineRate.Size = new System.Drawing.Size(100, 20);
            this.textBox_serialLineRate.TabIndex = 1;
            this.toolTip1.SetToolTip(this.textBox_serialLineRate, "Serial line rate read by IXNEBEX device.");
            // 
            // label_serialLineRate
            // 
            this.label_serialLineRate.AutoSize = true;
            this.label_serialLineRate.Location = new System.Drawing.Point(3, 9);
            this.label_serialLineRate.Name = "label_serialLineRate";
            this.label_serialLineRate.Size = new System.Drawing.Size(85, 13);
            this.label_serialLineRate.TabIndex = 0;
            this.label_serialLineRate.Text = "Serial Line Rate:";
            // 
            // panel_linkStatus2
            // 
            this.panel_linkStatus2.Controls.Add(this.label_link2);
            this.panel_linkStatus2.Controls.Add(this.pictureBox_linkStatus2);
            this.panel_linkStatus2.Location = new System.Drawing.Point(309, 172);
            this.panel_linkStatus2.Name = "panel_linkStatus2";
            this.panel_linkStatus2.Size = new System.Drawing.Size(79, 32);
            this.panel_linkStatus2.TabIndex = 9;
            // 
            // label_link2
            // 
            this.label_link2.AutoSize = true;
            this.label_link2.Location = new System.Drawing.Point(4, 10);
            this.label_link2.Name = "label_link2";
            this.label_link2.Size = new System.Drawing.Size(36, 13);
            this.label_link2.TabIndex = 1;
            this.label_link2.Text = "Link 1";
            // 
            // pictureBox_linkStatus2
            // 
            this.pictureBox_linkStatus2.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9172.Properties.Resources.OK_24x24_72;
            this.pictureBox_linkStatus2.Location = new System.Drawing.Point(40, 5);
            this.pictureBox_linkStatus2.Name = "pictureBox_linkStatus2";
            this.pictureBox_linkStatus2.Size = new System.Drawing.Size(24, 24);
            this.pictureBox_linkStatus2.TabIndex = 0;
            this.pictureBox_linkStatus2.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox_linkStatus2, "Current sync status for link 2. ");
            // 
            // vectorSelectionArray1
            // 
            this.vectorSelectionArray1.AutoSize = true;
            this.vectorSelectionArray1.FirstChanChar = '0';
            this.vectorSelectionArray1.Location = new System.Drawing.Point(13, 64);
            this.vectorSelectionArray1.Margin = new System.Windows.Forms.Padding(2, 5, 2, 5);
            this.vectorSelectionArray1.Name = "vectorSelectionArray1";
            nullVector1.NumberFormat = DataVectorNumberFormat.Unknown;
            nullVector1.Resolution = 2147483647;
            nullVector1.SampleRate = double.NaN;
            nullVector1.SubIndex = "";
            nullVector2.NumberFormat = DataVectorNumberFormat.Unknown;
            nullVector2.Resolution = 2147483647;
            nullVector2.SampleRate = double.NaN;
            nullVector2.SubIndex = "";
            nullVector3.NumberFormat = DataVectorNumberFormat.Unknown;
            nullVector3.Resolution = 2147483647;
            nullVector3.SampleRate = double.NaN;
            nullVector3.SubIndex = "";
            this.vectorSelectionArray1.SelectedDataVectors = new IDataVector[] {
        nullVector1,
        nullVector2,
        nullVector3};
            this.vectorSelectionArray1.Size = new System.Drawing.Size(394, 105);
            this.vectorSelectionArray1.TabIndex = 0;
            this.vectorSelectionArray1.Title = "DAC 0";
            this.vectorSelectionArray1.VectorSelectionCount = 3;
            // 
            // vectorSelectionArray2
            // 
            this.vectorSelectionArray2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionArray2.AutoSize = true;
            this.vectorSelectionArray2.FirstChanChar = '3';
            this.vectorSelectionArray2.Location = new System.Drawing.Point(437, 64);
            this.vectorSelectionArray2.Margin = new System.Windows.Forms.Padding(2, 5, 2, 5);
            this.vectorSelectionArray2.Name = "vectorSelectionArray2";
            nullVector4.NumberFormat = DataVectorNumberFormat.Unknown;
            nullVector4.Resolution = 2147483647;
            nullVector4.SampleRate = double.NaN;
            nullVector4.SubIndex = "";
            nullVector5.NumberFormat = DataVectorNumberFormat.Unknown;
            nullVector5.Resolution = 2147483647;
            nullVector5.SampleRate = double.NaN;
            nullVector5.SubIndex = "";
            nullVector6.NumberFormat = DataVectorNumberFormat.Unknown;
            nullVector6.Resolution = 2147483647;
            nullVector6.SampleRate = double.NaN;
            nullVector6.SubIndex = "";
            this.vectorSelectionArray2.SelectedDataVectors = new IDataVector[] {
        nullVector4,
        nullVector5,
        nullVector6};
            this.vectorSelectionArray2.Size = new System.Drawing.Size(394, 105);
            this.vectorSelectionArray2.TabIndex = 1;
            this.vectorSelectionArray2.Title = "DAC 1";
            this.vectorSelectionArray2.VectorSelectionCount = 3;
            // 
            // checkBox_SobOut
            // 
            this.checkBox_SobOut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox_SobOut.AutoSize = true;
            this.checkBox_SobOut.Location = new System.Drawing.Point(437, 44);
            this.checkBox_SobOut.Name = "checkBox_SobOut";
            this.checkBox_SobOut.Size = new System.Drawing.Size(62, 17);
            this.checkBox_SobOut.TabIndex = 22;
            this.checkBox_SobOut.Text = "Trg Out";
            this.toolTip1.SetToolTip(this.checkBox_SobOut, "Enable Start of Buffer output trigger on SMA connector.");
            this.checkBox_SobOut.UseVisualStyleBackColor = true;
            this.checkBox_SobOut.CheckedChanged += new System.EventHandler(this.checkBox_SobOut_CheckedChanged);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // AD9172UserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.Controls.Add(this.checkBox_SobOut);
            this.Controls.Add(this.panel_base);
            this.Enabled = false;
            this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.Name = "AD9172UserControl";
            this.Size = new System.Drawing.Size(833, 237);
            this.Load += new System.EventHandler(this.EvalBoardDeviceUserControl_Load);
            this.panel_jesdMode.ResumeLayout(false);
            this.panel_jesdMode.PerformLayout();
            this.panel_PlayControl.ResumeLayout(false);
            this.panel_linkStatus1.ResumeLayout(false);
            this.panel_linkStatus1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_linkStatus1)).EndInit();
            this.panel_base.ResumeLayout(false);
            this.panel_base.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel_jesdStatus.ResumeLayout(false);
            this.panel_jesdStatus.PerformLayout();
            this.panel_serialLineRate.ResumeLayout(false);
            this.panel_serialLineRate.PerformLayout();
            this.panel_linkStatus2.ResumeLayout(false);
            this.panel_linkStatus2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_linkStatus2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panel_jesdMode;
        private System.Windows.Forms.ComboBox comboBox_jesdMode;
        private System.Windows.Forms.Label label_jesdMode;
        private VectorSelectionArray vectorSelectionArray2;
        private VectorSelectionArray vectorSelectionArray1;
        private System.Windows.Forms.CheckBox checkBox_dualLink;
        private System.Windows.Forms.Panel panel_PlayControl;
        private System.Windows.Forms.Button button_stop;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.Button button_sync;
        private System.Windows.Forms.Panel panel_linkStatus1;
        private System.Windows.Forms.PictureBox pictureBox_linkStatus1;
        private System.Windows.Forms.Panel panel_base;
        private System.Windows.Forms.Label label_link1;
        private System.Windows.Forms.Panel panel_linkStatus2;
        private System.Windows.Forms.Label label_link2;
        private System.Windows.Forms.PictureBox pictureBox_linkStatus2;
        private System.Windows.Forms.Panel panel_serialLineRate;
        private System.Windows.Forms.TextBox textBox_serialLineRate;
        private System.Windows.Forms.Label label_serialLineRate;
        private System.Windows.Forms.Panel panel_jesdStatus;
        private System.Windows.Forms.Label label_jesdStatus;
        private System.Windows.Forms.TextBox textBox_jesdParamsHw;
        private System.Windows.Forms.Label label_statusInfo;
        private System.Windows.Forms.TextBox textBox_syncStatus;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.BackgroundWorker backgroundWorker2;
        private System.ComponentModel.BackgroundWorker backgroundWorker3;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.RadioButton radioButton_real;
        private System.Windows.Forms.RadioButton radioButton_complex;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.ComboBox comboBox_SubclassTriggerOption;
        private System.Windows.Forms.Label label_TriggerStatus;
        private System.Windows.Forms.CheckBox checkBox_SobOut;
        private System.Windows.Forms.ComboBox comboBox_Subclass;
    }
}
