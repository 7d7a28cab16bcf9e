/*
 * Lays out the unit panel: a group box holding a split container whose fixed-width left panel has
 * the eval board selector, the FPGA and FMC power buttons, rescan and debug buttons, and a hidden
 * progress label and bar, and whose right panel shows the eval board panel or a no-boards message.
 * A footer arrow collapses the left panel. Dispose disables the eval board panel, disposes the
 * designer container, and then disposes the eval board panel. Clicks, selection, checkbox changes,
 * right-panel control changes and the Load event are wired to handlers of this class.
 */
namespace DortaTor.IXNEBEX.Hardware.ADS72
{
    partial class IndividualUnitPlugin
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private global::System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The eval board panel is disabled before anything is disposed so that it stops
            // updating while the container tears down. This runs only when disposing is true.
            if (disposing && evalBoard != null)
                this.evalBoard.Enabled = false; //Stop the panel from updating (some of the 4625's keep trying to update).
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The eval board panel is disposed here only when disposing is true. It is created at
            // runtime and added to Panel2, so it is not owned by the components container.
            if (disposing && evalBoard != null)
                evalBoard.Dispose();
            // base.Dispose runs for both values of disposing, after this class's own cleanup.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            this.groupBox1 = new global::System.Windows.Forms.GroupBox();
            this.splitContainer1 = new global::System.Windows.Forms.SplitContainer();
            this.gbFPGA = new global::System.Windows.Forms.GroupBox();
            this.bResetFPGA = new global::System.Windows.Forms.Button();
            this.bReloadFPGA = new global::System.Windows.Forms.Button();
            this.gbFMCPower = new global::System.Windows.Forms.GroupBox();
            this.bTurnOffFMCPower = new global::System.Windows.Forms.Button();
            this.bResetFMCPowerSupplies = new global::System.Windows.Forms.Button();
            this.checkBox_hideDisconnected = new global::System.Windows.Forms.CheckBox();
            this.button_advancedDebug = new global::System.Windows.Forms.Button();
            this.button_Rescan = new global::System.Windows.Forms.Button();
            this.label2 = new global::System.Windows.Forms.Label();
            this.comboBox_evalBoard = new global::System.Windows.Forms.ComboBox();
            this.configProgressBar = new global::System.Windows.Forms.ProgressBar();
            this.lConfig = new global::System.Windows.Forms.Label();
            this.label_firmware_update = new global::System.Windows.Forms.Label();
            this.panel_separator = new global::System.Windows.Forms.Panel();
            this.label_noboards = new global::System.Windows.Forms.Label();
            this.panel_footer = new global::System.Windows.Forms.Panel();
            this.pictureBox_showHide = new global::System.Windows.Forms.PictureBox();
            this.toolTip_general = new global::System.Windows.Forms.ToolTip(this.components);
            this.helpProvider1 = new global::System.Windows.Forms.HelpProvider();
            this.groupBox1.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.gbFPGA.SuspendLayout();
            this.gbFMCPower.SuspendLayout();
            this.panel_footer.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBox_showHide)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((global::System.Windows.Forms.AnchorStyles)((((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom)
            | global::System.Windows.Forms.AnchorStyles.Left)
            | global::System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.BackColor = global::System.Drawing.SystemColors.Control;
            this.groupBox1.Controls.Add(this.splitContainer1);
            this.groupBox1.Controls.Add(this.panel_footer);
            this.groupBox1.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F, global::System.Drawing.FontStyle.Bold, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.helpProvider1.SetHelpKeyword(this.groupBox1, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Configuring_a_IXNEBEX2.htm");
            this.helpProvider1.SetHelpNavigator(this.groupBox1, global::System.Windows.Forms.HelpNavigator.Topic);
            this.groupBox1.Location = new global::System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.helpProvider1.SetShowHelp(this.groupBox1, true);
            this.groupBox1.Size = new global::System.Drawing.Size(478, 212);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "ADS7 Unit";
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = global::System.Drawing.SystemColors.Control;
            this.splitContainer1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = global::System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new global::System.Drawing.Point(3, 16);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.gbFPGA);
            this.splitContainer1.Panel1.Controls.Add(this.gbFMCPower);
            this.splitContainer1.Panel1.Controls.Add(this.checkBox_hideDisconnected);
            this.splitContainer1.Panel1.Controls.Add(this.button_advancedDebug);
            this.splitContainer1.Panel1.Controls.Add(this.button_Rescan);
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.comboBox_evalBoard);
            this.splitContainer1.Panel1.Controls.Add(this.configProgressBar);
            this.splitContainer1.Panel1.Controls.Add(this.lConfig);
            this.splitContainer1.Panel1MinSize = 246;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.label_firmware_update);
            this.splitContainer1.Panel2.Controls.Add(this.panel_separator);
            this.splitContainer1.Panel2.Controls.Add(this.label_noboards);
            this.splitContainer1.Panel2.ControlAdded += new global::System.Windows.Forms.ControlEventHandler(this.splitContainer1_Panel2_ControlAdded);
            this.splitContainer1.Panel2.ControlRemoved += new global::System.Windows.Forms.ControlEventHandler(this.splitContainer1_Panel2_ControlRemoved);
            this.splitContainer1.Panel2.Resize += new global::System.EventHandler(this.splitContainer1_Panel2_Resize);
            this.splitContainer1.Size = new global::System.Drawing.Size(472, 176);
            this.splitContainer1.SplitterDistance = 246;
            this.splitContainer1.SplitterWidth = 3;
            this.splitContainer1.TabIndex = 16;
            // 
            // gbFPGA
            // 
            this.gbFPGA.Controls.Add(this.bResetFPGA);
            this.gbFPGA.Controls.Add(this.bReloadFPGA);
            this.gbFPGA.Location = new global::System.Drawing.Point(6, 53);
            this.gbFPGA.Name = "gbFPGA";
            this.gbFPGA.Size = new global::System.Drawing.Size(87, 69);
            this.gbFPGA.TabIndex = 38;
            this.gbFPGA.TabStop = false;
            this.gbFPGA.Text = "FPGA";
            // 
            // bResetFPGA
            // 
            this.bResetFPGA.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left)));
            this.bResetFPGA.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bResetFPGA.Location = new global::System.Drawing.Point(6, 19);
            this.bResetFPGA.Name = "bResetFPGA";
            this.bResetFPGA.Size = new global::System.Drawing.Size(75, 22);
            this.bResetFPGA.TabIndex = 36;
            this.bResetFPGA.Text = "Reset";
            this.bResetFPGA.UseVisualStyleBackColor = true;
            this.bResetFPGA.Click += new global::System.EventHandler(this.bResetFPGA_Click);
            // 
            // bReloadFPGA
            // 
            this.bReloadFPGA.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left)));
            this.bReloadFPGA.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bReloadFPGA.Location = new global::System.Drawing.Point(6, 41);
            this.bReloadFPGA.Name = "bReloadFPGA";
            this.bReloadFPGA.Size = new global::System.Drawing.Size(75, 22);
            this.bReloadFPGA.TabIndex = 35;
            this.bReloadFPGA.Text = "Reload";
            this.bReloadFPGA.UseVisualStyleBackColor = true;
            this.bReloadFPGA.Click += new global::System.EventHandler(this.bReloadFPGA_Click);
            // 
            // gbFMCPower
            // 
            this.gbFMCPower.Controls.Add(this.bTurnOffFMCPower);
            this.gbFMCPower.Controls.Add(this.bResetFMCPowerSupplies);
            this.gbFMCPower.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F, global::System.Drawing.FontStyle.Bold, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbFMCPower.Location = new global::System.Drawing.Point(153, 53);
            this.gbFMCPower.Name = "gbFMCPower";
            this.gbFMCPower.Size = new global::System.Drawing.Size(87, 69);
            this.gbFMCPower.TabIndex = 37;
            this.gbFMCPower.TabStop = false;
            this.gbFMCPower.Text = "FMC Power";
            // 
            // bTurnOffFMCPower
            // 
            this.bTurnOffFMCPower.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left)));
            this.bTurnOffFMCPower.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bTurnOffFMCPower.Location = new global::System.Drawing.Point(10, 42);
            this.bTurnOffFMCPower.Name = "bTurnOffFMCPower";
            this.bTurnOffFMCPower.Size = new global::System.Drawing.Size(71, 21);
            this.bTurnOffFMCPower.TabIndex = 37;
            this.bTurnOffFMCPower.Text = "Turn Off";
            this.bTurnOffFMCPower.UseVisualStyleBackColor = true;
            this.bTurnOffFMCPower.Click += new global::System.EventHandler(this.bTurnOffFMCPower_Click);
            // 
            // bResetFMCPowerSupplies
            // 
            this.bResetFMCPowerSupplies.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left)));
            this.bResetFMCPowerSupplies.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bResetFMCPowerSupplies.Location = new global::System.Drawing.Point(10, 19);
            this.bResetFMCPowerSupplies.Name = "bResetFMCPowerSupplies";
            this.bResetFMCPowerSupplies.Size = new global::System.Drawing.Size(71, 21);
            this.bResetFMCPowerSupplies.TabIndex = 36;
            this.bResetFMCPowerSupplies.Text = "Reset";
            this.bResetFMCPowerSupplies.UseVisualStyleBackColor = true;
            this.bResetFMCPowerSupplies.Click += new global::System.EventHandler(this.bResetFMCPowerSupplies_Click);
            // 
            // checkBox_hideDisconnected
            // 
            this.checkBox_hideDisconnected.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left)));
            this.checkBox_hideDisconnected.AutoSize = true;
            this.checkBox_hideDisconnected.Checked = true;
            this.checkBox_hideDisconnected.CheckState = global::System.Windows.Forms.CheckState.Checked;
            this.checkBox_hideDisconnected.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBox_hideDisconnected.Location = new global::System.Drawing.Point(6, 128);
            this.checkBox_hideDisconnected.Name = "checkBox_hideDisconnected";
            this.checkBox_hideDisconnected.Size = new global::System.Drawing.Size(204, 17);
            this.checkBox_hideDisconnected.TabIndex = 29;
            this.checkBox_hideDisconnected.Text = "Hide disconnected Evaluation Boards";
            this.checkBox_hideDisconnected.UseVisualStyleBackColor = true;
            this.checkBox_hideDisconnected.CheckedChanged += new global::System.EventHandler(this.checkBox_hideDisconnected_CheckedChanged);
            // 
            // button_advancedDebug
            // 
            this.button_advancedDebug.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left)));
            this.button_advancedDebug.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_advancedDebug.Location = new global::System.Drawing.Point(6, 147);
            this.button_advancedDebug.Name = "button_advancedDebug";
            this.button_advancedDebug.Size = new global::System.Drawing.Size(113, 23);
            this.button_advancedDebug.TabIndex = 28;
            this.button_advancedDebug.Text = "Advanced/Debug...";
            this.toolTip_general.SetToolTip(this.button_advancedDebug, "Open panel to show basic device info, turn on FMC power and reset.");
            this.button_advancedDebug.UseVisualStyleBackColor = true;
            this.button_advancedDebug.Click += new global::System.EventHandler(this.button_advancedDebug_Click);
            // 
            // button_Rescan
            // 
            this.button_Rescan.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left)));
            this.button_Rescan.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.button_Rescan.Location = new global::System.Drawing.Point(165, 147);
            this.button_Rescan.Name = "button_Rescan";
            this.button_Rescan.Size = new global::System.Drawing.Size(75, 23);
            this.button_Rescan.TabIndex = 34;
            this.button_Rescan.Text = "Rescan";
            this.toolTip_general.SetToolTip(this.button_Rescan, "Rescan device for connected evaluation boards.");
            this.button_Rescan.UseVisualStyleBackColor = true;
            this.button_Rescan.Click += new global::System.EventHandler(this.button_Rescan_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new global::System.Drawing.Point(3, 6);
            this.label2.Name = "label2";
            this.label2.Size = new global::System.Drawing.Size(91, 13);
            this.label2.TabIndex = 26;
            this.label2.Text = "Evaluation Board:";
            // 
            // comboBox_evalBoard
            // 
            this.comboBox_evalBoard.Anchor = ((global::System.Windows.Forms.AnchorStyles)(((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left)
            | global::System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_evalBoard.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_evalBoard.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_evalBoard.FormattingEnabled = true;
            this.comboBox_evalBoard.Location = new global::System.Drawing.Point(103, 3);
            this.comboBox_evalBoard.Name = "comboBox_evalBoard";
            this.comboBox_evalBoard.Size = new global::System.Drawing.Size(113, 21);
            this.comboBox_evalBoard.TabIndex = 25;
            this.comboBox_evalBoard.SelectionChangeCommitted += new global::System.EventHandler(this.comboBox_evalBoard_SelectionChangeCommitted);
            // 
            // configProgressBar
            // 
            this.configProgressBar.Location = new global::System.Drawing.Point(137, 28);
            this.configProgressBar.Name = "configProgressBar";
            this.configProgressBar.Size = new global::System.Drawing.Size(103, 19);
            this.configProgressBar.Style = global::System.Windows.Forms.ProgressBarStyle.Marquee;
            this.configProgressBar.TabIndex = 22;
            this.configProgressBar.Visible = false;
            // 
            // lConfig
            // 
            this.lConfig.AutoSize = true;
            this.lConfig.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lConfig.Location = new global::System.Drawing.Point(3, 31);
            this.lConfig.Name = "lConfig";
            this.lConfig.Size = new global::System.Drawing.Size(128, 13);
            this.lConfig.TabIndex = 21;
            this.lConfig.Text = "Configuration In Progress:";
            this.lConfig.Visible = false;
            // 
            // label_firmware_update
            // 
            this.label_firmware_update.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 9.75F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_firmware_update.Location = new global::System.Drawing.Point(42, 62);
            this.label_firmware_update.Name = "label_firmware_update";
            this.label_firmware_update.Size = new global::System.Drawing.Size(140, 96);
            this.label_firmware_update.TabIndex = 1;
            this.label_firmware_update.Text = "This ADS7 requires a firmware update before use. Please update the firmware using" +
    " the Advanced/Debug button to the left.";
            this.label_firmware_update.TextAlign = global::System.Drawing.ContentAlignment.MiddleCenter;
            this.label_firmware_update.Visible = false;
            // 
            // panel_separator
            // 
            this.panel_separator.Anchor = ((global::System.Windows.Forms.AnchorStyles)(((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom)
            | global::System.Windows.Forms.AnchorStyles.Left)));
            this.panel_separator.BackColor = global::System.Drawing.SystemColors.ControlLight;
            this.panel_separator.Location = new global::System.Drawing.Point(0, 0);
            this.panel_separator.Name = "panel_separator";
            this.panel_separator.Size = new global::System.Drawing.Size(3, 170);
            this.panel_separator.TabIndex = 0;
            // 
            // label_noboards
            // 
            this.label_noboards.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.label_noboards.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.label_noboards.Location = new global::System.Drawing.Point(0, 0);
            this.label_noboards.Name = "label_noboards";
            this.label_noboards.Size = new global::System.Drawing.Size(223, 176);
            this.label_noboards.TabIndex = 2;
            this.label_noboards.Text = "No compatible evaluation boards are connected to this ADS7. Please connect a comp" +
    "atible evaluation board to the FMC_1 connector.";
            this.label_noboards.TextAlign = global::System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel_footer
            // 
            this.panel_footer.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_footer.Controls.Add(this.pictureBox_showHide);
            this.panel_footer.Dock = global::System.Windows.Forms.DockStyle.Bottom;
            this.panel_footer.Location = new global::System.Drawing.Point(3, 192);
            this.panel_footer.Name = "panel_footer";
            this.panel_footer.Size = new global::System.Drawing.Size(472, 17);
            this.panel_footer.TabIndex = 17;
            // 
            // pictureBox_showHide
            // 
            this.pictureBox_showHide.Cursor = global::System.Windows.Forms.Cursors.Hand;
            this.pictureBox_showHide.Image = global::DortaTor.IXNEBEX.Hardware.ADS72.Properties.Resources.DoubleLeftArrowHS;
            this.pictureBox_showHide.Location = new global::System.Drawing.Point(0, 0);
            this.pictureBox_showHide.Name = "pictureBox_showHide";
            this.pictureBox_showHide.Size = new global::System.Drawing.Size(16, 16);
            this.pictureBox_showHide.TabIndex = 0;
            this.pictureBox_showHide.TabStop = false;
            this.toolTip_general.SetToolTip(this.pictureBox_showHide, "Show/Hide Setup Panel");
            this.pictureBox_showHide.MouseClick += new global::System.Windows.Forms.MouseEventHandler(this.pictureBox_showHide_MouseClick);
            this.pictureBox_showHide.MouseDown += new global::System.Windows.Forms.MouseEventHandler(this.pictureBox_showHide_MouseDown);
            this.pictureBox_showHide.MouseUp += new global::System.Windows.Forms.MouseEventHandler(this.pictureBox_showHide_MouseUp);
            // 
            // helpProvider1
            // 
            this.helpProvider1.HelpNamespace = "IXNEBEXDownloader.chm";
            // 
            // IndividualUnitPlugin
            // 
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = global::System.Drawing.SystemColors.Control;
            this.Controls.Add(this.groupBox1);
            this.helpProvider1.SetHelpKeyword(this, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Configuring_a_IXNEBEX2.htm");
            this.helpProvider1.SetHelpNavigator(this, global::System.Windows.Forms.HelpNavigator.Topic);
            this.MinimumSize = new global::System.Drawing.Size(484, 218);
            this.Name = "IndividualUnitPlugin";
            this.helpProvider1.SetShowHelp(this, true);
            this.Size = new global::System.Drawing.Size(484, 218);
            this.Load += new global::System.EventHandler(this.IndividualUnitPlugin_Load);
            this.groupBox1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.gbFPGA.ResumeLayout(false);
            this.gbFMCPower.ResumeLayout(false);
            this.panel_footer.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBox_showHide)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Controls built by InitializeComponent; the visible ones sit under groupBox1, and
        /// toolTip_general is registered with components.
        /// </summary>
        private global::System.Windows.Forms.GroupBox groupBox1;
        private global::System.Windows.Forms.ToolTip toolTip_general;
        private global::System.Windows.Forms.HelpProvider helpProvider1;
        /// <summary>
        /// Panel1 keeps a fixed 246-pixel width and can be collapsed from the footer arrow.
        /// </summary>
        private global::System.Windows.Forms.SplitContainer splitContainer1;
        private global::System.Windows.Forms.Label label2;
        private global::System.Windows.Forms.ComboBox comboBox_evalBoard;
        /// <summary>
        /// configProgressBar and lConfig start hidden; lConfig later shows load progress or its
        /// result.
        /// </summary>
        private global::System.Windows.Forms.ProgressBar configProgressBar;
        private global::System.Windows.Forms.Label lConfig;
        private global::System.Windows.Forms.Panel panel_footer;
        private global::System.Windows.Forms.PictureBox pictureBox_showHide;
        private global::System.Windows.Forms.Panel panel_separator;
        private global::System.Windows.Forms.Button button_advancedDebug;
        private global::System.Windows.Forms.CheckBox checkBox_hideDisconnected;
        private global::System.Windows.Forms.Label label_firmware_update;
        /// <summary>
        /// label_noboards fills Panel2 and is hidden whenever a control is added to that panel.
        /// </summary>
        private global::System.Windows.Forms.Label label_noboards;
        private global::System.Windows.Forms.Button button_Rescan;
        private global::System.Windows.Forms.Button bResetFMCPowerSupplies;
        private global::System.Windows.Forms.Button bReloadFPGA;
        private global::System.Windows.Forms.GroupBox gbFMCPower;
        private global::System.Windows.Forms.GroupBox gbFPGA;
        private global::System.Windows.Forms.Button bResetFPGA;
        private global::System.Windows.Forms.Button bTurnOffFMCPower;
    }
}
