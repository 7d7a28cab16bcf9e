namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
    using System.Drawing;
    using System.Windows.Forms;
    using DortaTor.IXNEBEX.EvalBoard.AD9986.Properties;
    
    partial class AD9986UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private VectorSelectionArray vectorSelectionArray1;
        private VectorSelectionArray vectorSelectionArray2;
        private Panel panel_serialLineRate;
        private TextBox textBox_serialLineRate;
        private Label label_serialLineRate;
        private Panel panel_linkStatus1;
        private Label label_link1;
        private PictureBox pictureBox_linkStatus1;
        private Panel panel_linkStatus2;
        private Label label_link2;
        private PictureBox pictureBox_linkStatus2;
        private Panel panel1;
        private RadioButton radioButton_real;
        private CheckBox checkBox_dualLink;
        private RadioButton radioButton_complex;
        private Panel panel_PlayControl;
        private Button button_stop;
        private Button button_play;
        private Button button_download;
        private Button button_sync;
        private ProgressBar progressBar1;
        private Label label_statusInfo;
        private Panel panel_jesdStatus;
        private TextBox textBox_jesdParamsHw;
        private Label label_jesdStatus;
        private Panel panel_jesdMode;
        private ComboBox comboBox_jesdMode;
        private Label label_jesdMode;
        private Button button_getStatus;
        private Button button_init;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private RichTextBox textBox_bottomMsgBar;
        private Panel panel_main;
        private FlowLayoutPanel flowLayoutPanel1;
        private CheckBox checkBox_autoUpdate;
        private System.Windows.Forms.Timer timer1;
        private TextBox textBox_startByteAddress;
        private Label label_startAddress;
        private Button button_play2;
        private Button button_download2;
        private ToolTip toolTip1;
        private CheckBox checkBox_SkipInit;
        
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AD9986UserControl));
            DortaTor.Vector.Common.NullVector nullVector15 = new DortaTor.Vector.Common.NullVector();
            DortaTor.Vector.Common.NullVector nullVector16 = new DortaTor.Vector.Common.NullVector();
            DortaTor.Vector.Common.NullVector nullVector17 = new DortaTor.Vector.Common.NullVector();
            DortaTor.Vector.Common.NullVector nullVector18 = new DortaTor.Vector.Common.NullVector();
            DortaTor.Vector.Common.NullVector nullVector19 = new DortaTor.Vector.Common.NullVector();
            DortaTor.Vector.Common.NullVector nullVector20 = new DortaTor.Vector.Common.NullVector();
            DortaTor.Vector.Common.NullVector nullVector21 = new DortaTor.Vector.Common.NullVector();
            DortaTor.Vector.Common.NullVector nullVector22 = new DortaTor.Vector.Common.NullVector();
            this.panel_serialLineRate = new System.Windows.Forms.Panel();
            this.textBox_serialLineRate = new System.Windows.Forms.TextBox();
            this.label_serialLineRate = new System.Windows.Forms.Label();
            this.panel_linkStatus1 = new System.Windows.Forms.Panel();
            this.label_link1 = new System.Windows.Forms.Label();
            this.pictureBox_linkStatus1 = new System.Windows.Forms.PictureBox();
            this.panel_linkStatus2 = new System.Windows.Forms.Panel();
            this.label_link2 = new System.Windows.Forms.Label();
            this.pictureBox_linkStatus2 = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButton_real = new System.Windows.Forms.RadioButton();
            this.checkBox_dualLink = new System.Windows.Forms.CheckBox();
            this.radioButton_complex = new System.Windows.Forms.RadioButton();
            this.panel_PlayControl = new System.Windows.Forms.Panel();
            this.button_stop = new System.Windows.Forms.Button();
            this.button_play2 = new System.Windows.Forms.Button();
            this.button_download2 = new System.Windows.Forms.Button();
            this.button_sync = new System.Windows.Forms.Button();
            this.button_play = new System.Windows.Forms.Button();
            this.button_download = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label_statusInfo = new System.Windows.Forms.Label();
            this.panel_jesdStatus = new System.Windows.Forms.Panel();
            this.textBox_jesdParamsHw = new System.Windows.Forms.TextBox();
            this.label_jesdStatus = new System.Windows.Forms.Label();
            this.panel_jesdMode = new System.Windows.Forms.Panel();
            this.comboBox_jesdMode = new System.Windows.Forms.ComboBox();
            this.label_jesdMode = new System.Windows.Forms.Label();
            this.button_getStatus = new System.Windows.Forms.Button();
            this.button_init = new System.Windows.Forms.Button();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.textBox_bottomMsgBar = new System.Windows.Forms.RichTextBox();
            this.panel_main = new System.Windows.Forms.Panel();
            this.checkBox_SkipInit = new System.Windows.Forms.CheckBox();
            this.label_startAddress = new System.Windows.Forms.Label();
            this.checkBox_autoUpdate = new System.Windows.Forms.CheckBox();
            this.vectorSelectionArray1 = new DortaTor.IXNEBEX.EvalBoard.AD9986.VectorSelectionArray();
            this.vectorSelectionArray2 = new DortaTor.IXNEBEX.EvalBoard.AD9986.VectorSelectionArray();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.textBox_startByteAddress = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel_serialLineRate.SuspendLayout();
            this.panel_linkStatus1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_linkStatus1)).BeginInit();
            this.panel_linkStatus2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_linkStatus2)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel_PlayControl.SuspendLayout();
            this.panel_jesdStatus.SuspendLayout();
            this.panel_jesdMode.SuspendLayout();
            this.panel_main.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_serialLineRate
            // 
            this.panel_serialLineRate.Controls.Add(this.textBox_serialLineRate);
            this.panel_serialLineRate.Controls.Add(this.label_serialLineRate);
            this.panel_serialLineRate.Location = new System.Drawing.Point(5, 211);
            this.panel_serialLineRate.Name = "panel_serialLineRate";
            this.panel_serialLineRate.Size = new System.Drawing.Size(200, 32);
            this.panel_serialLineRate.TabIndex = 11;
            // 
            // textBox_serialLineRate
            // 
            this.textBox_serialLineRate.Location = new System.Drawing.Point(91, 6);
            this.textBox_serialLineRate.Name = "textBox_serialLineRate";
            this.textBox_serialLineRate.ReadOnly = true;
            this.textBox_serialLineRate.Size = new System.Drawing.Size(100, 20);
            this.textBox_serialLineRate.TabIndex = 1;
            this.toolTip1.SetToolTip(this.textBox_serialLineRate, "JESD204 serial lane rate reported by the FPGA on the IXNEBEX controller board.");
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
            // panel_linkStatus1
            // 
            this.panel_linkStatus1.Controls.Add(this.label_link1);
            this.panel_linkStatus1.Controls.Add(this.pictureBox_linkStatus1);
            this.panel_linkStatus1.Location = new System.Drawing.Point(211, 211);
            this.panel_linkStatus1.Name = "panel_linkStatus1";
            this.panel_linkStatus1.Size = new System.Drawing.Size(79, 32);
            this.panel_linkStatus1.TabIndex = 12;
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
            this.pictureBox_linkStatus1.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9986.Properties.Resources.OK_24x24_72;
            this.pictureBox_linkStatus1.Location = new System.Drawing.Point(40, 5);
            this.pictureBox_linkStatus1.Name = "pictureBox_linkStatus1";
            this.pictureBox_linkStatus1.Size = new System.Drawing.Size(24, 24);
            this.pictureBox_linkStatus1.TabIndex = 0;
            this.pictureBox_linkStatus1.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox_linkStatus1, "Sync status of link 0.");
            // 
            // panel_linkStatus2
            // 
            this.panel_linkStatus2.Controls.Add(this.label_link2);
            this.panel_linkStatus2.Controls.Add(this.pictureBox_linkStatus2);
            this.panel_linkStatus2.Location = new System.Drawing.Point(296, 211);
            this.panel_linkStatus2.Name = "panel_linkStatus2";
            this.panel_linkStatus2.Size = new System.Drawing.Size(79, 32);
            this.panel_linkStatus2.TabIndex = 13;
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
            this.pictureBox_linkStatus2.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9986.Properties.Resources.OK_24x24_72;
            this.pictureBox_linkStatus2.Location = new System.Drawing.Point(40, 5);
            this.pictureBox_linkStatus2.Name = "pictureBox_linkStatus2";
            this.pictureBox_linkStatus2.Size = new System.Drawing.Size(24, 24);
            this.pictureBox_linkStatus2.TabIndex = 0;
            this.pictureBox_linkStatus2.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox_linkStatus2, "Sync status of link 1.");
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioButton_real);
            this.panel1.Controls.Add(this.checkBox_dualLink);
            this.panel1.Controls.Add(this.radioButton_complex);
            this.panel1.Location = new System.Drawing.Point(82, 42);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(274, 23);
            this.panel1.TabIndex = 18;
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
            this.radioButton_real.UseVisualStyleBackColor = true;
            // 
            // checkBox_dualLink
            // 
            this.checkBox_dualLink.AutoSize = true;
            this.checkBox_dualLink.Location = new System.Drawing.Point(3, 3);
            this.checkBox_dualLink.Name = "checkBox_dualLink";
            this.checkBox_dualLink.Size = new System.Drawing.Size(71, 17);
            this.checkBox_dualLink.TabIndex = 3;
            this.checkBox_dualLink.Text = "Dual Link";
            this.checkBox_dualLink.UseVisualStyleBackColor = true;
            this.checkBox_dualLink.CheckedChanged += new System.EventHandler(this.checkBox_dualLink_CheckedChanged);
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
            this.radioButton_complex.UseVisualStyleBackColor = true;
            this.radioButton_complex.CheckedChanged += new System.EventHandler(this.radioButton_complex_or_real_CheckedChanged);
            // 
            // panel_PlayControl
            // 
            this.panel_PlayControl.Controls.Add(this.button_stop);
            this.panel_PlayControl.Controls.Add(this.button_play2);
            this.panel_PlayControl.Controls.Add(this.button_download2);
            this.panel_PlayControl.Controls.Add(this.button_sync);
            this.panel_PlayControl.Location = new System.Drawing.Point(649, 211);
            this.panel_PlayControl.Name = "panel_PlayControl";
            this.panel_PlayControl.Size = new System.Drawing.Size(169, 36);
            this.panel_PlayControl.TabIndex = 19;
            // 
            // button_stop
            // 
            this.button_stop.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9986.Properties.Resources.stophs;
            this.button_stop.Location = new System.Drawing.Point(133, 3);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 3;
            this.toolTip1.SetToolTip(this.button_stop, "Stop vector playback without stopping the JESD204 transmitter.");
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // button_play2
            // 
            this.button_play2.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9986.Properties.Resources.playhs;
            this.button_play2.Location = new System.Drawing.Point(97, 3);
            this.button_play2.Name = "button_play2";
            this.button_play2.Size = new System.Drawing.Size(30, 30);
            this.button_play2.TabIndex = 4;
            this.toolTip1.SetToolTip(this.button_play2, "Start playback of vectors.");
            this.button_play2.UseVisualStyleBackColor = true;
            this.button_play2.Click += new System.EventHandler(this.button_play2_Click);
            // 
            // button_download2
            // 
            this.button_download2.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9986.Properties.Resources.filldownhs;
            this.button_download2.Location = new System.Drawing.Point(3, 3);
            this.button_download2.Name = "button_download2";
            this.button_download2.Size = new System.Drawing.Size(30, 30);
            this.button_download2.TabIndex = 4;
            this.toolTip1.SetToolTip(this.button_download2, "Download the selected vectors to the IXNEBEX device.\r\nJESD204 link parameters will be" +
                    " accounted for prior to download.");
            this.button_download2.UseVisualStyleBackColor = true;
            this.button_download2.Click += new System.EventHandler(this.button_download_Click2);
            // 
            // button_sync
            // 
            this.button_sync.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9986.Properties.Resources.refreshhs;
            this.button_sync.Location = new System.Drawing.Point(49, 3);
            this.button_sync.Name = "button_sync";
            this.button_sync.Size = new System.Drawing.Size(30, 30);
            this.button_sync.TabIndex = 1;
            this.button_sync.UseVisualStyleBackColor = true;
            this.button_sync.Visible = false;
            this.button_sync.Click += new System.EventHandler(this.button_sync_Click);
            // 
            // button_play
            // 
            this.button_play.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9986.Properties.Resources.playhs;
            this.button_play.Location = new System.Drawing.Point(587, 240);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 2;
            this.toolTip1.SetToolTip(this.button_play, "Start playback of vectors.\r\nAn FPGA JESD Tx init will execute if link is down. " +
                    "\r\nControl+Click on this button will force a FPGA Tx init.");
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            // 
            // button_download
            // 
            this.button_download.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9986.Properties.Resources.filldownhs;
            this.button_download.Location = new System.Drawing.Point(551, 240);
            this.button_download.Name = "button_download";
            this.button_download.Size = new System.Drawing.Size(30, 30);
            this.button_download.TabIndex = 0;
            this.toolTip1.SetToolTip(this.button_download, "Download the selected vectors to the IXNEBEX device.\r\nJESD204 link parameters will be" +
                    " accounted for prior to download.");
            this.button_download.UseVisualStyleBackColor = true;
            this.button_download.Click += new System.EventHandler(this.button_download_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(422, 216);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(157, 11);
            this.progressBar1.TabIndex = 20;
            // 
            // label_statusInfo
            // 
            this.label_statusInfo.Location = new System.Drawing.Point(419, 231);
            this.label_statusInfo.Name = "label_statusInfo";
            this.label_statusInfo.Size = new System.Drawing.Size(221, 16);
            this.label_statusInfo.TabIndex = 21;
            // 
            // panel_jesdStatus
            // 
            this.panel_jesdStatus.Controls.Add(this.textBox_jesdParamsHw);
            this.panel_jesdStatus.Controls.Add(this.label_jesdStatus);
            this.panel_jesdStatus.Location = new System.Drawing.Point(425, 4);
            this.panel_jesdStatus.Name = "panel_jesdStatus";
            this.panel_jesdStatus.Size = new System.Drawing.Size(387, 32);
            this.panel_jesdStatus.TabIndex = 23;
            // 
            // textBox_jesdParamsHw
            // 
            this.textBox_jesdParamsHw.AcceptsTab = true;
            this.textBox_jesdParamsHw.Location = new System.Drawing.Point(73, 6);
            this.textBox_jesdParamsHw.Name = "textBox_jesdParamsHw";
            this.textBox_jesdParamsHw.ReadOnly = true;
            this.textBox_jesdParamsHw.Size = new System.Drawing.Size(314, 20);
            this.textBox_jesdParamsHw.TabIndex = 2;
            this.toolTip1.SetToolTip(this.textBox_jesdParamsHw, "JESD204 configuration of the FPGA.\r\nUpdated with \"Get Status\" button.");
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
            // panel_jesdMode
            // 
            this.panel_jesdMode.Controls.Add(this.comboBox_jesdMode);
            this.panel_jesdMode.Controls.Add(this.label_jesdMode);
            this.panel_jesdMode.Location = new System.Drawing.Point(11, 3);
            this.panel_jesdMode.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.panel_jesdMode.Name = "panel_jesdMode";
            this.panel_jesdMode.Size = new System.Drawing.Size(345, 33);
            this.panel_jesdMode.TabIndex = 24;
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
            this.toolTip1.SetToolTip(this.label_jesdMode, "JESD204 DAC mode based on current FPGA link parameters.");
            // 
            // button_getStatus
            // 
            this.button_getStatus.Location = new System.Drawing.Point(737, 39);
            this.button_getStatus.Name = "button_getStatus";
            this.button_getStatus.Size = new System.Drawing.Size(75, 23);
            this.button_getStatus.TabIndex = 25;
            this.button_getStatus.Text = "Get Status";
            this.toolTip1.SetToolTip(this.button_getStatus, "Reads the current JESD204 status info from the FPGA on the IXNEBEX controller board.");
            this.button_getStatus.Click += new System.EventHandler(this.button1_getStatus);
            // 
            // button_init
            // 
            this.button_init.Location = new System.Drawing.Point(425, 39);
            this.button_init.Name = "button_init";
            this.button_init.Size = new System.Drawing.Size(75, 23);
            this.button_init.TabIndex = 26;
            this.button_init.Text = "Init";
            this.toolTip1.SetToolTip(this.button_init, "Apply JESD204 mode configuration to FPGA.");
            this.button_init.UseVisualStyleBackColor = true;
            this.button_init.Click += new System.EventHandler(this.button_init_Click);
            // 
            // textBox_bottomMsgBar
            // 
            this.textBox_bottomMsgBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_bottomMsgBar.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox_bottomMsgBar.Location = new System.Drawing.Point(2, 250);
            this.textBox_bottomMsgBar.Multiline = false;
            this.textBox_bottomMsgBar.Name = "textBox_bottomMsgBar";
            this.textBox_bottomMsgBar.ReadOnly = true;
            this.textBox_bottomMsgBar.Size = new System.Drawing.Size(811, 22);
            this.textBox_bottomMsgBar.TabIndex = 29;
            this.textBox_bottomMsgBar.Text = "";
            // 
            // panel_main
            // 
            this.panel_main.Controls.Add(this.button_play);
            this.panel_main.Controls.Add(this.button_download);
            this.panel_main.Controls.Add(this.checkBox_SkipInit);
            this.panel_main.Controls.Add(this.label_startAddress);
            this.panel_main.Controls.Add(this.checkBox_autoUpdate);
            this.panel_main.Controls.Add(this.panel_jesdMode);
            this.panel_main.Controls.Add(this.textBox_bottomMsgBar);
            this.panel_main.Controls.Add(this.vectorSelectionArray1);
            this.panel_main.Controls.Add(this.vectorSelectionArray2);
            this.panel_main.Controls.Add(this.panel_serialLineRate);
            this.panel_main.Controls.Add(this.button_init);
            this.panel_main.Controls.Add(this.panel_linkStatus1);
            this.panel_main.Controls.Add(this.button_getStatus);
            this.panel_main.Controls.Add(this.panel_linkStatus2);
            this.panel_main.Controls.Add(this.panel1);
            this.panel_main.Controls.Add(this.panel_jesdStatus);
            this.panel_main.Controls.Add(this.panel_PlayControl);
            this.panel_main.Controls.Add(this.label_statusInfo);
            this.panel_main.Controls.Add(this.progressBar1);
            this.panel_main.Location = new System.Drawing.Point(3, 3);
            this.panel_main.Name = "panel_main";
            this.panel_main.Size = new System.Drawing.Size(816, 278);
            this.panel_main.TabIndex = 32;
            // 
            // checkBox_SkipInit
            // 
            this.checkBox_SkipInit.AutoSize = true;
            this.checkBox_SkipInit.Location = new System.Drawing.Point(652, 253);
            this.checkBox_SkipInit.Name = "checkBox_SkipInit";
            this.checkBox_SkipInit.Size = new System.Drawing.Size(78, 17);
            this.checkBox_SkipInit.TabIndex = 32;
            this.checkBox_SkipInit.Text = "Init hold-off";
            this.toolTip1.SetToolTip(this.checkBox_SkipInit, resources.GetString("checkBox_SkipInit.ToolTip"));
            this.checkBox_SkipInit.UseVisualStyleBackColor = true;
            this.checkBox_SkipInit.CheckedChanged += new System.EventHandler(this.checkBox_SkipInit_CheckedChanged);
            // 
            // label_startAddress
            // 
            this.label_startAddress.AutoSize = true;
            this.label_startAddress.Location = new System.Drawing.Point(527, 43);
            this.label_startAddress.Name = "label_startAddress";
            this.label_startAddress.Size = new System.Drawing.Size(54, 13);
            this.label_startAddress.TabIndex = 31;
            this.label_startAddress.Text = "Start Addr";
            // 
            // checkBox_autoUpdate
            // 
            this.checkBox_autoUpdate.AutoSize = true;
            this.checkBox_autoUpdate.Location = new System.Drawing.Point(646, 42);
            this.checkBox_autoUpdate.Name = "checkBox_autoUpdate";
            this.checkBox_autoUpdate.Size = new System.Drawing.Size(86, 17);
            this.checkBox_autoUpdate.TabIndex = 30;
            this.checkBox_autoUpdate.Text = "Auto Update";
            this.toolTip1.SetToolTip(this.checkBox_autoUpdate, "Automatically updates the JESD204 status every second if checked.");
            this.checkBox_autoUpdate.UseVisualStyleBackColor = true;
            this.checkBox_autoUpdate.CheckedChanged += new System.EventHandler(this.checkBox_autoUpdate_CheckedChanged);
            // 
            // vectorSelectionArray1
            // 
            this.vectorSelectionArray1.AutoSize = true;
            this.vectorSelectionArray1.FirstChanChar = '0';
            this.vectorSelectionArray1.Location = new System.Drawing.Point(5, 69);
            this.vectorSelectionArray1.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.vectorSelectionArray1.Name = "vectorSelectionArray1";
            this.vectorSelectionArray1.NumActiveChans = 4;
            nullVector15.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector15.Resolution = 2147483647;
            nullVector15.SampleRate = double.NaN;
            nullVector15.SubIndex = "";
            nullVector16.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector16.Resolution = 2147483647;
            nullVector16.SampleRate = double.NaN;
            nullVector16.SubIndex = "";
            nullVector17.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector17.Resolution = 2147483647;
            nullVector17.SampleRate = double.NaN;
            nullVector17.SubIndex = "";
            nullVector18.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector18.Resolution = 2147483647;
            nullVector18.SampleRate = double.NaN;
            nullVector18.SubIndex = "";
            this.vectorSelectionArray1.SelectedDataVectors = new DortaTor.Vector.Common.IDataVector[] {
        nullVector15,
        nullVector16,
        nullVector17,
        nullVector18};
            this.vectorSelectionArray1.Size = new System.Drawing.Size(394, 134);
            this.vectorSelectionArray1.TabIndex = 1;
            this.vectorSelectionArray1.Title = "Chans 0-3";
            this.vectorSelectionArray1.VectorSelectionCount = 4;
            // 
            // vectorSelectionArray2
            // 
            this.vectorSelectionArray2.AutoSize = true;
            this.vectorSelectionArray2.FirstChanChar = '4';
            this.vectorSelectionArray2.Location = new System.Drawing.Point(420, 69);
            this.vectorSelectionArray2.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.vectorSelectionArray2.Name = "vectorSelectionArray2";
            this.vectorSelectionArray2.NumActiveChans = 4;
            nullVector19.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector19.Resolution = 2147483647;
            nullVector19.SampleRate = double.NaN;
            nullVector19.SubIndex = "";
            nullVector20.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector20.Resolution = 2147483647;
            nullVector20.SampleRate = double.NaN;
            nullVector20.SubIndex = "";
            nullVector21.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector21.Resolution = 2147483647;
            nullVector21.SampleRate = double.NaN;
            nullVector21.SubIndex = "";
            nullVector22.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector22.Resolution = 2147483647;
            nullVector22.SampleRate = double.NaN;
            nullVector22.SubIndex = "";
            this.vectorSelectionArray2.SelectedDataVectors = new DortaTor.Vector.Common.IDataVector[] {
        nullVector19,
        nullVector20,
        nullVector21,
        nullVector22};
            this.vectorSelectionArray2.Size = new System.Drawing.Size(394, 134);
            this.vectorSelectionArray2.TabIndex = 2;
            this.vectorSelectionArray2.Title = "Chans 4-7";
            this.vectorSelectionArray2.VectorSelectionCount = 4;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.panel_main);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(825, 284);
            this.flowLayoutPanel1.TabIndex = 33;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // textBox_startByteAddress
            // 
            this.textBox_startByteAddress.Location = new System.Drawing.Point(588, 43);
            this.textBox_startByteAddress.Name = "textBox_startByteAddress";
            this.textBox_startByteAddress.Size = new System.Drawing.Size(55, 20);
            this.textBox_startByteAddress.TabIndex = 31;
            this.textBox_startByteAddress.Text = "00000000";
            this.textBox_startByteAddress.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // AD9986UserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.textBox_startByteAddress);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Enabled = false;
            this.MinimumSize = new System.Drawing.Size(825, 280);
            this.Name = "AD9986UserControl";
            this.Size = new System.Drawing.Size(825, 284);
            this.panel_serialLineRate.ResumeLayout(false);
            this.panel_serialLineRate.PerformLayout();
            this.panel_linkStatus1.ResumeLayout(false);
            this.panel_linkStatus1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_linkStatus1)).EndInit();
            this.panel_linkStatus2.ResumeLayout(false);
            this.panel_linkStatus2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_linkStatus2)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel_PlayControl.ResumeLayout(false);
            this.panel_jesdStatus.ResumeLayout(false);
            this.panel_jesdStatus.PerformLayout();
            this.panel_jesdMode.ResumeLayout(false);
            this.panel_jesdMode.PerformLayout();
            this.panel_main.ResumeLayout(false);
            this.panel_main.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
