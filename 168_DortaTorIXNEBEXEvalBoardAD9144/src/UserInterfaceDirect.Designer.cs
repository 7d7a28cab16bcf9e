using DortaTor.IXNEBEX.Interfaces;
namespace DortaTor.IXNEBEX.EvalBoard.AD9144
{
    partial class UserInterfaceDirect
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TextBox textBox_dcoFreq;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.GroupBox groupBox_dataPlayback;
        private System.Windows.Forms.Button button_stop;
        private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Timer timer_dcoDetect;
        private System.Windows.Forms.ToolTip toolTip_IQcombo;
        private System.Windows.Forms.ImageList imageList1;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_subclass_cfg;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel panel_subclass;
        private System.Windows.Forms.Panel panel_scrambling;
        private System.Windows.Forms.CheckBox checkBox_scr;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel_jesdMode;
        private System.Windows.Forms.ComboBox comboBox_jesdmode;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.PictureBox pictureBox_syncStatus;
        private System.Windows.Forms.Panel panel_k;
        private System.Windows.Forms.ComboBox comboBox_k;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.PictureBox pictureBox_syncStatus2;
        private System.Windows.Forms.Panel panel_links;
        private System.Windows.Forms.ComboBox comboBox_links;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CheckBox checkBox_EnableTx;
        private System.Windows.Forms.Button button_Resync;
        private System.Windows.Forms.CheckBox checkBox_sysref;
        private VectorSelectionArray vectorSelectionArray1;
        private System.Windows.Forms.Label label_staleVector;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserInterfaceDirect));
            this.groupBox_dataPlayback = new System.Windows.Forms.GroupBox();
            this.label_staleVector = new System.Windows.Forms.Label();
            this.checkBox_sysref = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel_jesdMode = new System.Windows.Forms.Panel();
            this.comboBox_jesdmode = new System.Windows.Forms.ComboBox();
            this.label22 = new System.Windows.Forms.Label();
            this.panel_links = new System.Windows.Forms.Panel();
            this.comboBox_links = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.panel_subclass = new System.Windows.Forms.Panel();
            this.numericEdit_subclass_cfg = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label5 = new System.Windows.Forms.Label();
            this.panel_scrambling = new System.Windows.Forms.Panel();
            this.checkBox_scr = new System.Windows.Forms.CheckBox();
            this.panel_k = new System.Windows.Forms.Panel();
            this.comboBox_k = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.checkBox_EnableTx = new System.Windows.Forms.CheckBox();
            this.pictureBox_syncStatus = new System.Windows.Forms.PictureBox();
            this.pictureBox_syncStatus2 = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.vectorSelectionArray1 = new DortaTor.IXNEBEX.EvalBoard.AD9144.VectorSelectionArray();
            this.label13 = new System.Windows.Forms.Label();
            this.textBox_dcoFreq = new System.Windows.Forms.TextBox();
            this.button_play = new System.Windows.Forms.Button();
            this.button_stop = new System.Windows.Forms.Button();
            this.button_Resync = new System.Windows.Forms.Button();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.button_download = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.toolTip_IQcombo = new System.Windows.Forms.ToolTip(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox_dataPlayback.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel_jesdMode.SuspendLayout();
            this.panel_links.SuspendLayout();
            this.panel_subclass.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_subclass_cfg)).BeginInit();
            this.panel_scrambling.SuspendLayout();
            this.panel_k.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_syncStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_syncStatus2)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_dataPlayback
            // 
            this.groupBox_dataPlayback.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_dataPlayback.Controls.Add(this.label_staleVector);
            this.groupBox_dataPlayback.Controls.Add(this.checkBox_sysref);
            this.groupBox_dataPlayback.Controls.Add(this.flowLayoutPanel1);
            this.groupBox_dataPlayback.Controls.Add(this.checkBox_EnableTx);
            this.groupBox_dataPlayback.Controls.Add(this.pictureBox_syncStatus);
            this.groupBox_dataPlayback.Controls.Add(this.pictureBox_syncStatus2);
            this.groupBox_dataPlayback.Controls.Add(this.label4);
            this.groupBox_dataPlayback.Controls.Add(this.label2);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionArray1);
            this.groupBox_dataPlayback.Controls.Add(this.label13);
            this.groupBox_dataPlayback.Controls.Add(this.textBox_dcoFreq);
            this.groupBox_dataPlayback.Controls.Add(this.button_play);
            this.groupBox_dataPlayback.Controls.Add(this.button_stop);
            this.groupBox_dataPlayback.Controls.Add(this.button_Resync);
            this.groupBox_dataPlayback.Controls.Add(this.progressBar_downloadProgress);
            this.groupBox_dataPlayback.Controls.Add(this.label9);
            this.groupBox_dataPlayback.Controls.Add(this.button_download);
            this.groupBox_dataPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_dataPlayback.Location = new System.Drawing.Point(3, 3);
            this.groupBox_dataPlayback.Name = "groupBox_dataPlayback";
            this.groupBox_dataPlayback.Size = new System.Drawing.Size(827, 226);
            this.groupBox_dataPlayback.TabIndex = 8;
            this.groupBox_dataPlayback.TabStop = false;
            this.groupBox_dataPlayback.Text = "Data Playback";
            // 
            // label_staleVector
            // 
            this.label_staleVector.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label_staleVector.Location = new System.Drawing.Point(671, 203);
            this.label_staleVector.Name = "label_staleVector";
            this.label_staleVector.Size = new System.Drawing.Size(10, 10);
            this.label_staleVector.TabIndex = 55;
            this.label_staleVector.Text = "*";
            this.label_staleVector.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolTip1.SetToolTip(this.label_staleVector, "Indicates that vector needs reprocessing due to change in configuration.");
            // 
            // checkBox_sysref
            // 
            this.checkBox_sysref.AutoSize = true;
            this.checkBox_sysref.Location = new System.Drawing.Point(247, 169);
            this.checkBox_sysref.Name = "checkBox_sysref";
            this.checkBox_sysref.Size = new System.Drawing.Size(68, 17);
            this.checkBox_sysref.TabIndex = 54;
            this.checkBox_sysref.Text = "SYSREF";
            this.checkBox_sysref.UseVisualStyleBackColor = true;
            this.checkBox_sysref.CheckedChanged += new System.EventHandler(this.checkBox_sysref_CheckedChanged);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.flowLayoutPanel1.Controls.Add(this.panel_jesdMode);
            this.flowLayoutPanel1.Controls.Add(this.panel_links);
            this.flowLayoutPanel1.Controls.Add(this.panel_subclass);
            this.flowLayoutPanel1.Controls.Add(this.panel_scrambling);
            this.flowLayoutPanel1.Controls.Add(this.panel_k);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(6, 128);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(820, 34);
            this.flowLayoutPanel1.TabIndex = 44;
            // 
            // panel_jesdMode
            // 
            this.panel_jesdMode.Controls.Add(this.comboBox_jesdmode);
            this.panel_jesdMode.Controls.Add(this.label22);
            this.panel_jesdMode.Location = new System.Drawing.Point(3, 3);
            this.panel_jesdMode.Name = "panel_jesdMode";
            this.panel_jesdMode.Size = new System.Drawing.Size(216, 26);
            this.panel_jesdMode.TabIndex = 21;
            // 
            // comboBox_jesdmode
            // 
            this.comboBox_jesdmode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_jesdmode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_jesdmode.FormattingEnabled = true;
            this.comboBox_jesdmode.Location = new System.Drawing.Point(76, 3);
            this.comboBox_jesdmode.Name = "comboBox_jesdmode";
            this.comboBox_jesdmode.Size = new System.Drawing.Size(137, 21);
            this.comboBox_jesdmode.TabIndex = 1;
            this.comboBox_jesdmode.DropDown += new System.EventHandler(this.comboBox_jesdmode_DropDown);
            this.comboBox_jesdmode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_jesdmode_SelectionChangeCommitted);
            this.comboBox_jesdmode.DropDownClosed += new System.EventHandler(this.comboBox_jesdmode_DropDownClosed);
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(3, 6);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(67, 13);
            this.label22.TabIndex = 0;
            this.label22.Text = "JESD Mode:";
            // 
            // panel_links
            // 
            this.panel_links.AutoSize = true;
            this.panel_links.Controls.Add(this.comboBox_links);
            this.panel_links.Controls.Add(this.label11);
            this.panel_links.Location = new System.Drawing.Point(225, 3);
            this.panel_links.Name = "panel_links";
            this.panel_links.Size = new System.Drawing.Size(108, 27);
            this.panel_links.TabIndex = 23;
            // 
            // comboBox_links
            // 
            this.comboBox_links.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_links.FormattingEnabled = true;
            this.comboBox_links.Items.AddRange(new object[] {
            "Single",
            "Dual"});
            this.comboBox_links.Location = new System.Drawing.Point(44, 3);
            this.comboBox_links.Name = "comboBox_links";
            this.comboBox_links.Size = new System.Drawing.Size(61, 21);
            this.comboBox_links.TabIndex = 2;
            this.comboBox_links.DropDown += new System.EventHandler(this.comboBox_links_DropDown);
            this.comboBox_links.SelectionChangeCommitted += new System.EventHandler(this.comboBox_links_SelectionChangeCommitted);
            this.comboBox_links.DropDownClosed += new System.EventHandler(this.comboBox_links_DropDownClosed);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(3, 7);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(35, 13);
            this.label11.TabIndex = 1;
            this.label11.Text = "Links:";
            // 
            // panel_subclass
            // 
            this.panel_subclass.AutoSize = true;
            this.panel_subclass.Controls.Add(this.numericEdit_subclass_cfg);
            this.panel_subclass.Controls.Add(this.label5);
            this.panel_subclass.Location = new System.Drawing.Point(339, 3);
            this.panel_subclass.Name = "panel_subclass";
            this.panel_subclass.Size = new System.Drawing.Size(105, 26);
            this.panel_subclass.TabIndex = 3;
            // 
            // numericEdit_subclass_cfg
            // 
            this.numericEdit_subclass_cfg.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(0, true);
            this.numericEdit_subclass_cfg.Location = new System.Drawing.Point(62, 3);
            this.numericEdit_subclass_cfg.Name = "numericEdit_subclass_cfg";
            this.numericEdit_subclass_cfg.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceValue;
            this.numericEdit_subclass_cfg.Range = new NationalInstruments.UI.Range(0, 2);
            this.numericEdit_subclass_cfg.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_subclass_cfg.TabIndex = 36;
            this.numericEdit_subclass_cfg.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_subclass_cfg_AfterChangeValue);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 7);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 13);
            this.label5.TabIndex = 35;
            this.label5.Text = "Subclass:";
            // 
            // panel_scrambling
            // 
            this.panel_scrambling.Controls.Add(this.checkBox_scr);
            this.panel_scrambling.Location = new System.Drawing.Point(450, 3);
            this.panel_scrambling.Name = "panel_scrambling";
            this.panel_scrambling.Size = new System.Drawing.Size(89, 26);
            this.panel_scrambling.TabIndex = 17;
            // 
            // checkBox_scr
            // 
            this.checkBox_scr.AutoSize = true;
            this.checkBox_scr.Location = new System.Drawing.Point(3, 5);
            this.checkBox_scr.Name = "checkBox_scr";
            this.checkBox_scr.Size = new System.Drawing.Size(78, 17);
            this.checkBox_scr.TabIndex = 32;
            this.checkBox_scr.Text = "Scrambling";
            this.checkBox_scr.UseVisualStyleBackColor = true;
            this.checkBox_scr.CheckedChanged += new System.EventHandler(this.checkBox_scr_CheckedChanged);
            // 
            // panel_k
            // 
            this.panel_k.Controls.Add(this.comboBox_k);
            this.panel_k.Controls.Add(this.label6);
            this.panel_k.Location = new System.Drawing.Point(545, 3);
            this.panel_k.Name = "panel_k";
            this.panel_k.Size = new System.Drawing.Size(67, 26);
            this.panel_k.TabIndex = 22;
            // 
            // comboBox_k
            // 
            this.comboBox_k.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_k.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_k.FormattingEnabled = true;
            this.comboBox_k.Items.AddRange(new object[] {
            "16",
            "32"});
            this.comboBox_k.Location = new System.Drawing.Point(26, 3);
            this.comboBox_k.Name = "comboBox_k";
            this.comboBox_k.Size = new System.Drawing.Size(38, 21);
            this.comboBox_k.TabIndex = 2;
            this.comboBox_k.DropDown += new System.EventHandler(this.comboBox_k_DropDown);
            this.comboBox_k.SelectionChangeCommitted += new System.EventHandler(this.comboBox_k_SelectionChangeCommitted);
            this.comboBox_k.DropDownClosed += new System.EventHandler(this.comboBox_k_DropDownClosed);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(3, 7);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(17, 13);
            this.label6.TabIndex = 1;
            this.label6.Text = "K:";
            // 
            // checkBox_EnableTx
            // 
            this.checkBox_EnableTx.AutoSize = true;
            this.checkBox_EnableTx.Location = new System.Drawing.Point(512, 198);
            this.checkBox_EnableTx.Name = "checkBox_EnableTx";
            this.checkBox_EnableTx.Size = new System.Drawing.Size(76, 17);
            this.checkBox_EnableTx.TabIndex = 53;
            this.checkBox_EnableTx.Text = "TX Enable";
            this.checkBox_EnableTx.CheckedChanged += new System.EventHandler(this.checkBox_EnableTx_CheckedChanged);
            // 
            // pictureBox_syncStatus
            // 
            this.pictureBox_syncStatus.Location = new System.Drawing.Point(318, 192);
            this.pictureBox_syncStatus.Name = "pictureBox_syncStatus";
            this.pictureBox_syncStatus.Size = new System.Drawing.Size(24, 24);
            this.pictureBox_syncStatus.TabIndex = 50;
            this.pictureBox_syncStatus.TabStop = false;
            // 
            // pictureBox_syncStatus2
            // 
            this.pictureBox_syncStatus2.Location = new System.Drawing.Point(348, 192);
            this.pictureBox_syncStatus2.Name = "pictureBox_syncStatus2";
            this.pictureBox_syncStatus2.Size = new System.Drawing.Size(24, 24);
            this.pictureBox_syncStatus2.TabIndex = 51;
            this.pictureBox_syncStatus2.TabStop = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(244, 198);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(72, 13);
            this.label4.TabIndex = 49;
            this.label4.Text = "SYNC Status:";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(756, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 13);
            this.label2.TabIndex = 47;
            this.label2.Text = "DC Offset";
            // 
            // vectorSelectionArray1
            // 
            this.vectorSelectionArray1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionArray1.AutoScroll = true;
            this.vectorSelectionArray1.Location = new System.Drawing.Point(6, 19);
            this.vectorSelectionArray1.Name = "vectorSelectionArray1";
            this.vectorSelectionArray1.Size = new System.Drawing.Size(805, 109);
            this.vectorSelectionArray1.TabIndex = 46;
            this.vectorSelectionArray1.VectorSelectionCount = 4;
            this.vectorSelectionArray1.VectorChangeCommitted += new System.EventHandler(this.vectorSelectionArray1_VectorChangeCommitted);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(10, 172);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(85, 13);
            this.label13.TabIndex = 29;
            this.label13.Text = "Serial Line Rate:";
            // 
            // textBox_dcoFreq
            // 
            this.textBox_dcoFreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_dcoFreq.Location = new System.Drawing.Point(101, 168);
            this.textBox_dcoFreq.Name = "textBox_dcoFreq";
            this.textBox_dcoFreq.ReadOnly = true;
            this.textBox_dcoFreq.Size = new System.Drawing.Size(133, 20);
            this.textBox_dcoFreq.TabIndex = 30;
            // 
            // button_play
            // 
            this.button_play.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_play.Enabled = false;
            this.button_play.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9144.Properties.Resources.playhs;
            this.button_play.Location = new System.Drawing.Point(721, 191);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 8;
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            // 
            // button_stop
            // 
            this.button_stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_stop.Enabled = false;
            this.button_stop.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9144.Properties.Resources.stophs;
            this.button_stop.Location = new System.Drawing.Point(793, 191);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 10;
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // button_Resync
            // 
            this.button_Resync.AutoSize = true;
            this.button_Resync.Location = new System.Drawing.Point(431, 195);
            this.button_Resync.Name = "button_Resync";
            this.button_Resync.Size = new System.Drawing.Size(75, 23);
            this.button_Resync.TabIndex = 52;
            this.button_Resync.Text = "Init PLL";
            this.button_Resync.UseVisualStyleBackColor = true;
            this.button_Resync.Click += new System.EventHandler(this.button_Resync_Click);
            // 
            // progressBar_downloadProgress
            // 
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(81, 195);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 10;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(8, 192);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(55, 26);
            this.label9.TabIndex = 9;
            this.label9.Text = "Download\r\nProgress:";
            // 
            // button_download
            // 
            this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_download.Enabled = false;
            this.button_download.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9144.Properties.Resources.FillDownHS;
            this.button_download.Location = new System.Drawing.Point(685, 191);
            this.button_download.Name = "button_download";
            this.button_download.Size = new System.Drawing.Size(30, 30);
            this.button_download.TabIndex = 7;
            this.button_download.UseVisualStyleBackColor = true;
            this.button_download.Click += new System.EventHandler(this.button_download_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox_dataPlayback);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(833, 234);
            this.panel1.TabIndex = 9;
            // 
            // timer_dcoDetect
            // 
            this.timer_dcoDetect.Interval = 500;
            this.timer_dcoDetect.Tick += new System.EventHandler(this.timer_dcoDetect_Tick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Download");
            // 
            // UserInterfaceDirect
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panel1);
            this.Enabled = false;
            this.Name = "UserInterfaceDirect";
            this.Size = new System.Drawing.Size(833, 234);
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panel_jesdMode.ResumeLayout(false);
            this.panel_jesdMode.PerformLayout();
            this.panel_links.ResumeLayout(false);
            this.panel_links.PerformLayout();
            this.panel_subclass.ResumeLayout(false);
            this.panel_subclass.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_subclass_cfg)).EndInit();
            this.panel_scrambling.ResumeLayout(false);
            this.panel_scrambling.PerformLayout();
            this.panel_k.ResumeLayout(false);
            this.panel_k.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_syncStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_syncStatus2)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
