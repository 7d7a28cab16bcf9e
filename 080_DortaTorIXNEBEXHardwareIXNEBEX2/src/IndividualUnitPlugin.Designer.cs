namespace DortaTor.IXNEBEX.Hardware.IXNEBEX2
{
    partial class IndividualUnitPlugin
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.button_viewMemory = new System.Windows.Forms.Button();
            this.label_multiDPGsync = new System.Windows.Forms.Label();
            this.comboBox_multiBoardSync = new System.Windows.Forms.ComboBox();
            this.checkBox_hideDisconnected = new System.Windows.Forms.CheckBox();
            this.button_advancedDebug = new System.Windows.Forms.Button();
            this.pictureBox_blinkLED = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBox_evalBoard = new System.Windows.Forms.ComboBox();
            this.progressBar_configuration = new System.Windows.Forms.ProgressBar();
            this.label_configVersion = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.comboBox_portConfiguration = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel_footer = new System.Windows.Forms.Panel();
            this.pictureBox_showHide = new System.Windows.Forms.PictureBox();
            this.toolTip_general = new System.Windows.Forms.ToolTip(this.components);
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.groupBox1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_blinkLED)).BeginInit();
            this.panel_footer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_showHide)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox1.Controls.Add(this.splitContainer1);
            this.groupBox1.Controls.Add(this.panel_footer);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.helpProvider1.SetHelpKeyword(this.groupBox1, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Configuring_a_IXNEBEX2.htm");
            this.helpProvider1.SetHelpNavigator(this.groupBox1, System.Windows.Forms.HelpNavigator.Topic);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.helpProvider1.SetShowHelp(this.groupBox1, true);
            this.groupBox1.Size = new System.Drawing.Size(478, 212);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "IXNEBEX2 Board #";
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(3, 16);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.button_viewMemory);
            this.splitContainer1.Panel1.Controls.Add(this.label_multiDPGsync);
            this.splitContainer1.Panel1.Controls.Add(this.comboBox_multiBoardSync);
            this.splitContainer1.Panel1.Controls.Add(this.checkBox_hideDisconnected);
            this.splitContainer1.Panel1.Controls.Add(this.button_advancedDebug);
            this.splitContainer1.Panel1.Controls.Add(this.pictureBox_blinkLED);
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.comboBox_evalBoard);
            this.splitContainer1.Panel1.Controls.Add(this.progressBar_configuration);
            this.splitContainer1.Panel1.Controls.Add(this.label_configVersion);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Controls.Add(this.label11);
            this.splitContainer1.Panel1.Controls.Add(this.comboBox_portConfiguration);
            this.splitContainer1.Panel1.Controls.Add(this.label10);
            this.splitContainer1.Panel1MinSize = 246;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Panel2.Resize += new System.EventHandler(this.splitContainer1_Panel2_Resize);
            this.splitContainer1.Size = new System.Drawing.Size(472, 176);
            this.splitContainer1.SplitterDistance = 246;
            this.splitContainer1.SplitterWidth = 3;
            this.splitContainer1.TabIndex = 16;
            // 
            // button_viewMemory
            // 
            this.button_viewMemory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_viewMemory.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_viewMemory.Location = new System.Drawing.Point(155, 147);
            this.button_viewMemory.Name = "button_viewMemory";
            this.button_viewMemory.Size = new System.Drawing.Size(85, 23);
            this.button_viewMemory.TabIndex = 32;
            this.button_viewMemory.Text = "View Memory";
            this.button_viewMemory.UseVisualStyleBackColor = true;
            this.button_viewMemory.Visible = false;
            this.button_viewMemory.Click += new System.EventHandler(this.button_viewMemory_Click);
            // 
            // label_multiDPGsync
            // 
            this.label_multiDPGsync.AutoSize = true;
            this.label_multiDPGsync.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_multiDPGsync.Location = new System.Drawing.Point(3, 104);
            this.label_multiDPGsync.Name = "label_multiDPGsync";
            this.label_multiDPGsync.Size = new System.Drawing.Size(85, 13);
            this.label_multiDPGsync.TabIndex = 31;
            this.label_multiDPGsync.Text = "Multi-IXNEBEX Sync:";
            // 
            // comboBox_multiBoardSync
            // 
            this.comboBox_multiBoardSync.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_multiBoardSync.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_multiBoardSync.FormattingEnabled = true;
            this.comboBox_multiBoardSync.Items.AddRange(new object[] {
            "Master",
            "Slave",
            "Single"});
            this.comboBox_multiBoardSync.Location = new System.Drawing.Point(107, 101);
            this.comboBox_multiBoardSync.Name = "comboBox_multiBoardSync";
            this.comboBox_multiBoardSync.Size = new System.Drawing.Size(133, 21);
            this.comboBox_multiBoardSync.TabIndex = 30;
            this.comboBox_multiBoardSync.SelectionChangeCommitted += new System.EventHandler(this.comboBox_multiBoardSync_SelectionChangeCommitted);
            // 
            // checkBox_hideDisconnected
            // 
            this.checkBox_hideDisconnected.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBox_hideDisconnected.AutoSize = true;
            this.checkBox_hideDisconnected.Checked = true;
            this.checkBox_hideDisconnected.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_hideDisconnected.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBox_hideDisconnected.Location = new System.Drawing.Point(6, 124);
            this.checkBox_hideDisconnected.Name = "checkBox_hideDisconnected";
            this.checkBox_hideDisconnected.Size = new System.Drawing.Size(204, 17);
            this.checkBox_hideDisconnected.TabIndex = 29;
            this.checkBox_hideDisconnected.Text = "Hide disconnected Evaluation Boards";
            this.checkBox_hideDisconnected.UseVisualStyleBackColor = true;
            this.checkBox_hideDisconnected.CheckedChanged += new System.EventHandler(this.checkBox_hideDisconnected_CheckedChanged);
            // 
            // button_advancedDebug
            // 
            this.button_advancedDebug.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_advancedDebug.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_advancedDebug.Location = new System.Drawing.Point(6, 147);
            this.button_advancedDebug.Name = "button_advancedDebug";
            this.button_advancedDebug.Size = new System.Drawing.Size(143, 23);
            this.button_advancedDebug.TabIndex = 28;
            this.button_advancedDebug.Text = "Advanced/Debug...";
            this.button_advancedDebug.UseVisualStyleBackColor = true;
            this.button_advancedDebug.Click += new System.EventHandler(this.button_advancedDebug_Click);
            // 
            // pictureBox_blinkLED
            // 
            this.pictureBox_blinkLED.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox_blinkLED.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox_blinkLED.Enabled = false;
            this.pictureBox_blinkLED.Image = global::DortaTor.IXNEBEX.Hardware.IXNEBEX2.Properties.Resources.blink_disabled;
            this.pictureBox_blinkLED.InitialImage = null;
            this.pictureBox_blinkLED.Location = new System.Drawing.Point(219, 3);
            this.pictureBox_blinkLED.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox_blinkLED.Name = "pictureBox_blinkLED";
            this.pictureBox_blinkLED.Size = new System.Drawing.Size(21, 21);
            this.pictureBox_blinkLED.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox_blinkLED.TabIndex = 27;
            this.pictureBox_blinkLED.TabStop = false;
            this.toolTip_general.SetToolTip(this.pictureBox_blinkLED, "Blink the LED on the selected Evaluation Board");
            this.pictureBox_blinkLED.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_blinkLED_MouseClick);
            this.pictureBox_blinkLED.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_blinkLED_MouseDown);
            this.pictureBox_blinkLED.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox_blinkLED_MouseUp);
            this.pictureBox_blinkLED.EnabledChanged += new System.EventHandler(this.pictureBox_blinkLED_EnabledChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(3, 6);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(91, 13);
            this.label2.TabIndex = 26;
            this.label2.Text = "Evaluation Board:";
            // 
            // comboBox_evalBoard
            // 
            this.comboBox_evalBoard.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_evalBoard.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_evalBoard.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_evalBoard.FormattingEnabled = true;
            this.comboBox_evalBoard.Items.AddRange(new object[] {
            "Generic"});
            this.comboBox_evalBoard.Location = new System.Drawing.Point(103, 3);
            this.comboBox_evalBoard.Name = "comboBox_evalBoard";
            this.comboBox_evalBoard.Size = new System.Drawing.Size(113, 21);
            this.comboBox_evalBoard.TabIndex = 25;
            this.comboBox_evalBoard.SelectionChangeCommitted += new System.EventHandler(this.comboBox_evalBoard_SelectionChangeCommitted);
            // 
            // progressBar_configuration
            // 
            this.progressBar_configuration.Location = new System.Drawing.Point(125, 57);
            this.progressBar_configuration.Name = "progressBar_configuration";
            this.progressBar_configuration.Size = new System.Drawing.Size(115, 19);
            this.progressBar_configuration.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_configuration.TabIndex = 22;
            // 
            // label_configVersion
            // 
            this.label_configVersion.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label_configVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_configVersion.Location = new System.Drawing.Point(125, 79);
            this.label_configVersion.Name = "label_configVersion";
            this.label_configVersion.Size = new System.Drawing.Size(115, 19);
            this.label_configVersion.TabIndex = 24;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(3, 33);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 13);
            this.label1.TabIndex = 20;
            this.label1.Text = "Port Configuration:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(3, 80);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(110, 13);
            this.label11.TabIndex = 23;
            this.label11.Text = "Configuration Version:";
            // 
            // comboBox_portConfiguration
            // 
            this.comboBox_portConfiguration.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_portConfiguration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_portConfiguration.Enabled = false;
            this.comboBox_portConfiguration.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_portConfiguration.FormattingEnabled = true;
            this.comboBox_portConfiguration.Location = new System.Drawing.Point(103, 30);
            this.comboBox_portConfiguration.Name = "comboBox_portConfiguration";
            this.comboBox_portConfiguration.Size = new System.Drawing.Size(137, 21);
            this.comboBox_portConfiguration.TabIndex = 19;
            this.comboBox_portConfiguration.SelectionChangeCommitted += new System.EventHandler(this.comboBox_portConfiguration_SelectionChangeCommitted);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(3, 60);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(116, 13);
            this.label10.TabIndex = 21;
            this.label10.Text = "Configuration Progress:";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(3, 176);
            this.panel1.TabIndex = 0;
            // 
            // panel_footer
            // 
            this.panel_footer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_footer.Controls.Add(this.pictureBox_showHide);
            this.panel_footer.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel_footer.Location = new System.Drawing.Point(3, 192);
            this.panel_footer.Name = "panel_footer";
            this.panel_footer.Size = new System.Drawing.Size(472, 17);
            this.panel_footer.TabIndex = 17;
            // 
            // pictureBox_showHide
            // 
            this.pictureBox_showHide.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox_showHide.Image = global::DortaTor.IXNEBEX.Hardware.IXNEBEX2.Properties.Resources.DoubleLeftArrowHS;
            this.pictureBox_showHide.Location = new System.Drawing.Point(0, 0);
            this.pictureBox_showHide.Name = "pictureBox_showHide";
            this.pictureBox_showHide.Size = new System.Drawing.Size(16, 16);
            this.pictureBox_showHide.TabIndex = 0;
            this.pictureBox_showHide.TabStop = false;
            this.toolTip_general.SetToolTip(this.pictureBox_showHide, "Show/Hide Setup Panel");
            this.pictureBox_showHide.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_showHide_MouseClick);
            this.pictureBox_showHide.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_showHide_MouseDown);
            this.pictureBox_showHide.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox_showHide_MouseUp);
            // 
            // helpProvider1
            // 
            this.helpProvider1.HelpNamespace = "IXNEBEXDownloader.chm";
            // 
            // IndividualUnitPlugin
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.groupBox1);
            this.helpProvider1.SetHelpKeyword(this, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Configuring_a_IXNEBEX2.htm");
            this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            this.MinimumSize = new System.Drawing.Size(484, 218);
            this.Name = "IndividualUnitPlugin";
            this.helpProvider1.SetShowHelp(this, true);
            this.Size = new System.Drawing.Size(484, 218);
            this.Load += new System.EventHandler(this.IndividualUnitPlugin_Load);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.IndividualUnitPlugin_PreviewKeyDown);
            this.Resize += new System.EventHandler(this.IndividualUnitPlugin_Resize);
            this.groupBox1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_blinkLED)).EndInit();
            this.panel_footer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_showHide)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ToolTip toolTip_general;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PictureBox pictureBox_blinkLED;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBox_evalBoard;
        private System.Windows.Forms.ProgressBar progressBar_configuration;
        private System.Windows.Forms.Label label_configVersion;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.ComboBox comboBox_portConfiguration;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Panel panel_footer;
        private System.Windows.Forms.PictureBox pictureBox_showHide;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button_advancedDebug;
        private System.Windows.Forms.CheckBox checkBox_hideDisconnected;
        private System.Windows.Forms.Label label_multiDPGsync;
        private System.Windows.Forms.ComboBox comboBox_multiBoardSync;
        private System.Windows.Forms.Button button_viewMemory;
    }
}
