namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1
{
    partial class UserInterfaceDirectIXNEBEX3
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserInterfaceDirectIXNEBEX3));
            this.groupBox_dataPlayback = new System.Windows.Forms.GroupBox();
            this.pictureBox_syncStatus = new System.Windows.Forms.PictureBox();
            this.pictureBox_syncStatus2 = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.vectorSelectionArray1 = new VectorSelectionArray();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel_reset = new System.Windows.Forms.Panel();
            this.checkBox_reset_Framer0 = new System.Windows.Forms.CheckBox();
            this.checkBox_reset_Framer1 = new System.Windows.Forms.CheckBox();
            this.label20 = new System.Windows.Forms.Label();
            this.panel_paging = new System.Windows.Forms.Panel();
            this.numericUpDown_paging = new System.Windows.Forms.NumericUpDown();
            this.label21 = new System.Windows.Forms.Label();
            this.panel_syncselect = new System.Windows.Forms.Panel();
            this.checkBox_sync_sel = new System.Windows.Forms.CheckBox();
            this.panel_internalsync = new System.Windows.Forms.Panel();
            this.checkBox_sync_int = new System.Windows.Forms.CheckBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.numericEdit_subclass_cfg = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label5 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.comboBox_jesdmode = new System.Windows.Forms.ComboBox();
            this.label22 = new System.Windows.Forms.Label();
            this.panel_jesd204_k = new System.Windows.Forms.Panel();
            this.comboBox_k = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.panel_ilasdelay = new System.Windows.Forms.Panel();
            this.numericEdit_ilas_delay = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label7 = new System.Windows.Forms.Label();
            this.panel_mfcounteroffset = new System.Windows.Forms.Panel();
            this.numericEdit_mfcntr_offset = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label8 = new System.Windows.Forms.Label();
            this.panel_kfilascfg = new System.Windows.Forms.Panel();
            this.numericEdit_kf_ilas_cfg = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label10 = new System.Windows.Forms.Label();
            this.panel19 = new System.Windows.Forms.Panel();
            this.checkBox_scr = new System.Windows.Forms.CheckBox();
            this.panel_invertlane = new System.Windows.Forms.Panel();
            this.checkBox_invert_lane0 = new System.Windows.Forms.CheckBox();
            this.checkBox_invert_lane1 = new System.Windows.Forms.CheckBox();
            this.checkBox_invert_lane2 = new System.Windows.Forms.CheckBox();
            this.checkBox_invert_lane3 = new System.Windows.Forms.CheckBox();
            this.checkBox_invert_lane4 = new System.Windows.Forms.CheckBox();
            this.checkBox_invert_lane5 = new System.Windows.Forms.CheckBox();
            this.checkBox_invert_lane6 = new System.Windows.Forms.CheckBox();
            this.checkBox_invert_lane7 = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.textBox_dcoFreq = new System.Windows.Forms.TextBox();
            this.button_play = new System.Windows.Forms.Button();
            this.button_stop = new System.Windows.Forms.Button();
            this.panel_slaveStatus = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBox_slaveStatus = new System.Windows.Forms.PictureBox();
            this.label_playModeCount = new System.Windows.Forms.Label();
            this.numericUpDown_playModeCount = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.comboBox_playMode = new System.Windows.Forms.ComboBox();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.button_download = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.timer_pollPlaybackDone = new System.Windows.Forms.Timer(this.components);
            this.toolTip_IQcombo = new System.Windows.Forms.ToolTip(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox_dataPlayback.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_syncStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_syncStatus2)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel_reset.SuspendLayout();
            this.panel_paging.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_paging)).BeginInit();
            this.panel_syncselect.SuspendLayout();
            this.panel_internalsync.SuspendLayout();
            this.panel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_subclass_cfg)).BeginInit();
            this.panel2.SuspendLayout();
            this.panel_jesd204_k.SuspendLayout();
            this.panel_ilasdelay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_ilas_delay)).BeginInit();
            this.panel_mfcounteroffset.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_mfcntr_offset)).BeginInit();
            this.panel_kfilascfg.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_kf_ilas_cfg)).BeginInit();
            this.panel19.SuspendLayout();
            this.panel_invertlane.SuspendLayout();
            this.panel_slaveStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_slaveStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_dataPlayback
            // 
            this.groupBox_dataPlayback.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_dataPlayback.Controls.Add(this.pictureBox_syncStatus);
            this.groupBox_dataPlayback.Controls.Add(this.pictureBox_syncStatus2);
            this.groupBox_dataPlayback.Controls.Add(this.label4);
            this.groupBox_dataPlayback.Controls.Add(this.label2);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionArray1);
            this.groupBox_dataPlayback.Controls.Add(this.flowLayoutPanel1);
            this.groupBox_dataPlayback.Controls.Add(this.label13);
            this.groupBox_dataPlayback.Controls.Add(this.textBox_dcoFreq);
            this.groupBox_dataPlayback.Controls.Add(this.button_play);
            this.groupBox_dataPlayback.Controls.Add(this.button_stop);
            this.groupBox_dataPlayback.Controls.Add(this.panel_slaveStatus);
            this.groupBox_dataPlayback.Controls.Add(this.label_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.label12);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_playMode);
            this.groupBox_dataPlayback.Controls.Add(this.progressBar_downloadProgress);
            this.groupBox_dataPlayback.Controls.Add(this.label9);
            this.groupBox_dataPlayback.Controls.Add(this.button_download);
            this.groupBox_dataPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_dataPlayback.Location = new System.Drawing.Point(3, 3);
            this.groupBox_dataPlayback.Name = "groupBox_dataPlayback";
            this.groupBox_dataPlayback.Size = new System.Drawing.Size(827, 299);
            this.groupBox_dataPlayback.TabIndex = 8;
            this.groupBox_dataPlayback.TabStop = false;
            this.groupBox_dataPlayback.Text = "Data Playback";
            // 
            // pictureBox_syncStatus
            // 
            this.pictureBox_syncStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureBox_syncStatus.Location = new System.Drawing.Point(316, 267);
            this.pictureBox_syncStatus.Name = "pictureBox_syncStatus";
            this.pictureBox_syncStatus.Size = new System.Drawing.Size(24, 24);
            this.pictureBox_syncStatus.TabIndex = 50;
            this.pictureBox_syncStatus.TabStop = false;
            // 
            // pictureBox_syncStatus2
            // 
            this.pictureBox_syncStatus2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureBox_syncStatus2.Location = new System.Drawing.Point(346, 267);
            this.pictureBox_syncStatus2.Name = "pictureBox_syncStatus2";
            this.pictureBox_syncStatus2.Size = new System.Drawing.Size(24, 24);
            this.pictureBox_syncStatus2.TabIndex = 51;
            this.pictureBox_syncStatus2.TabStop = false;
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(242, 272);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(72, 13);
            this.label4.TabIndex = 49;
            this.label4.Text = "SYNC Status:";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(766, 8);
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
            this.vectorSelectionArray1.Size = new System.Drawing.Size(815, 112);
            this.vectorSelectionArray1.TabIndex = 46;
            this.vectorSelectionArray1.VectorSelectionCount = 4;
            this.vectorSelectionArray1.VectorChangeCommitted += new System.EventHandler(this.vectorSelectionArray1_VectorChangeCommitted);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.panel_reset);
            this.flowLayoutPanel1.Controls.Add(this.panel_paging);
            this.flowLayoutPanel1.Controls.Add(this.panel_syncselect);
            this.flowLayoutPanel1.Controls.Add(this.panel_internalsync);
            this.flowLayoutPanel1.Controls.Add(this.panel5);
            this.flowLayoutPanel1.Controls.Add(this.panel2);
            this.flowLayoutPanel1.Controls.Add(this.panel_jesd204_k);
            this.flowLayoutPanel1.Controls.Add(this.panel_ilasdelay);
            this.flowLayoutPanel1.Controls.Add(this.panel_mfcounteroffset);
            this.flowLayoutPanel1.Controls.Add(this.panel_kfilascfg);
            this.flowLayoutPanel1.Controls.Add(this.panel19);
            this.flowLayoutPanel1.Controls.Add(this.panel_invertlane);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(6, 164);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(796, 96);
            this.flowLayoutPanel1.TabIndex = 44;
            this.flowLayoutPanel1.SizeChanged += new System.EventHandler(this.flowLayoutPanel1_SizeChanged);
            // 
            // panel_reset
            // 
            this.panel_reset.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_reset.Controls.Add(this.checkBox_reset_Framer0);
            this.panel_reset.Controls.Add(this.checkBox_reset_Framer1);
            this.panel_reset.Controls.Add(this.label20);
            this.panel_reset.Location = new System.Drawing.Point(3, 3);
            this.panel_reset.Name = "panel_reset";
            this.panel_reset.Size = new System.Drawing.Size(196, 26);
            this.panel_reset.TabIndex = 18;
            // 
            // checkBox_reset_Framer0
            // 
            this.checkBox_reset_Framer0.AutoSize = true;
            this.checkBox_reset_Framer0.Location = new System.Drawing.Point(121, 5);
            this.checkBox_reset_Framer0.Name = "checkBox_reset_Framer0";
            this.checkBox_reset_Framer0.Size = new System.Drawing.Size(67, 17);
            this.checkBox_reset_Framer0.TabIndex = 2;
            this.checkBox_reset_Framer0.Text = "Framer 0";
            this.checkBox_reset_Framer0.UseVisualStyleBackColor = true;
            this.checkBox_reset_Framer0.CheckedChanged += new System.EventHandler(this.checkBox_reset_Framer0_CheckedChanged);
            // 
            // checkBox_reset_Framer1
            // 
            this.checkBox_reset_Framer1.AutoSize = true;
            this.checkBox_reset_Framer1.Location = new System.Drawing.Point(47, 5);
            this.checkBox_reset_Framer1.Name = "checkBox_reset_Framer1";
            this.checkBox_reset_Framer1.Size = new System.Drawing.Size(67, 17);
            this.checkBox_reset_Framer1.TabIndex = 1;
            this.checkBox_reset_Framer1.Text = "Framer 1";
            this.checkBox_reset_Framer1.UseVisualStyleBackColor = true;
            this.checkBox_reset_Framer1.CheckedChanged += new System.EventHandler(this.checkBox_reset_Framer1_CheckedChanged);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(3, 6);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(38, 13);
            this.label20.TabIndex = 0;
            this.label20.Text = "Reset:";
            // 
            // panel_paging
            // 
            this.panel_paging.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_paging.Controls.Add(this.numericUpDown_paging);
            this.panel_paging.Controls.Add(this.label21);
            this.panel_paging.Location = new System.Drawing.Point(205, 3);
            this.panel_paging.Name = "panel_paging";
            this.panel_paging.Size = new System.Drawing.Size(103, 26);
            this.panel_paging.TabIndex = 19;
            // 
            // numericUpDown_paging
            // 
            this.numericUpDown_paging.Location = new System.Drawing.Point(52, 3);
            this.numericUpDown_paging.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_paging.Name = "numericUpDown_paging";
            this.numericUpDown_paging.Size = new System.Drawing.Size(43, 20);
            this.numericUpDown_paging.TabIndex = 1;
            this.numericUpDown_paging.ValueChanged += new System.EventHandler(this.numericUpDown_paging_ValueChanged);
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(3, 6);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(43, 13);
            this.label21.TabIndex = 0;
            this.label21.Text = "Paging:";
            // 
            // panel_syncselect
            // 
            this.panel_syncselect.Controls.Add(this.checkBox_sync_sel);
            this.panel_syncselect.Location = new System.Drawing.Point(314, 3);
            this.panel_syncselect.Name = "panel_syncselect";
            this.panel_syncselect.Size = new System.Drawing.Size(89, 26);
            this.panel_syncselect.TabIndex = 0;
            // 
            // checkBox_sync_sel
            // 
            this.checkBox_sync_sel.AutoSize = true;
            this.checkBox_sync_sel.Location = new System.Drawing.Point(3, 5);
            this.checkBox_sync_sel.Name = "checkBox_sync_sel";
            this.checkBox_sync_sel.Size = new System.Drawing.Size(83, 17);
            this.checkBox_sync_sel.TabIndex = 32;
            this.checkBox_sync_sel.Text = "Sync Select";
            this.checkBox_sync_sel.UseVisualStyleBackColor = true;
            this.checkBox_sync_sel.CheckedChanged += new System.EventHandler(this.checkBox_sync_sel_CheckedChanged);
            // 
            // panel_internalsync
            // 
            this.panel_internalsync.Controls.Add(this.checkBox_sync_int);
            this.panel_internalsync.Location = new System.Drawing.Point(409, 3);
            this.panel_internalsync.Name = "panel_internalsync";
            this.panel_internalsync.Size = new System.Drawing.Size(94, 26);
            this.panel_internalsync.TabIndex = 1;
            // 
            // checkBox_sync_int
            // 
            this.checkBox_sync_int.AutoSize = true;
            this.checkBox_sync_int.Location = new System.Drawing.Point(3, 5);
            this.checkBox_sync_int.Name = "checkBox_sync_int";
            this.checkBox_sync_int.Size = new System.Drawing.Size(88, 17);
            this.checkBox_sync_int.TabIndex = 31;
            this.checkBox_sync_int.Text = "Internal Sync";
            this.checkBox_sync_int.UseVisualStyleBackColor = true;
            this.checkBox_sync_int.CheckedChanged += new System.EventHandler(this.checkBox_sync_int_CheckedChanged);
            // 
            // panel5
            // 
            this.panel5.AutoSize = true;
            this.panel5.Controls.Add(this.numericEdit_subclass_cfg);
            this.panel5.Controls.Add(this.label5);
            this.panel5.Location = new System.Drawing.Point(509, 3);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(105, 26);
            this.panel5.TabIndex = 3;
            // 
            // numericEdit_subclass_cfg
            // 
            this.numericEdit_subclass_cfg.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(0, true);
            this.numericEdit_subclass_cfg.Location = new System.Drawing.Point(62, 3);
            this.numericEdit_subclass_cfg.Name = "numericEdit_subclass_cfg";
            this.numericEdit_subclass_cfg.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_subclass_cfg.Range = new NationalInstruments.UI.Range(0D, 2D);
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
            // panel2
            // 
            this.panel2.Controls.Add(this.comboBox_jesdmode);
            this.panel2.Controls.Add(this.label22);
            this.panel2.Location = new System.Drawing.Point(3, 35);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(216, 26);
            this.panel2.TabIndex = 21;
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
            this.comboBox_jesdmode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_jesdmode_SelectionChangeCommitted);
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
            // panel_jesd204_k
            // 
            this.panel_jesd204_k.Controls.Add(this.comboBox_k);
            this.panel_jesd204_k.Controls.Add(this.label6);
            this.panel_jesd204_k.Location = new System.Drawing.Point(225, 35);
            this.panel_jesd204_k.Name = "panel_jesd204_k";
            this.panel_jesd204_k.Size = new System.Drawing.Size(67, 26);
            this.panel_jesd204_k.TabIndex = 22;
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
            this.comboBox_k.SelectionChangeCommitted += new System.EventHandler(this.comboBox_k_SelectionChangeCommitted);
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
            // panel_ilasdelay
            // 
            this.panel_ilasdelay.AutoSize = true;
            this.panel_ilasdelay.Controls.Add(this.numericEdit_ilas_delay);
            this.panel_ilasdelay.Controls.Add(this.label7);
            this.panel_ilasdelay.Location = new System.Drawing.Point(298, 35);
            this.panel_ilasdelay.Name = "panel_ilasdelay";
            this.panel_ilasdelay.Size = new System.Drawing.Size(115, 26);
            this.panel_ilasdelay.TabIndex = 5;
            // 
            // numericEdit_ilas_delay
            // 
            this.numericEdit_ilas_delay.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(1, true);
            this.numericEdit_ilas_delay.Location = new System.Drawing.Point(72, 3);
            this.numericEdit_ilas_delay.Name = "numericEdit_ilas_delay";
            this.numericEdit_ilas_delay.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_ilas_delay.Range = new NationalInstruments.UI.Range(0D, 15D);
            this.numericEdit_ilas_delay.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_ilas_delay.TabIndex = 40;
            this.toolTip1.SetToolTip(this.numericEdit_ilas_delay, "Delays ILAS Start by 0 to 15 LMFC Periods");
            this.numericEdit_ilas_delay.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_ilas_delay_AfterChangeValue);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(3, 7);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(63, 13);
            this.label7.TabIndex = 39;
            this.label7.Text = "ILAS Delay:";
            // 
            // panel_mfcounteroffset
            // 
            this.panel_mfcounteroffset.AutoSize = true;
            this.panel_mfcounteroffset.Controls.Add(this.numericEdit_mfcntr_offset);
            this.panel_mfcounteroffset.Controls.Add(this.label8);
            this.panel_mfcounteroffset.Location = new System.Drawing.Point(419, 35);
            this.panel_mfcounteroffset.Name = "panel_mfcounteroffset";
            this.panel_mfcounteroffset.Size = new System.Drawing.Size(148, 26);
            this.panel_mfcounteroffset.TabIndex = 6;
            // 
            // numericEdit_mfcntr_offset
            // 
            this.numericEdit_mfcntr_offset.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(2, true);
            this.numericEdit_mfcntr_offset.Location = new System.Drawing.Point(105, 3);
            this.numericEdit_mfcntr_offset.Name = "numericEdit_mfcntr_offset";
            this.numericEdit_mfcntr_offset.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_mfcntr_offset.Range = new NationalInstruments.UI.Range(0D, 31D);
            this.numericEdit_mfcntr_offset.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_mfcntr_offset.TabIndex = 42;
            this.toolTip1.SetToolTip(this.numericEdit_mfcntr_offset, "Sysref resets the LMFC counters to the LMFC offset value");
            this.numericEdit_mfcntr_offset.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_mfcntr_offset_AfterChangeValue);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(3, 7);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(96, 13);
            this.label8.TabIndex = 41;
            this.label8.Text = "MF Counter Offset:";
            // 
            // panel_kfilascfg
            // 
            this.panel_kfilascfg.AutoSize = true;
            this.panel_kfilascfg.Controls.Add(this.numericEdit_kf_ilas_cfg);
            this.panel_kfilascfg.Controls.Add(this.label10);
            this.panel_kfilascfg.Location = new System.Drawing.Point(573, 35);
            this.panel_kfilascfg.Name = "panel_kfilascfg";
            this.panel_kfilascfg.Size = new System.Drawing.Size(125, 26);
            this.panel_kfilascfg.TabIndex = 8;
            // 
            // numericEdit_kf_ilas_cfg
            // 
            this.numericEdit_kf_ilas_cfg.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(2, true);
            this.numericEdit_kf_ilas_cfg.Location = new System.Drawing.Point(82, 3);
            this.numericEdit_kf_ilas_cfg.Name = "numericEdit_kf_ilas_cfg";
            this.numericEdit_kf_ilas_cfg.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_kf_ilas_cfg.Range = new NationalInstruments.UI.Range(0D, 255D);
            this.numericEdit_kf_ilas_cfg.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_kf_ilas_cfg.TabIndex = 42;
            this.toolTip1.SetToolTip(this.numericEdit_kf_ilas_cfg, "# of multiframes to transmit during initialization sequence = 4*(kf_ilas_cfg+1).");
            this.numericEdit_kf_ilas_cfg.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_kf_ilas_cfg_AfterChangeValue);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(3, 7);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(73, 13);
            this.label10.TabIndex = 41;
            this.label10.Text = "KF ILAS CFG:";
            // 
            // panel19
            // 
            this.panel19.Controls.Add(this.checkBox_scr);
            this.panel19.Location = new System.Drawing.Point(704, 35);
            this.panel19.Name = "panel19";
            this.panel19.Size = new System.Drawing.Size(89, 26);
            this.panel19.TabIndex = 17;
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
            // panel_invertlane
            // 
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane0);
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane1);
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane2);
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane3);
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane4);
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane5);
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane6);
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane7);
            this.panel_invertlane.Controls.Add(this.label1);
            this.panel_invertlane.Location = new System.Drawing.Point(3, 67);
            this.panel_invertlane.Name = "panel_invertlane";
            this.panel_invertlane.Size = new System.Drawing.Size(378, 26);
            this.panel_invertlane.TabIndex = 20;
            // 
            // checkBox_invert_lane0
            // 
            this.checkBox_invert_lane0.AutoSize = true;
            this.checkBox_invert_lane0.Location = new System.Drawing.Point(336, 3);
            this.checkBox_invert_lane0.Name = "checkBox_invert_lane0";
            this.checkBox_invert_lane0.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane0.TabIndex = 8;
            this.checkBox_invert_lane0.Tag = "0";
            this.checkBox_invert_lane0.Text = "0";
            this.checkBox_invert_lane0.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane0.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // checkBox_invert_lane1
            // 
            this.checkBox_invert_lane1.AutoSize = true;
            this.checkBox_invert_lane1.Location = new System.Drawing.Point(298, 3);
            this.checkBox_invert_lane1.Name = "checkBox_invert_lane1";
            this.checkBox_invert_lane1.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane1.TabIndex = 7;
            this.checkBox_invert_lane1.Tag = "1";
            this.checkBox_invert_lane1.Text = "1";
            this.checkBox_invert_lane1.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane1.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // checkBox_invert_lane2
            // 
            this.checkBox_invert_lane2.AutoSize = true;
            this.checkBox_invert_lane2.Location = new System.Drawing.Point(260, 3);
            this.checkBox_invert_lane2.Name = "checkBox_invert_lane2";
            this.checkBox_invert_lane2.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane2.TabIndex = 6;
            this.checkBox_invert_lane2.Tag = "2";
            this.checkBox_invert_lane2.Text = "2";
            this.checkBox_invert_lane2.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane2.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // checkBox_invert_lane3
            // 
            this.checkBox_invert_lane3.AutoSize = true;
            this.checkBox_invert_lane3.Location = new System.Drawing.Point(222, 3);
            this.checkBox_invert_lane3.Name = "checkBox_invert_lane3";
            this.checkBox_invert_lane3.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane3.TabIndex = 5;
            this.checkBox_invert_lane3.Tag = "3";
            this.checkBox_invert_lane3.Text = "3";
            this.checkBox_invert_lane3.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane3.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // checkBox_invert_lane4
            // 
            this.checkBox_invert_lane4.AutoSize = true;
            this.checkBox_invert_lane4.Location = new System.Drawing.Point(184, 3);
            this.checkBox_invert_lane4.Name = "checkBox_invert_lane4";
            this.checkBox_invert_lane4.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane4.TabIndex = 4;
            this.checkBox_invert_lane4.Tag = "4";
            this.checkBox_invert_lane4.Text = "4";
            this.checkBox_invert_lane4.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane4.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // checkBox_invert_lane5
            // 
            this.checkBox_invert_lane5.AutoSize = true;
            this.checkBox_invert_lane5.Location = new System.Drawing.Point(146, 3);
            this.checkBox_invert_lane5.Name = "checkBox_invert_lane5";
            this.checkBox_invert_lane5.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane5.TabIndex = 3;
            this.checkBox_invert_lane5.Tag = "5";
            this.checkBox_invert_lane5.Text = "5";
            this.checkBox_invert_lane5.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane5.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // checkBox_invert_lane6
            // 
            this.checkBox_invert_lane6.AutoSize = true;
            this.checkBox_invert_lane6.Location = new System.Drawing.Point(108, 3);
            this.checkBox_invert_lane6.Name = "checkBox_invert_lane6";
            this.checkBox_invert_lane6.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane6.TabIndex = 2;
            this.checkBox_invert_lane6.Tag = "6";
            this.checkBox_invert_lane6.Text = "6";
            this.checkBox_invert_lane6.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane6.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // checkBox_invert_lane7
            // 
            this.checkBox_invert_lane7.AutoSize = true;
            this.checkBox_invert_lane7.Location = new System.Drawing.Point(73, 3);
            this.checkBox_invert_lane7.Name = "checkBox_invert_lane7";
            this.checkBox_invert_lane7.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane7.TabIndex = 1;
            this.checkBox_invert_lane7.Tag = "7";
            this.checkBox_invert_lane7.Text = "7";
            this.checkBox_invert_lane7.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane7.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Invert Lane:";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(5, 140);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(85, 13);
            this.label13.TabIndex = 29;
            this.label13.Text = "Serial Line Rate:";
            // 
            // textBox_dcoFreq
            // 
            this.textBox_dcoFreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_dcoFreq.Location = new System.Drawing.Point(96, 137);
            this.textBox_dcoFreq.Name = "textBox_dcoFreq";
            this.textBox_dcoFreq.ReadOnly = true;
            this.textBox_dcoFreq.Size = new System.Drawing.Size(133, 20);
            this.textBox_dcoFreq.TabIndex = 30;
            this.textBox_dcoFreq.TextChanged += new System.EventHandler(this.textBox_dcoFreq_TextChanged);
            // 
            // button_play
            // 
            this.button_play.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_play.Enabled = false;
            this.button_play.Image = global::DortaTor.IXNEBEX.EvalBoard.JESD204B1.Properties.Resources.playhs;
            this.button_play.Location = new System.Drawing.Point(719, 263);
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
            this.button_stop.Image = global::DortaTor.IXNEBEX.EvalBoard.JESD204B1.Properties.Resources.stophs;
            this.button_stop.Location = new System.Drawing.Point(791, 263);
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
            this.panel_slaveStatus.Location = new System.Drawing.Point(719, 263);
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
            // label_playModeCount
            // 
            this.label_playModeCount.AutoSize = true;
            this.label_playModeCount.Enabled = false;
            this.label_playModeCount.Location = new System.Drawing.Point(501, 140);
            this.label_playModeCount.Name = "label_playModeCount";
            this.label_playModeCount.Size = new System.Drawing.Size(38, 13);
            this.label_playModeCount.TabIndex = 14;
            this.label_playModeCount.Text = "Count:";
            // 
            // numericUpDown_playModeCount
            // 
            this.numericUpDown_playModeCount.Enabled = false;
            this.numericUpDown_playModeCount.Location = new System.Drawing.Point(545, 138);
            this.numericUpDown_playModeCount.Maximum = new decimal(new int[] {
            0,
            1,
            0,
            0});
            this.numericUpDown_playModeCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_playModeCount.Name = "numericUpDown_playModeCount";
            this.numericUpDown_playModeCount.Size = new System.Drawing.Size(117, 20);
            this.numericUpDown_playModeCount.TabIndex = 3;
            this.numericUpDown_playModeCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_playModeCount.ThousandsSeparator = true;
            this.numericUpDown_playModeCount.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_playModeCount.ValueChanged += new System.EventHandler(this.numericUpDown_playModeCount_ValueChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(315, 140);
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
            this.comboBox_playMode.Location = new System.Drawing.Point(399, 137);
            this.comboBox_playMode.Name = "comboBox_playMode";
            this.comboBox_playMode.Size = new System.Drawing.Size(96, 21);
            this.comboBox_playMode.TabIndex = 2;
            this.comboBox_playMode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_playMode_SelectionChangeCommitted);
            // 
            // progressBar_downloadProgress
            // 
            this.progressBar_downloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(90, 268);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 10;
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 267);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(55, 26);
            this.label9.TabIndex = 9;
            this.label9.Text = "Download\r\nProgress:";
            // 
            // button_download
            // 
            this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_download.Enabled = false;
            this.button_download.Image = global::DortaTor.IXNEBEX.EvalBoard.JESD204B1.Properties.Resources.FillDownHS;
            this.button_download.Location = new System.Drawing.Point(683, 263);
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
            this.panel1.Size = new System.Drawing.Size(833, 305);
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
            // UserInterfaceDirectIXNEBEX3
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panel1);
            this.MinimumSize = new System.Drawing.Size(509, 250);
            this.Name = "UserInterfaceDirectIXNEBEX3";
            this.Size = new System.Drawing.Size(833, 305);
            this.Load += new System.EventHandler(this.GenericUserInterface_Load);
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_syncStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_syncStatus2)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panel_reset.ResumeLayout(false);
            this.panel_reset.PerformLayout();
            this.panel_paging.ResumeLayout(false);
            this.panel_paging.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_paging)).EndInit();
            this.panel_syncselect.ResumeLayout(false);
            this.panel_syncselect.PerformLayout();
            this.panel_internalsync.ResumeLayout(false);
            this.panel_internalsync.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_subclass_cfg)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel_jesd204_k.ResumeLayout(false);
            this.panel_jesd204_k.PerformLayout();
            this.panel_ilasdelay.ResumeLayout(false);
            this.panel_ilasdelay.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_ilas_delay)).EndInit();
            this.panel_mfcounteroffset.ResumeLayout(false);
            this.panel_mfcounteroffset.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_mfcntr_offset)).EndInit();
            this.panel_kfilascfg.ResumeLayout(false);
            this.panel_kfilascfg.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_kf_ilas_cfg)).EndInit();
            this.panel19.ResumeLayout(false);
            this.panel19.PerformLayout();
            this.panel_invertlane.ResumeLayout(false);
            this.panel_invertlane.PerformLayout();
            this.panel_slaveStatus.ResumeLayout(false);
            this.panel_slaveStatus.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_slaveStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TextBox textBox_dcoFreq;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.GroupBox groupBox_dataPlayback;
        private System.Windows.Forms.Button button_stop;
        private System.Windows.Forms.Label label_playModeCount;
        private System.Windows.Forms.NumericUpDown numericUpDown_playModeCount;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox comboBox_playMode;
        private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Timer timer_dcoDetect;
        private System.Windows.Forms.Timer timer_pollPlaybackDone;
        private System.Windows.Forms.ToolTip toolTip_IQcombo;
        private System.Windows.Forms.PictureBox pictureBox_slaveStatus;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel panel_slaveStatus;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox checkBox_sync_sel;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_subclass_cfg;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel panel_syncselect;
        private System.Windows.Forms.Panel panel_internalsync;
        private System.Windows.Forms.CheckBox checkBox_sync_int;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Panel panel19;
        private System.Windows.Forms.CheckBox checkBox_scr;
        private System.Windows.Forms.Panel panel_reset;
        private System.Windows.Forms.CheckBox checkBox_reset_Framer0;
        private System.Windows.Forms.CheckBox checkBox_reset_Framer1;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Panel panel_paging;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.ToolTip toolTip1;
        private VectorSelectionArray vectorSelectionArray1;
        private System.Windows.Forms.NumericUpDown numericUpDown_paging;
        private System.Windows.Forms.Panel panel_ilasdelay;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_ilas_delay;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel panel_mfcounteroffset;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_mfcntr_offset;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel panel_kfilascfg;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_kf_ilas_cfg;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Panel panel_invertlane;
        private System.Windows.Forms.CheckBox checkBox_invert_lane0;
        private System.Windows.Forms.CheckBox checkBox_invert_lane1;
        private System.Windows.Forms.CheckBox checkBox_invert_lane2;
        private System.Windows.Forms.CheckBox checkBox_invert_lane3;
        private System.Windows.Forms.CheckBox checkBox_invert_lane4;
        private System.Windows.Forms.CheckBox checkBox_invert_lane5;
        private System.Windows.Forms.CheckBox checkBox_invert_lane6;
        private System.Windows.Forms.CheckBox checkBox_invert_lane7;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ComboBox comboBox_jesdmode;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.PictureBox pictureBox_syncStatus;
        private System.Windows.Forms.Panel panel_jesd204_k;
        private System.Windows.Forms.ComboBox comboBox_k;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.PictureBox pictureBox_syncStatus2;
    }
}
