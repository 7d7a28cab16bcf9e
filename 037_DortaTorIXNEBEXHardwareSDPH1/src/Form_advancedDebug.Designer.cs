namespace DortaTor.IXNEBEX.Hardware.SDPH1
{
    partial class Form_advancedDebug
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.progressBar_firmwareUpdate = new System.Windows.Forms.ProgressBar();
            this.button_updateFirmware = new System.Windows.Forms.Button();
            this.textBox_currentFirmwareVersion = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.textBox_serialNumber = new System.Windows.Forms.TextBox();
            this.comboBox_trigger_option = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBox_trigger_direction = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBox_trigger_enable = new System.Windows.Forms.CheckBox();
            this.comboBox_clockSource = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.textBox_P1module = new System.Windows.Forms.TextBox();
            this.button_refreshFMC = new System.Windows.Forms.Button();
            this.button_flashLED = new System.Windows.Forms.Button();
            this.timer_refresh = new System.Windows.Forms.Timer(this.components);
            this.tabPage_SPI = new System.Windows.Forms.TabPage();
            this.button_SPIread = new System.Windows.Forms.Button();
            this.button_SPIwrite = new System.Windows.Forms.Button();
            this.numericUpDown_SPIaddress = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_SPIread = new System.Windows.Forms.NumericUpDown();
            this.label51 = new System.Windows.Forms.Label();
            this.label45 = new System.Windows.Forms.Label();
            this.label50 = new System.Windows.Forms.Label();
            this.numericUpDown_SPIwrite = new System.Windows.Forms.NumericUpDown();
            this.tabPage_FMC = new System.Windows.Forms.TabPage();
            this.label8 = new System.Windows.Forms.Label();
            this.textBox_PortType = new System.Windows.Forms.TextBox();
            this.textBox_moduleID = new System.Windows.Forms.TextBox();
            this.SetDualPort = new System.Windows.Forms.Button();
            this.SetSinglePort = new System.Windows.Forms.Button();
            this.label49 = new System.Windows.Forms.Label();
            this.label47 = new System.Windows.Forms.Label();
            this.numericUpDown_PlayLength = new System.Windows.Forms.NumericUpDown();
            this.tabPage_DDR3 = new System.Windows.Forms.TabPage();
            this.numericUpDown_PBUF_0 = new System.Windows.Forms.NumericUpDown();
            this.label40 = new System.Windows.Forms.Label();
            this.tabControl_debugControls = new System.Windows.Forms.TabControl();
            this.tabPage_DebugStream = new System.Windows.Forms.TabPage();
            this.checkBox_OutputAsHex = new System.Windows.Forms.CheckBox();
            this.label_ChooseFolder = new System.Windows.Forms.Label();
            this.button_ChooseFolder = new System.Windows.Forms.Button();
            this.textBox_ChooseFolder = new System.Windows.Forms.TextBox();
            this.checkBox_OverwriteStream = new System.Windows.Forms.CheckBox();
            this.label_BaseFileName = new System.Windows.Forms.Label();
            this.textBox_BaseFileName = new System.Windows.Forms.TextBox();
            this.checkBox_EnableDebugStream = new System.Windows.Forms.CheckBox();
            this.folderBrowserDialog_ChooseFolder = new System.Windows.Forms.FolderBrowserDialog();
            this.groupBox2.SuspendLayout();
            this.tabPage_SPI.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIaddress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIread)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIwrite)).BeginInit();
            this.tabPage_FMC.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PlayLength)).BeginInit();
            this.tabPage_DDR3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_0)).BeginInit();
            this.tabControl_debugControls.SuspendLayout();
            this.tabPage_DebugStream.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.progressBar_firmwareUpdate);
            this.groupBox2.Controls.Add(this.button_updateFirmware);
            this.groupBox2.Controls.Add(this.textBox_currentFirmwareVersion);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Location = new System.Drawing.Point(12, 36);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(323, 56);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Firmware";
            // 
            // progressBar_firmwareUpdate
            // 
            this.progressBar_firmwareUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar_firmwareUpdate.Location = new System.Drawing.Point(234, 19);
            this.progressBar_firmwareUpdate.Name = "progressBar_firmwareUpdate";
            this.progressBar_firmwareUpdate.Size = new System.Drawing.Size(83, 20);
            this.progressBar_firmwareUpdate.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_firmwareUpdate.TabIndex = 3;
            this.progressBar_firmwareUpdate.Visible = false;
            // 
            // button_updateFirmware
            // 
            this.button_updateFirmware.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_updateFirmware.Enabled = false;
            this.button_updateFirmware.Location = new System.Drawing.Point(234, 17);
            this.button_updateFirmware.Name = "button_updateFirmware";
            this.button_updateFirmware.Size = new System.Drawing.Size(75, 23);
            this.button_updateFirmware.TabIndex = 2;
            this.button_updateFirmware.Text = "Update";
            this.button_updateFirmware.UseVisualStyleBackColor = true;
            this.button_updateFirmware.Click += new System.EventHandler(this.button_updateFirmware_Click);
            // 
            // textBox_currentFirmwareVersion
            // 
            this.textBox_currentFirmwareVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_currentFirmwareVersion.Location = new System.Drawing.Point(139, 19);
            this.textBox_currentFirmwareVersion.Name = "textBox_currentFirmwareVersion";
            this.textBox_currentFirmwareVersion.ReadOnly = true;
            this.textBox_currentFirmwareVersion.Size = new System.Drawing.Size(89, 20);
            this.textBox_currentFirmwareVersion.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 22);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(127, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Current Firmware Version:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(9, 15);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(76, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Serial Number:";
            // 
            // textBox_serialNumber
            // 
            this.textBox_serialNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_serialNumber.Location = new System.Drawing.Point(91, 12);
            this.textBox_serialNumber.Name = "textBox_serialNumber";
            this.textBox_serialNumber.ReadOnly = true;
            this.textBox_serialNumber.Size = new System.Drawing.Size(244, 20);
            this.textBox_serialNumber.TabIndex = 3;
            // 
            // comboBox_trigger_option
            // 
            this.comboBox_trigger_option.Location = new System.Drawing.Point(0, 0);
            this.comboBox_trigger_option.Name = "comboBox_trigger_option";
            this.comboBox_trigger_option.Size = new System.Drawing.Size(121, 21);
            this.comboBox_trigger_option.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 23);
            this.label2.TabIndex = 0;
            // 
            // comboBox_trigger_direction
            // 
            this.comboBox_trigger_direction.Location = new System.Drawing.Point(0, 0);
            this.comboBox_trigger_direction.Name = "comboBox_trigger_direction";
            this.comboBox_trigger_direction.Size = new System.Drawing.Size(121, 21);
            this.comboBox_trigger_direction.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 23);
            this.label1.TabIndex = 0;
            // 
            // checkBox_trigger_enable
            // 
            this.checkBox_trigger_enable.Location = new System.Drawing.Point(0, 0);
            this.checkBox_trigger_enable.Name = "checkBox_trigger_enable";
            this.checkBox_trigger_enable.Size = new System.Drawing.Size(104, 24);
            this.checkBox_trigger_enable.TabIndex = 0;
            // 
            // comboBox_clockSource
            // 
            this.comboBox_clockSource.Location = new System.Drawing.Point(0, 0);
            this.comboBox_clockSource.Name = "comboBox_clockSource";
            this.comboBox_clockSource.Size = new System.Drawing.Size(121, 21);
            this.comboBox_clockSource.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 23);
            this.label3.TabIndex = 0;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(9, 101);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(86, 13);
            this.label7.TabIndex = 11;
            this.label7.Text = "P1 FMC Module:";
            // 
            // textBox_P1module
            // 
            this.textBox_P1module.Location = new System.Drawing.Point(101, 98);
            this.textBox_P1module.Name = "textBox_P1module";
            this.textBox_P1module.ReadOnly = true;
            this.textBox_P1module.Size = new System.Drawing.Size(170, 20);
            this.textBox_P1module.TabIndex = 12;
            // 
            // button_refreshFMC
            // 
            this.button_refreshFMC.Location = new System.Drawing.Point(277, 98);
            this.button_refreshFMC.Name = "button_refreshFMC";
            this.button_refreshFMC.Size = new System.Drawing.Size(57, 20);
            this.button_refreshFMC.TabIndex = 15;
            this.button_refreshFMC.Text = "Refresh";
            this.button_refreshFMC.UseVisualStyleBackColor = true;
            this.button_refreshFMC.Click += new System.EventHandler(this.button_refreshFMC_Click);
            // 
            // button_flashLED
            // 
            this.button_flashLED.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_flashLED.Location = new System.Drawing.Point(12, 312);
            this.button_flashLED.Name = "button_flashLED";
            this.button_flashLED.Size = new System.Drawing.Size(75, 23);
            this.button_flashLED.TabIndex = 31;
            this.button_flashLED.Text = "Flash LED";
            this.button_flashLED.UseVisualStyleBackColor = true;
            this.button_flashLED.Click += new System.EventHandler(this.button_flashLED_Click);
            // 
            // timer_refresh
            // 
            this.timer_refresh.Enabled = true;
            this.timer_refresh.Interval = 500;
            this.timer_refresh.Tick += new System.EventHandler(this.timer_refresh_Tick);
            // 
            // tabPage_SPI
            // 
            this.tabPage_SPI.Controls.Add(this.button_SPIread);
            this.tabPage_SPI.Controls.Add(this.button_SPIwrite);
            this.tabPage_SPI.Controls.Add(this.numericUpDown_SPIaddress);
            this.tabPage_SPI.Controls.Add(this.numericUpDown_SPIread);
            this.tabPage_SPI.Controls.Add(this.label51);
            this.tabPage_SPI.Controls.Add(this.label45);
            this.tabPage_SPI.Controls.Add(this.label50);
            this.tabPage_SPI.Controls.Add(this.numericUpDown_SPIwrite);
            this.tabPage_SPI.Location = new System.Drawing.Point(4, 22);
            this.tabPage_SPI.Name = "tabPage_SPI";
            this.tabPage_SPI.Size = new System.Drawing.Size(315, 156);
            this.tabPage_SPI.TabIndex = 5;
            this.tabPage_SPI.Text = "SPI";
            this.tabPage_SPI.UseVisualStyleBackColor = true;
            // 
            // button_SPIread
            // 
            this.button_SPIread.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_SPIread.Location = new System.Drawing.Point(120, 52);
            this.button_SPIread.Name = "button_SPIread";
            this.button_SPIread.Size = new System.Drawing.Size(75, 23);
            this.button_SPIread.TabIndex = 7;
            this.button_SPIread.Text = "Read";
            this.button_SPIread.UseVisualStyleBackColor = true;
            this.button_SPIread.Click += new System.EventHandler(this.button_SPIread_Click);
            // 
            // button_SPIwrite
            // 
            this.button_SPIwrite.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_SPIwrite.Location = new System.Drawing.Point(120, 26);
            this.button_SPIwrite.Name = "button_SPIwrite";
            this.button_SPIwrite.Size = new System.Drawing.Size(75, 23);
            this.button_SPIwrite.TabIndex = 6;
            this.button_SPIwrite.Text = "Write";
            this.button_SPIwrite.UseVisualStyleBackColor = true;
            this.button_SPIwrite.Click += new System.EventHandler(this.button_SPIwrite_Click);
            // 
            // numericUpDown_SPIaddress
            // 
            this.numericUpDown_SPIaddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_SPIaddress.Hexadecimal = true;
            this.numericUpDown_SPIaddress.Location = new System.Drawing.Point(58, 3);
            this.numericUpDown_SPIaddress.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numericUpDown_SPIaddress.Name = "numericUpDown_SPIaddress";
            this.numericUpDown_SPIaddress.Size = new System.Drawing.Size(56, 20);
            this.numericUpDown_SPIaddress.TabIndex = 1;
            this.numericUpDown_SPIaddress.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // numericUpDown_SPIread
            // 
            this.numericUpDown_SPIread.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_SPIread.Hexadecimal = true;
            this.numericUpDown_SPIread.Location = new System.Drawing.Point(58, 55);
            this.numericUpDown_SPIread.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDown_SPIread.Name = "numericUpDown_SPIread";
            this.numericUpDown_SPIread.ReadOnly = true;
            this.numericUpDown_SPIread.Size = new System.Drawing.Size(56, 20);
            this.numericUpDown_SPIread.TabIndex = 5;
            this.numericUpDown_SPIread.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label51
            // 
            this.label51.AutoSize = true;
            this.label51.Location = new System.Drawing.Point(4, 5);
            this.label51.Name = "label51";
            this.label51.Size = new System.Drawing.Size(48, 13);
            this.label51.TabIndex = 0;
            this.label51.Text = "Address:";
            // 
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Location = new System.Drawing.Point(4, 57);
            this.label45.Name = "label45";
            this.label45.Size = new System.Drawing.Size(36, 13);
            this.label45.TabIndex = 4;
            this.label45.Text = "Read:";
            // 
            // label50
            // 
            this.label50.AutoSize = true;
            this.label50.Location = new System.Drawing.Point(4, 31);
            this.label50.Name = "label50";
            this.label50.Size = new System.Drawing.Size(35, 13);
            this.label50.TabIndex = 2;
            this.label50.Text = "Write:";
            // 
            // numericUpDown_SPIwrite
            // 
            this.numericUpDown_SPIwrite.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_SPIwrite.Hexadecimal = true;
            this.numericUpDown_SPIwrite.Location = new System.Drawing.Point(58, 29);
            this.numericUpDown_SPIwrite.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDown_SPIwrite.Name = "numericUpDown_SPIwrite";
            this.numericUpDown_SPIwrite.Size = new System.Drawing.Size(56, 20);
            this.numericUpDown_SPIwrite.TabIndex = 3;
            this.numericUpDown_SPIwrite.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // tabPage_FMC
            // 
            this.tabPage_FMC.Controls.Add(this.label8);
            this.tabPage_FMC.Controls.Add(this.textBox_PortType);
            this.tabPage_FMC.Controls.Add(this.textBox_moduleID);
            this.tabPage_FMC.Controls.Add(this.SetDualPort);
            this.tabPage_FMC.Controls.Add(this.SetSinglePort);
            this.tabPage_FMC.Controls.Add(this.label49);
            this.tabPage_FMC.Controls.Add(this.label47);
            this.tabPage_FMC.Controls.Add(this.numericUpDown_PlayLength);
            this.tabPage_FMC.Location = new System.Drawing.Point(4, 22);
            this.tabPage_FMC.Name = "tabPage_FMC";
            this.tabPage_FMC.Size = new System.Drawing.Size(315, 156);
            this.tabPage_FMC.TabIndex = 4;
            this.tabPage_FMC.Text = "FMC";
            this.tabPage_FMC.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(9, 55);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(93, 13);
            this.label8.TabIndex = 87;
            this.label8.Text = "Port configuration:";
            // 
            // textBox_PortType
            // 
            this.textBox_PortType.Location = new System.Drawing.Point(107, 52);
            this.textBox_PortType.Name = "textBox_PortType";
            this.textBox_PortType.ReadOnly = true;
            this.textBox_PortType.Size = new System.Drawing.Size(115, 20);
            this.textBox_PortType.TabIndex = 86;
            // 
            // textBox_moduleID
            // 
            this.textBox_moduleID.Location = new System.Drawing.Point(68, 125);
            this.textBox_moduleID.Name = "textBox_moduleID";
            this.textBox_moduleID.Size = new System.Drawing.Size(244, 20);
            this.textBox_moduleID.TabIndex = 83;
            // 
            // SetDualPort
            // 
            this.SetDualPort.Location = new System.Drawing.Point(106, 78);
            this.SetDualPort.Name = "SetDualPort";
            this.SetDualPort.Size = new System.Drawing.Size(75, 23);
            this.SetDualPort.TabIndex = 85;
            this.SetDualPort.Text = "Dual-port";
            this.SetDualPort.UseVisualStyleBackColor = true;
            this.SetDualPort.Visible = false;
            this.SetDualPort.Click += new System.EventHandler(this.SetDualPort_Click);
            // 
            // SetSinglePort
            // 
            this.SetSinglePort.Location = new System.Drawing.Point(25, 78);
            this.SetSinglePort.Name = "SetSinglePort";
            this.SetSinglePort.Size = new System.Drawing.Size(75, 23);
            this.SetSinglePort.TabIndex = 0;
            this.SetSinglePort.Text = "Single-port";
            this.SetSinglePort.UseVisualStyleBackColor = true;
            this.SetSinglePort.Visible = false;
            this.SetSinglePort.Click += new System.EventHandler(this.SetSinglePort_Click);
            // 
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.Location = new System.Drawing.Point(3, 128);
            this.label49.Name = "label49";
            this.label49.Size = new System.Drawing.Size(59, 13);
            this.label49.TabIndex = 82;
            this.label49.Text = "Module ID:";
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Location = new System.Drawing.Point(9, 9);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(66, 13);
            this.label47.TabIndex = 71;
            this.label47.Text = "Play Length:";
            // 
            // numericUpDown_PlayLength
            // 
            this.numericUpDown_PlayLength.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_PlayLength.Hexadecimal = true;
            this.numericUpDown_PlayLength.Location = new System.Drawing.Point(106, 7);
            this.numericUpDown_PlayLength.Maximum = new decimal(new int[] {
            -1,
            0,
            0,
            0});
            this.numericUpDown_PlayLength.Name = "numericUpDown_PlayLength";
            this.numericUpDown_PlayLength.ReadOnly = true;
            this.numericUpDown_PlayLength.Size = new System.Drawing.Size(116, 20);
            this.numericUpDown_PlayLength.TabIndex = 70;
            // 
            // tabPage_DDR3
            // 
            this.tabPage_DDR3.Controls.Add(this.numericUpDown_PBUF_0);
            this.tabPage_DDR3.Controls.Add(this.label40);
            this.tabPage_DDR3.Location = new System.Drawing.Point(4, 22);
            this.tabPage_DDR3.Name = "tabPage_DDR3";
            this.tabPage_DDR3.Size = new System.Drawing.Size(315, 156);
            this.tabPage_DDR3.TabIndex = 3;
            this.tabPage_DDR3.Text = "DDR3";
            this.tabPage_DDR3.UseVisualStyleBackColor = true;
            // 
            // numericUpDown_PBUF_0
            // 
            this.numericUpDown_PBUF_0.Hexadecimal = true;
            this.numericUpDown_PBUF_0.Location = new System.Drawing.Point(184, 15);
            this.numericUpDown_PBUF_0.Maximum = new decimal(new int[] {
            -1,
            0,
            0,
            0});
            this.numericUpDown_PBUF_0.Name = "numericUpDown_PBUF_0";
            this.numericUpDown_PBUF_0.ReadOnly = true;
            this.numericUpDown_PBUF_0.Size = new System.Drawing.Size(128, 20);
            this.numericUpDown_PBUF_0.TabIndex = 62;
            this.numericUpDown_PBUF_0.ValueChanged += new System.EventHandler(this.numericUpDown_PBUF_0_ValueChanged);
            // 
            // label40
            // 
            this.label40.AutoSize = true;
            this.label40.Location = new System.Drawing.Point(3, 17);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(147, 13);
            this.label40.TabIndex = 61;
            this.label40.Text = "Par-Buffer-0 Memory Address:";
            // 
            // tabControl_debugControls
            // 
            this.tabControl_debugControls.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl_debugControls.Controls.Add(this.tabPage_DDR3);
            this.tabControl_debugControls.Controls.Add(this.tabPage_FMC);
            this.tabControl_debugControls.Controls.Add(this.tabPage_SPI);
            this.tabControl_debugControls.Controls.Add(this.tabPage_DebugStream);
            this.tabControl_debugControls.Location = new System.Drawing.Point(12, 124);
            this.tabControl_debugControls.Multiline = true;
            this.tabControl_debugControls.Name = "tabControl_debugControls";
            this.tabControl_debugControls.SelectedIndex = 0;
            this.tabControl_debugControls.Size = new System.Drawing.Size(323, 182);
            this.tabControl_debugControls.TabIndex = 35;
            // 
            // tabPage_DebugStream
            // 
            this.tabPage_DebugStream.Controls.Add(this.checkBox_OutputAsHex);
            this.tabPage_DebugStream.Controls.Add(this.label_ChooseFolder);
            this.tabPage_DebugStream.Controls.Add(this.button_ChooseFolder);
            this.tabPage_DebugStream.Controls.Add(this.textBox_ChooseFolder);
            this.tabPage_DebugStream.Controls.Add(this.checkBox_OverwriteStream);
            this.tabPage_DebugStream.Controls.Add(this.label_BaseFileName);
            this.tabPage_DebugStream.Controls.Add(this.textBox_BaseFileName);
            this.tabPage_DebugStream.Controls.Add(this.checkBox_EnableDebugStream);
            this.tabPage_DebugStream.Location = new System.Drawing.Point(4, 22);
            this.tabPage_DebugStream.Name = "tabPage_DebugStream";
            this.tabPage_DebugStream.Size = new System.Drawing.Size(315, 156);
            this.tabPage_DebugStream.TabIndex = 6;
            this.tabPage_DebugStream.Text = "Debug Stream";
            this.tabPage_DebugStream.UseVisualStyleBackColor = true;
            // 
            // checkBox_OutputAsHex
            // 
            this.checkBox_OutputAsHex.AutoSize = true;
            this.checkBox_OutputAsHex.Location = new System.Drawing.Point(6, 55);
            this.checkBox_OutputAsHex.Name = "checkBox_OutputAsHex";
            this.checkBox_OutputAsHex.Size = new System.Drawing.Size(102, 17);
            this.checkBox_OutputAsHex.TabIndex = 7;
            this.checkBox_OutputAsHex.Text = "Use Hex Output";
            this.checkBox_OutputAsHex.UseVisualStyleBackColor = true;
            this.checkBox_OutputAsHex.CheckedChanged += new System.EventHandler(this.checkBox_OutputAsHex_CheckedChanged);
            // 
            // label_ChooseFolder
            // 
            this.label_ChooseFolder.AutoSize = true;
            this.label_ChooseFolder.Location = new System.Drawing.Point(3, 105);
            this.label_ChooseFolder.Name = "label_ChooseFolder";
            this.label_ChooseFolder.Size = new System.Drawing.Size(78, 13);
            this.label_ChooseFolder.TabIndex = 6;
            this.label_ChooseFolder.Text = "Choose Folder:";
            // 
            // button_ChooseFolder
            // 
            this.button_ChooseFolder.Location = new System.Drawing.Point(272, 123);
            this.button_ChooseFolder.Name = "button_ChooseFolder";
            this.button_ChooseFolder.Size = new System.Drawing.Size(32, 23);
            this.button_ChooseFolder.TabIndex = 5;
            this.button_ChooseFolder.Text = "...";
            this.button_ChooseFolder.UseVisualStyleBackColor = true;
            this.button_ChooseFolder.Click += new System.EventHandler(this.button_ChooseFolder_Click);
            // 
            // textBox_ChooseFolder
            // 
            this.textBox_ChooseFolder.Location = new System.Drawing.Point(5, 124);
            this.textBox_ChooseFolder.Name = "textBox_ChooseFolder";
            this.textBox_ChooseFolder.Size = new System.Drawing.Size(261, 20);
            this.textBox_ChooseFolder.TabIndex = 4;
            // 
            // checkBox_OverwriteStream
            // 
            this.checkBox_OverwriteStream.AutoSize = true;
            this.checkBox_OverwriteStream.Checked = true;
            this.checkBox_OverwriteStream.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_OverwriteStream.Location = new System.Drawing.Point(6, 32);
            this.checkBox_OverwriteStream.Name = "checkBox_OverwriteStream";
            this.checkBox_OverwriteStream.Size = new System.Drawing.Size(71, 17);
            this.checkBox_OverwriteStream.TabIndex = 3;
            this.checkBox_OverwriteStream.Text = "Overwrite";
            this.checkBox_OverwriteStream.UseVisualStyleBackColor = true;
            // 
            // label_BaseFileName
            // 
            this.label_BaseFileName.AutoSize = true;
            this.label_BaseFileName.Location = new System.Drawing.Point(3, 83);
            this.label_BaseFileName.Name = "label_BaseFileName";
            this.label_BaseFileName.Size = new System.Drawing.Size(84, 13);
            this.label_BaseFileName.TabIndex = 2;
            this.label_BaseFileName.Text = "Base File Name:";
            // 
            // textBox_BaseFileName
            // 
            this.textBox_BaseFileName.Location = new System.Drawing.Point(108, 80);
            this.textBox_BaseFileName.Name = "textBox_BaseFileName";
            this.textBox_BaseFileName.Size = new System.Drawing.Size(196, 20);
            this.textBox_BaseFileName.TabIndex = 1;
            this.textBox_BaseFileName.Text = "FpgaDownloadStream.bin";
            // 
            // checkBox_EnableDebugStream
            // 
            this.checkBox_EnableDebugStream.AutoSize = true;
            this.checkBox_EnableDebugStream.Location = new System.Drawing.Point(6, 9);
            this.checkBox_EnableDebugStream.Name = "checkBox_EnableDebugStream";
            this.checkBox_EnableDebugStream.Size = new System.Drawing.Size(130, 17);
            this.checkBox_EnableDebugStream.TabIndex = 0;
            this.checkBox_EnableDebugStream.Text = "Enable Debug Stream";
            this.checkBox_EnableDebugStream.UseVisualStyleBackColor = true;
            // 
            // folderBrowserDialog_ChooseFolder
            // 
            this.folderBrowserDialog_ChooseFolder.RootFolder = System.Environment.SpecialFolder.MyComputer;
            // 
            // Form_advancedDebug
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(347, 347);
            this.Controls.Add(this.tabControl_debugControls);
            this.Controls.Add(this.button_flashLED);
            this.Controls.Add(this.button_refreshFMC);
            this.Controls.Add(this.textBox_P1module);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.textBox_serialNumber);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_advancedDebug";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Advanced";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_advancedDebug_FormClosing);
            this.Load += new System.EventHandler(this.Form_advancedDebug_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabPage_SPI.ResumeLayout(false);
            this.tabPage_SPI.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIaddress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIread)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIwrite)).EndInit();
            this.tabPage_FMC.ResumeLayout(false);
            this.tabPage_FMC.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PlayLength)).EndInit();
            this.tabPage_DDR3.ResumeLayout(false);
            this.tabPage_DDR3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_0)).EndInit();
            this.tabControl_debugControls.ResumeLayout(false);
            this.tabPage_DebugStream.ResumeLayout(false);
            this.tabPage_DebugStream.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox textBox_currentFirmwareVersion;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button button_updateFirmware;
        private System.Windows.Forms.ProgressBar progressBar_firmwareUpdate;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBox_serialNumber;
        private System.Windows.Forms.CheckBox checkBox_trigger_enable;
        private System.Windows.Forms.ComboBox comboBox_trigger_direction;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBox_trigger_option;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBox_clockSource;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBox_P1module;
        private System.Windows.Forms.Button button_refreshFMC;
        private System.Windows.Forms.Button button_flashLED;
        private System.Windows.Forms.Timer timer_refresh;
        private System.Windows.Forms.TabPage tabPage_SPI;
        private System.Windows.Forms.Button button_SPIread;
        private System.Windows.Forms.Button button_SPIwrite;
        private System.Windows.Forms.NumericUpDown numericUpDown_SPIaddress;
        private System.Windows.Forms.NumericUpDown numericUpDown_SPIread;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.NumericUpDown numericUpDown_SPIwrite;
        private System.Windows.Forms.TabPage tabPage_FMC;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBox_PortType;
        private System.Windows.Forms.TextBox textBox_moduleID;
        private System.Windows.Forms.Button SetDualPort;
        private System.Windows.Forms.Button SetSinglePort;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.NumericUpDown numericUpDown_PlayLength;
        private System.Windows.Forms.TabPage tabPage_DDR3;
        private System.Windows.Forms.NumericUpDown numericUpDown_PBUF_0;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.TabControl tabControl_debugControls;
        private System.Windows.Forms.TabPage tabPage_DebugStream;
        private System.Windows.Forms.CheckBox checkBox_EnableDebugStream;
        private System.Windows.Forms.Label label_ChooseFolder;
        private System.Windows.Forms.Button button_ChooseFolder;
        private System.Windows.Forms.TextBox textBox_ChooseFolder;
        private System.Windows.Forms.CheckBox checkBox_OverwriteStream;
        private System.Windows.Forms.Label label_BaseFileName;
        private System.Windows.Forms.TextBox textBox_BaseFileName;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog_ChooseFolder;
        private System.Windows.Forms.CheckBox checkBox_OutputAsHex;
    }
}
