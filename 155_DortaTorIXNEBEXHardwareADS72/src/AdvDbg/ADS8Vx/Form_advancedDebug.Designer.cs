namespace DortaTor.IXNEBEX.Hardware.ADS72.AdvDbg.ADS8Vx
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
            this.label_firmwareLoadingMsg = new System.Windows.Forms.Label();
            this.progressBar_firmwareUpdate = new System.Windows.Forms.ProgressBar();
            this.button_updateFirmware = new System.Windows.Forms.Button();
            this.textBox_currentFirmwareVersion = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.textBox_serialNumber = new System.Windows.Forms.TextBox();
            this.button_restartDevice = new System.Windows.Forms.Button();
            this.comboBox_trigger_option = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBox_trigger_direction = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBox_trigger_enable = new System.Windows.Forms.CheckBox();
            this.comboBox_clockSource = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_hwrev = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.textBox_P1module = new System.Windows.Forms.TextBox();
            this.button_refreshFMC = new System.Windows.Forms.Button();
            this.button_flashLED = new System.Windows.Forms.Button();
            this.timer_refresh = new System.Windows.Forms.Timer(this.components);
            this.tabPage_FPGA = new System.Windows.Forms.TabPage();
            this.button1 = new System.Windows.Forms.Button();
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBox_WriteSODIMM = new System.Windows.Forms.ComboBox();
            this.comboBox_ReadSODIMM = new System.Windows.Forms.ComboBox();
            this.label71 = new System.Windows.Forms.Label();
            this.label70 = new System.Windows.Forms.Label();
            this.numericEdit_FCNTR = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.button_moduleSettings = new System.Windows.Forms.Button();
            this.textBox_moduleID = new System.Windows.Forms.TextBox();
            this.label49 = new System.Windows.Forms.Label();
            this.checkBox_TX_POP = new System.Windows.Forms.CheckBox();
            this.checkBox_TXPOP_LO_STKY = new System.Windows.Forms.CheckBox();
            this.checkBox_TXPOP_HI_STKY = new System.Windows.Forms.CheckBox();
            this.checkBox_UFLOW_STKY = new System.Windows.Forms.CheckBox();
            this.checkBox_RX_PUSH = new System.Windows.Forms.CheckBox();
            this.checkBox_RXPUSH_LO_STKY = new System.Windows.Forms.CheckBox();
            this.checkBox_RXPUSH_HI_STKY = new System.Windows.Forms.CheckBox();
            this.checkBox_OFLOW_STKY = new System.Windows.Forms.CheckBox();
            this.label48 = new System.Windows.Forms.Label();
            this.label47 = new System.Windows.Forms.Label();
            this.numericUpDown_DMA_BC = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_DMA_ADDR = new System.Windows.Forms.NumericUpDown();
            this.label46 = new System.Windows.Forms.Label();
            this.label44 = new System.Windows.Forms.Label();
            this.numericUpDown_FMCselect = new System.Windows.Forms.NumericUpDown();
            this.tabPage_power_V1 = new System.Windows.Forms.TabPage();
            this.checkBox_PD02 = new System.Windows.Forms.CheckBox();
            this.textBox_mgtavcc_1p0v = new System.Windows.Forms.TextBox();
            this.textBox_reg_3p3v = new System.Windows.Forms.TextBox();
            this.textBox_vina_12v = new System.Windows.Forms.TextBox();
            this.textBox_reg_2p5v = new System.Windows.Forms.TextBox();
            this.textBox_vccint_1p0v = new System.Windows.Forms.TextBox();
            this.textBox_mgtavtt_1p2v = new System.Windows.Forms.TextBox();
            this.textBox_vinb_12v = new System.Windows.Forms.TextBox();
            this.textBox_mgtvccaux_1p8v = new System.Windows.Forms.TextBox();
            this.textBox_fmc_3p3v = new System.Windows.Forms.TextBox();
            this.textBox_vcco_1p2v = new System.Windows.Forms.TextBox();
            this.textBox_fmc_1p8v = new System.Windows.Forms.TextBox();
            this.textBox_vcco_1p8v = new System.Windows.Forms.TextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.tabControl_debugControls = new System.Windows.Forms.TabControl();
            this.button_FmcPowerOn = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            this.tabPage_FPGA.SuspendLayout();
            this.tabPage_SPI.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIaddress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIread)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIwrite)).BeginInit();
            this.tabPage_FMC.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_FCNTR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DMA_BC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DMA_ADDR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_FMCselect)).BeginInit();
            this.tabPage_power_V1.SuspendLayout();
            this.tabControl_debugControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.label_firmwareLoadingMsg);
            this.groupBox2.Controls.Add(this.progressBar_firmwareUpdate);
            this.groupBox2.Controls.Add(this.button_updateFirmware);
            this.groupBox2.Controls.Add(this.textBox_currentFirmwareVersion);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Location = new System.Drawing.Point(12, 64);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(323, 66);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Firmware";
            // 
            // label_firmwareLoadingMsg
            // 
            this.label_firmwareLoadingMsg.AutoSize = true;
            this.label_firmwareLoadingMsg.Location = new System.Drawing.Point(139, 47);
            this.label_firmwareLoadingMsg.Name = "label_firmwareLoadingMsg";
            this.label_firmwareLoadingMsg.Size = new System.Drawing.Size(132, 13);
            this.label_firmwareLoadingMsg.TabIndex = 4;
            this.label_firmwareLoadingMsg.Text = "Updating ADS8 firmware...";
            // 
            // progressBar_firmwareUpdate
            // 
            this.progressBar_firmwareUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar_firmwareUpdate.Location = new System.Drawing.Point(234, 17);
            this.progressBar_firmwareUpdate.Name = "progressBar_firmwareUpdate";
            this.progressBar_firmwareUpdate.Size = new System.Drawing.Size(83, 22);
            this.progressBar_firmwareUpdate.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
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
            // button_restartDevice
            // 
            this.button_restartDevice.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_restartDevice.Location = new System.Drawing.Point(12, 646);
            this.button_restartDevice.Name = "button_restartDevice";
            this.button_restartDevice.Size = new System.Drawing.Size(96, 23);
            this.button_restartDevice.TabIndex = 6;
            this.button_restartDevice.Text = "Restart Unit";
            this.button_restartDevice.UseVisualStyleBackColor = true;
            this.button_restartDevice.Click += new System.EventHandler(this.button_restartDevice_Click);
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
            // textBox_hwrev
            // 
            this.textBox_hwrev.Location = new System.Drawing.Point(115, 38);
            this.textBox_hwrev.Name = "textBox_hwrev";
            this.textBox_hwrev.ReadOnly = true;
            this.textBox_hwrev.Size = new System.Drawing.Size(64, 20);
            this.textBox_hwrev.TabIndex = 9;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(9, 41);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(100, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Hardware Revision:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(9, 139);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(86, 13);
            this.label7.TabIndex = 11;
            this.label7.Text = "P1 FMC Module:";
            // 
            // textBox_P1module
            // 
            this.textBox_P1module.Location = new System.Drawing.Point(101, 136);
            this.textBox_P1module.Name = "textBox_P1module";
            this.textBox_P1module.ReadOnly = true;
            this.textBox_P1module.Size = new System.Drawing.Size(170, 20);
            this.textBox_P1module.TabIndex = 12;
            // 
            // button_refreshFMC
            // 
            this.button_refreshFMC.Location = new System.Drawing.Point(277, 136);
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
            this.button_flashLED.Location = new System.Drawing.Point(115, 646);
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
            // tabPage_FPGA
            // 
            this.tabPage_FPGA.Controls.Add(this.button1);
            this.tabPage_FPGA.Location = new System.Drawing.Point(4, 22);
            this.tabPage_FPGA.Name = "tabPage_FPGA";
            this.tabPage_FPGA.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_FPGA.Size = new System.Drawing.Size(315, 564);
            this.tabPage_FPGA.TabIndex = 7;
            this.tabPage_FPGA.Text = "FPGA";
            this.tabPage_FPGA.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(6, 6);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(303, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Soft Reset FPGA";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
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
            this.tabPage_SPI.Size = new System.Drawing.Size(315, 564);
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
            this.tabPage_FMC.Controls.Add(this.groupBox1);
            this.tabPage_FMC.Controls.Add(this.numericEdit_FCNTR);
            this.tabPage_FMC.Controls.Add(this.button_moduleSettings);
            this.tabPage_FMC.Controls.Add(this.textBox_moduleID);
            this.tabPage_FMC.Controls.Add(this.label49);
            this.tabPage_FMC.Controls.Add(this.checkBox_TX_POP);
            this.tabPage_FMC.Controls.Add(this.checkBox_TXPOP_LO_STKY);
            this.tabPage_FMC.Controls.Add(this.checkBox_TXPOP_HI_STKY);
            this.tabPage_FMC.Controls.Add(this.checkBox_UFLOW_STKY);
            this.tabPage_FMC.Controls.Add(this.checkBox_RX_PUSH);
            this.tabPage_FMC.Controls.Add(this.checkBox_RXPUSH_LO_STKY);
            this.tabPage_FMC.Controls.Add(this.checkBox_RXPUSH_HI_STKY);
            this.tabPage_FMC.Controls.Add(this.checkBox_OFLOW_STKY);
            this.tabPage_FMC.Controls.Add(this.label48);
            this.tabPage_FMC.Controls.Add(this.label47);
            this.tabPage_FMC.Controls.Add(this.numericUpDown_DMA_BC);
            this.tabPage_FMC.Controls.Add(this.numericUpDown_DMA_ADDR);
            this.tabPage_FMC.Controls.Add(this.label46);
            this.tabPage_FMC.Controls.Add(this.label44);
            this.tabPage_FMC.Controls.Add(this.numericUpDown_FMCselect);
            this.tabPage_FMC.Location = new System.Drawing.Point(4, 22);
            this.tabPage_FMC.Name = "tabPage_FMC";
            this.tabPage_FMC.Size = new System.Drawing.Size(315, 564);
            this.tabPage_FMC.TabIndex = 4;
            this.tabPage_FMC.Text = "FMC";
            this.tabPage_FMC.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboBox_WriteSODIMM);
            this.groupBox1.Controls.Add(this.comboBox_ReadSODIMM);
            this.groupBox1.Controls.Add(this.label71);
            this.groupBox1.Controls.Add(this.label70);
            this.groupBox1.Location = new System.Drawing.Point(3, 245);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(309, 76);
            this.groupBox1.TabIndex = 86;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "SODIMM Mapping";
            // 
            // comboBox_WriteSODIMM
            // 
            this.comboBox_WriteSODIMM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_WriteSODIMM.FormattingEnabled = true;
            this.comboBox_WriteSODIMM.Items.AddRange(new object[] {
            "SODIMM 1",
            "SODIMM 2"});
            this.comboBox_WriteSODIMM.Location = new System.Drawing.Point(126, 46);
            this.comboBox_WriteSODIMM.Name = "comboBox_WriteSODIMM";
            this.comboBox_WriteSODIMM.Size = new System.Drawing.Size(82, 21);
            this.comboBox_WriteSODIMM.TabIndex = 3;
            this.comboBox_WriteSODIMM.SelectionChangeCommitted += new System.EventHandler(this.comboBox_WriteSODIMM_SelectionChangeCommitted);
            // 
            // comboBox_ReadSODIMM
            // 
            this.comboBox_ReadSODIMM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ReadSODIMM.FormattingEnabled = true;
            this.comboBox_ReadSODIMM.Items.AddRange(new object[] {
            "SODIMM 1",
            "SODIMM 2"});
            this.comboBox_ReadSODIMM.Location = new System.Drawing.Point(126, 19);
            this.comboBox_ReadSODIMM.Name = "comboBox_ReadSODIMM";
            this.comboBox_ReadSODIMM.Size = new System.Drawing.Size(82, 21);
            this.comboBox_ReadSODIMM.TabIndex = 2;
            this.comboBox_ReadSODIMM.SelectionChangeCommitted += new System.EventHandler(this.comboBox_ReadSODIMM_SelectionChangeCommitted);
            // 
            // label71
            // 
            this.label71.AutoSize = true;
            this.label71.Location = new System.Drawing.Point(6, 49);
            this.label71.Name = "label71";
            this.label71.Size = new System.Drawing.Size(113, 13);
            this.label71.TabIndex = 1;
            this.label71.Text = "Write (ADC) SODIMM:";
            // 
            // label70
            // 
            this.label70.AutoSize = true;
            this.label70.Location = new System.Drawing.Point(6, 22);
            this.label70.Name = "label70";
            this.label70.Size = new System.Drawing.Size(114, 13);
            this.label70.TabIndex = 0;
            this.label70.Text = "Read (DAC) SODIMM:";
            // 
            // numericEdit_FCNTR
            // 
            this.numericEdit_FCNTR.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_FCNTR.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.numericEdit_FCNTR.InteractionMode = default(NationalInstruments.UI.NumericEditInteractionModes);
            this.numericEdit_FCNTR.Location = new System.Drawing.Point(196, 81);
            this.numericEdit_FCNTR.Name = "numericEdit_FCNTR";
            this.numericEdit_FCNTR.Size = new System.Drawing.Size(116, 20);
            this.numericEdit_FCNTR.TabIndex = 85;
            this.numericEdit_FCNTR.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // button_moduleSettings
            // 
            this.button_moduleSettings.Location = new System.Drawing.Point(3, 353);
            this.button_moduleSettings.Name = "button_moduleSettings";
            this.button_moduleSettings.Size = new System.Drawing.Size(309, 23);
            this.button_moduleSettings.TabIndex = 84;
            this.button_moduleSettings.Text = "Module Settings";
            this.button_moduleSettings.UseVisualStyleBackColor = true;
            this.button_moduleSettings.Click += new System.EventHandler(this.button_moduleSettings_Click);
            // 
            // textBox_moduleID
            // 
            this.textBox_moduleID.Location = new System.Drawing.Point(68, 327);
            this.textBox_moduleID.Name = "textBox_moduleID";
            this.textBox_moduleID.Size = new System.Drawing.Size(244, 20);
            this.textBox_moduleID.TabIndex = 83;
            // 
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.Location = new System.Drawing.Point(3, 330);
            this.label49.Name = "label49";
            this.label49.Size = new System.Drawing.Size(59, 13);
            this.label49.TabIndex = 82;
            this.label49.Text = "Module ID:";
            // 
            // checkBox_TX_POP
            // 
            this.checkBox_TX_POP.AutoCheck = false;
            this.checkBox_TX_POP.AutoSize = true;
            this.checkBox_TX_POP.Location = new System.Drawing.Point(3, 222);
            this.checkBox_TX_POP.Name = "checkBox_TX_POP";
            this.checkBox_TX_POP.Size = new System.Drawing.Size(208, 17);
            this.checkBox_TX_POP.TabIndex = 81;
            this.checkBox_TX_POP.Text = "TX_POP Transmit Data from Memmory";
            this.checkBox_TX_POP.UseVisualStyleBackColor = true;
            // 
            // checkBox_TXPOP_LO_STKY
            // 
            this.checkBox_TXPOP_LO_STKY.AutoCheck = false;
            this.checkBox_TXPOP_LO_STKY.AutoSize = true;
            this.checkBox_TXPOP_LO_STKY.Location = new System.Drawing.Point(96, 199);
            this.checkBox_TXPOP_LO_STKY.Name = "checkBox_TXPOP_LO_STKY";
            this.checkBox_TXPOP_LO_STKY.Size = new System.Drawing.Size(85, 17);
            this.checkBox_TXPOP_LO_STKY.TabIndex = 80;
            this.checkBox_TXPOP_LO_STKY.Text = "TXPOP Low";
            this.checkBox_TXPOP_LO_STKY.UseVisualStyleBackColor = true;
            // 
            // checkBox_TXPOP_HI_STKY
            // 
            this.checkBox_TXPOP_HI_STKY.AutoCheck = false;
            this.checkBox_TXPOP_HI_STKY.AutoSize = true;
            this.checkBox_TXPOP_HI_STKY.Location = new System.Drawing.Point(3, 199);
            this.checkBox_TXPOP_HI_STKY.Name = "checkBox_TXPOP_HI_STKY";
            this.checkBox_TXPOP_HI_STKY.Size = new System.Drawing.Size(87, 17);
            this.checkBox_TXPOP_HI_STKY.TabIndex = 79;
            this.checkBox_TXPOP_HI_STKY.Text = "TXPOP High";
            this.checkBox_TXPOP_HI_STKY.UseVisualStyleBackColor = true;
            // 
            // checkBox_UFLOW_STKY
            // 
            this.checkBox_UFLOW_STKY.AutoCheck = false;
            this.checkBox_UFLOW_STKY.AutoSize = true;
            this.checkBox_UFLOW_STKY.Location = new System.Drawing.Point(3, 176);
            this.checkBox_UFLOW_STKY.Name = "checkBox_UFLOW_STKY";
            this.checkBox_UFLOW_STKY.Size = new System.Drawing.Size(141, 17);
            this.checkBox_UFLOW_STKY.TabIndex = 78;
            this.checkBox_UFLOW_STKY.Text = "DREAD FIFO Underflow";
            this.checkBox_UFLOW_STKY.UseVisualStyleBackColor = true;
            // 
            // checkBox_RX_PUSH
            // 
            this.checkBox_RX_PUSH.AutoCheck = false;
            this.checkBox_RX_PUSH.AutoSize = true;
            this.checkBox_RX_PUSH.Location = new System.Drawing.Point(3, 153);
            this.checkBox_RX_PUSH.Name = "checkBox_RX_PUSH";
            this.checkBox_RX_PUSH.Size = new System.Drawing.Size(203, 17);
            this.checkBox_RX_PUSH.TabIndex = 77;
            this.checkBox_RX_PUSH.Text = "RX Push Received Data into Memory";
            this.checkBox_RX_PUSH.UseVisualStyleBackColor = true;
            // 
            // checkBox_RXPUSH_LO_STKY
            // 
            this.checkBox_RXPUSH_LO_STKY.AutoCheck = false;
            this.checkBox_RXPUSH_LO_STKY.AutoSize = true;
            this.checkBox_RXPUSH_LO_STKY.Location = new System.Drawing.Point(105, 130);
            this.checkBox_RXPUSH_LO_STKY.Name = "checkBox_RXPUSH_LO_STKY";
            this.checkBox_RXPUSH_LO_STKY.Size = new System.Drawing.Size(94, 17);
            this.checkBox_RXPUSH_LO_STKY.TabIndex = 76;
            this.checkBox_RXPUSH_LO_STKY.Text = "RXPUSH Low";
            this.checkBox_RXPUSH_LO_STKY.UseVisualStyleBackColor = true;
            // 
            // checkBox_RXPUSH_HI_STKY
            // 
            this.checkBox_RXPUSH_HI_STKY.AutoCheck = false;
            this.checkBox_RXPUSH_HI_STKY.AutoSize = true;
            this.checkBox_RXPUSH_HI_STKY.Location = new System.Drawing.Point(3, 130);
            this.checkBox_RXPUSH_HI_STKY.Name = "checkBox_RXPUSH_HI_STKY";
            this.checkBox_RXPUSH_HI_STKY.Size = new System.Drawing.Size(96, 17);
            this.checkBox_RXPUSH_HI_STKY.TabIndex = 75;
            this.checkBox_RXPUSH_HI_STKY.Text = "RXPUSH High";
            this.checkBox_RXPUSH_HI_STKY.UseVisualStyleBackColor = true;
            // 
            // checkBox_OFLOW_STKY
            // 
            this.checkBox_OFLOW_STKY.AutoCheck = false;
            this.checkBox_OFLOW_STKY.AutoSize = true;
            this.checkBox_OFLOW_STKY.Location = new System.Drawing.Point(3, 107);
            this.checkBox_OFLOW_STKY.Name = "checkBox_OFLOW_STKY";
            this.checkBox_OFLOW_STKY.Size = new System.Drawing.Size(141, 17);
            this.checkBox_OFLOW_STKY.TabIndex = 74;
            this.checkBox_OFLOW_STKY.Text = "DWRITE FIFO Overflow";
            this.checkBox_OFLOW_STKY.UseVisualStyleBackColor = true;
            // 
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Location = new System.Drawing.Point(3, 83);
            this.label48.Name = "label48";
            this.label48.Size = new System.Drawing.Size(90, 13);
            this.label48.TabIndex = 72;
            this.label48.Text = "Clock Frequency:";
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Location = new System.Drawing.Point(3, 57);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(89, 13);
            this.label47.TabIndex = 71;
            this.label47.Text = "DMA Byte Count:";
            // 
            // numericUpDown_DMA_BC
            // 
            this.numericUpDown_DMA_BC.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_DMA_BC.Hexadecimal = true;
            this.numericUpDown_DMA_BC.Location = new System.Drawing.Point(196, 55);
            this.numericUpDown_DMA_BC.Maximum = new decimal(new int[] {
            -1,
            0,
            0,
            0});
            this.numericUpDown_DMA_BC.Name = "numericUpDown_DMA_BC";
            this.numericUpDown_DMA_BC.Size = new System.Drawing.Size(116, 20);
            this.numericUpDown_DMA_BC.TabIndex = 70;
            this.numericUpDown_DMA_BC.ValueChanged += new System.EventHandler(this.numericUpDown_DMA_BC_ValueChanged);
            // 
            // numericUpDown_DMA_ADDR
            // 
            this.numericUpDown_DMA_ADDR.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_DMA_ADDR.Hexadecimal = true;
            this.numericUpDown_DMA_ADDR.Location = new System.Drawing.Point(196, 29);
            this.numericUpDown_DMA_ADDR.Maximum = new decimal(new int[] {
            -1,
            0,
            0,
            0});
            this.numericUpDown_DMA_ADDR.Name = "numericUpDown_DMA_ADDR";
            this.numericUpDown_DMA_ADDR.Size = new System.Drawing.Size(116, 20);
            this.numericUpDown_DMA_ADDR.TabIndex = 68;
            this.numericUpDown_DMA_ADDR.ValueChanged += new System.EventHandler(this.numericUpDown_DMA_ADDR_ValueChanged);
            // 
            // label46
            // 
            this.label46.AutoSize = true;
            this.label46.Location = new System.Drawing.Point(3, 31);
            this.label46.Name = "label46";
            this.label46.Size = new System.Drawing.Size(100, 13);
            this.label46.TabIndex = 67;
            this.label46.Text = "DMA Start Address:";
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Location = new System.Drawing.Point(3, 5);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(70, 13);
            this.label44.TabIndex = 62;
            this.label44.Text = "FMC Module:";
            // 
            // numericUpDown_FMCselect
            // 
            this.numericUpDown_FMCselect.Location = new System.Drawing.Point(79, 3);
            this.numericUpDown_FMCselect.Maximum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericUpDown_FMCselect.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_FMCselect.Name = "numericUpDown_FMCselect";
            this.numericUpDown_FMCselect.Size = new System.Drawing.Size(32, 20);
            this.numericUpDown_FMCselect.TabIndex = 61;
            this.numericUpDown_FMCselect.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_FMCselect.ValueChanged += new System.EventHandler(this.numericUpDown_FMCselect_ValueChanged);
            // 
            // tabPage_power_V1
            // 
            this.tabPage_power_V1.Controls.Add(this.checkBox_PD02);
            this.tabPage_power_V1.Controls.Add(this.textBox_mgtavcc_1p0v);
            this.tabPage_power_V1.Controls.Add(this.textBox_reg_3p3v);
            this.tabPage_power_V1.Controls.Add(this.textBox_vina_12v);
            this.tabPage_power_V1.Controls.Add(this.textBox_reg_2p5v);
            this.tabPage_power_V1.Controls.Add(this.textBox_vccint_1p0v);
            this.tabPage_power_V1.Controls.Add(this.textBox_mgtavtt_1p2v);
            this.tabPage_power_V1.Controls.Add(this.textBox_vinb_12v);
            this.tabPage_power_V1.Controls.Add(this.textBox_mgtvccaux_1p8v);
            this.tabPage_power_V1.Controls.Add(this.textBox_fmc_3p3v);
            this.tabPage_power_V1.Controls.Add(this.textBox_vcco_1p2v);
            this.tabPage_power_V1.Controls.Add(this.textBox_fmc_1p8v);
            this.tabPage_power_V1.Controls.Add(this.textBox_vcco_1p8v);
            this.tabPage_power_V1.Controls.Add(this.label23);
            this.tabPage_power_V1.Controls.Add(this.label9);
            this.tabPage_power_V1.Controls.Add(this.label22);
            this.tabPage_power_V1.Controls.Add(this.label12);
            this.tabPage_power_V1.Controls.Add(this.label11);
            this.tabPage_power_V1.Controls.Add(this.label13);
            this.tabPage_power_V1.Controls.Add(this.label19);
            this.tabPage_power_V1.Controls.Add(this.label15);
            this.tabPage_power_V1.Controls.Add(this.label18);
            this.tabPage_power_V1.Controls.Add(this.label14);
            this.tabPage_power_V1.Controls.Add(this.label17);
            this.tabPage_power_V1.Controls.Add(this.label16);
            this.tabPage_power_V1.Location = new System.Drawing.Point(4, 22);
            this.tabPage_power_V1.Name = "tabPage_power_V1";
            this.tabPage_power_V1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_power_V1.Size = new System.Drawing.Size(315, 426);
            this.tabPage_power_V1.TabIndex = 0;
            this.tabPage_power_V1.Text = "Power";
            this.tabPage_power_V1.UseVisualStyleBackColor = true;
            // 
            // checkBox_PD02
            // 
            this.checkBox_PD02.AutoSize = true;
            this.checkBox_PD02.Location = new System.Drawing.Point(6, 370);
            this.checkBox_PD02.Name = "checkBox_PD02";
            this.checkBox_PD02.Size = new System.Drawing.Size(291, 17);
            this.checkBox_PD02.TabIndex = 54;
            this.checkBox_PD02.Text = "FMC Power Enabled (12P0V, 3P3V, and FMC-P1 VADJ)";
            this.checkBox_PD02.UseVisualStyleBackColor = true;
            this.checkBox_PD02.CheckedChanged += new System.EventHandler(this.checkBox_PD02_CheckedChanged);
            // 
            // textBox_mgtavcc_1p0v
            // 
            this.textBox_mgtavcc_1p0v.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_mgtavcc_1p0v.Location = new System.Drawing.Point(197, 84);
            this.textBox_mgtavcc_1p0v.Name = "textBox_mgtavcc_1p0v";
            this.textBox_mgtavcc_1p0v.ReadOnly = true;
            this.textBox_mgtavcc_1p0v.Size = new System.Drawing.Size(112, 20);
            this.textBox_mgtavcc_1p0v.TabIndex = 53;
            // 
            // textBox_reg_3p3v
            // 
            this.textBox_reg_3p3v.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_reg_3p3v.Location = new System.Drawing.Point(197, 6);
            this.textBox_reg_3p3v.Name = "textBox_reg_3p3v";
            this.textBox_reg_3p3v.ReadOnly = true;
            this.textBox_reg_3p3v.Size = new System.Drawing.Size(112, 20);
            this.textBox_reg_3p3v.TabIndex = 39;
            // 
            // textBox_vina_12v
            // 
            this.textBox_vina_12v.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_vina_12v.Location = new System.Drawing.Point(197, 266);
            this.textBox_vina_12v.Name = "textBox_vina_12v";
            this.textBox_vina_12v.ReadOnly = true;
            this.textBox_vina_12v.Size = new System.Drawing.Size(112, 20);
            this.textBox_vina_12v.TabIndex = 51;
            // 
            // textBox_reg_2p5v
            // 
            this.textBox_reg_2p5v.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_reg_2p5v.Location = new System.Drawing.Point(197, 32);
            this.textBox_reg_2p5v.Name = "textBox_reg_2p5v";
            this.textBox_reg_2p5v.ReadOnly = true;
            this.textBox_reg_2p5v.Size = new System.Drawing.Size(112, 20);
            this.textBox_reg_2p5v.TabIndex = 18;
            // 
            // textBox_vccint_1p0v
            // 
            this.textBox_vccint_1p0v.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_vccint_1p0v.Location = new System.Drawing.Point(197, 58);
            this.textBox_vccint_1p0v.Name = "textBox_vccint_1p0v";
            this.textBox_vccint_1p0v.ReadOnly = true;
            this.textBox_vccint_1p0v.Size = new System.Drawing.Size(112, 20);
            this.textBox_vccint_1p0v.TabIndex = 26;
            // 
            // textBox_mgtavtt_1p2v
            // 
            this.textBox_mgtavtt_1p2v.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_mgtavtt_1p2v.Location = new System.Drawing.Point(197, 110);
            this.textBox_mgtavtt_1p2v.Name = "textBox_mgtavtt_1p2v";
            this.textBox_mgtavtt_1p2v.ReadOnly = true;
            this.textBox_mgtavtt_1p2v.Size = new System.Drawing.Size(112, 20);
            this.textBox_mgtavtt_1p2v.TabIndex = 31;
            // 
            // textBox_vinb_12v
            // 
            this.textBox_vinb_12v.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_vinb_12v.Location = new System.Drawing.Point(197, 292);
            this.textBox_vinb_12v.Name = "textBox_vinb_12v";
            this.textBox_vinb_12v.ReadOnly = true;
            this.textBox_vinb_12v.Size = new System.Drawing.Size(112, 20);
            this.textBox_vinb_12v.TabIndex = 45;
            // 
            // textBox_mgtvccaux_1p8v
            // 
            this.textBox_mgtvccaux_1p8v.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_mgtvccaux_1p8v.Location = new System.Drawing.Point(197, 136);
            this.textBox_mgtvccaux_1p8v.Name = "textBox_mgtvccaux_1p8v";
            this.textBox_mgtvccaux_1p8v.ReadOnly = true;
            this.textBox_mgtvccaux_1p8v.Size = new System.Drawing.Size(112, 20);
            this.textBox_mgtvccaux_1p8v.TabIndex = 33;
            // 
            // textBox_fmc_3p3v
            // 
            this.textBox_fmc_3p3v.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_fmc_3p3v.Location = new System.Drawing.Point(197, 240);
            this.textBox_fmc_3p3v.Name = "textBox_fmc_3p3v";
            this.textBox_fmc_3p3v.ReadOnly = true;
            this.textBox_fmc_3p3v.Size = new System.Drawing.Size(112, 20);
            this.textBox_fmc_3p3v.TabIndex = 43;
            // 
            // textBox_vcco_1p2v
            // 
            this.textBox_vcco_1p2v.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_vcco_1p2v.Location = new System.Drawing.Point(197, 162);
            this.textBox_vcco_1p2v.Name = "textBox_vcco_1p2v";
            this.textBox_vcco_1p2v.ReadOnly = true;
            this.textBox_vcco_1p2v.Size = new System.Drawing.Size(112, 20);
            this.textBox_vcco_1p2v.TabIndex = 35;
            // 
            // textBox_fmc_1p8v
            // 
            this.textBox_fmc_1p8v.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_fmc_1p8v.Location = new System.Drawing.Point(197, 214);
            this.textBox_fmc_1p8v.Name = "textBox_fmc_1p8v";
            this.textBox_fmc_1p8v.ReadOnly = true;
            this.textBox_fmc_1p8v.Size = new System.Drawing.Size(112, 20);
            this.textBox_fmc_1p8v.TabIndex = 41;
            // 
            // textBox_vcco_1p8v
            // 
            this.textBox_vcco_1p8v.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_vcco_1p8v.Location = new System.Drawing.Point(197, 188);
            this.textBox_vcco_1p8v.Name = "textBox_vcco_1p8v";
            this.textBox_vcco_1p8v.ReadOnly = true;
            this.textBox_vcco_1p8v.Size = new System.Drawing.Size(112, 20);
            this.textBox_vcco_1p8v.TabIndex = 37;
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(6, 87);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(94, 13);
            this.label23.TabIndex = 52;
            this.label23.Text = "MGTAVCC_1P0V:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 35);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(65, 13);
            this.label9.TabIndex = 16;
            this.label9.Text = "REG_2P5V:";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(6, 269);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(60, 13);
            this.label22.TabIndex = 50;
            this.label22.Text = "VINA_12V:";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(6, 61);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(81, 13);
            this.label12.TabIndex = 25;
            this.label12.Text = "VCCINT_1P0V:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(6, 113);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(94, 13);
            this.label11.TabIndex = 30;
            this.label11.Text = "MGTAVTT_1P2V:";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(6, 139);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(109, 13);
            this.label13.TabIndex = 32;
            this.label13.Text = "MGTVCCAUX_1P8V:";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(6, 295);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(60, 13);
            this.label19.TabIndex = 44;
            this.label19.Text = "VINB_12V:";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 165);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(71, 13);
            this.label15.TabIndex = 34;
            this.label15.Text = "VCCO_1P2V:";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(6, 243);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(64, 13);
            this.label18.TabIndex = 42;
            this.label18.Text = "FMC_3P3V:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(6, 191);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(71, 13);
            this.label14.TabIndex = 36;
            this.label14.Text = "VCCO_1P8V:";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(6, 217);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(64, 13);
            this.label17.TabIndex = 40;
            this.label17.Text = "FMC_1P8V:";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(6, 12);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(65, 13);
            this.label16.TabIndex = 38;
            this.label16.Text = "REG_3P3V:";
            // 
            // tabControl_debugControls
            // 
            this.tabControl_debugControls.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl_debugControls.Controls.Add(this.tabPage_power_V1);
            this.tabControl_debugControls.Controls.Add(this.tabPage_FMC);
            this.tabControl_debugControls.Controls.Add(this.tabPage_SPI);
            this.tabControl_debugControls.Controls.Add(this.tabPage_FPGA);
            this.tabControl_debugControls.Location = new System.Drawing.Point(12, 162);
            this.tabControl_debugControls.Multiline = true;
            this.tabControl_debugControls.Name = "tabControl_debugControls";
            this.tabControl_debugControls.SelectedIndex = 0;
            this.tabControl_debugControls.Size = new System.Drawing.Size(323, 452);
            this.tabControl_debugControls.TabIndex = 35;
            // 
            // button_FmcPowerOn
            // 
            this.button_FmcPowerOn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_FmcPowerOn.Location = new System.Drawing.Point(12, 617);
            this.button_FmcPowerOn.Name = "button_FmcPowerOn";
            this.button_FmcPowerOn.Size = new System.Drawing.Size(323, 23);
            this.button_FmcPowerOn.TabIndex = 36;
            this.button_FmcPowerOn.Text = "FMC Power On";
            this.button_FmcPowerOn.UseVisualStyleBackColor = true;
            this.button_FmcPowerOn.Click += new System.EventHandler(this.button_FmcPowerOn_Click);
            // 
            // Form_advancedDebug
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(347, 681);
            this.Controls.Add(this.button_FmcPowerOn);
            this.Controls.Add(this.tabControl_debugControls);
            this.Controls.Add(this.button_flashLED);
            this.Controls.Add(this.button_refreshFMC);
            this.Controls.Add(this.textBox_P1module);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.textBox_hwrev);
            this.Controls.Add(this.button_restartDevice);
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
            this.tabPage_FPGA.ResumeLayout(false);
            this.tabPage_SPI.ResumeLayout(false);
            this.tabPage_SPI.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIaddress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIread)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIwrite)).EndInit();
            this.tabPage_FMC.ResumeLayout(false);
            this.tabPage_FMC.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_FCNTR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DMA_BC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DMA_ADDR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_FMCselect)).EndInit();
            this.tabPage_power_V1.ResumeLayout(false);
            this.tabPage_power_V1.PerformLayout();
            this.tabControl_debugControls.ResumeLayout(false);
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
        private System.Windows.Forms.Button button_restartDevice;
        private System.Windows.Forms.CheckBox checkBox_trigger_enable;
        private System.Windows.Forms.ComboBox comboBox_trigger_direction;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBox_trigger_option;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBox_clockSource;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_hwrev;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBox_P1module;
        private System.Windows.Forms.Button button_refreshFMC;
        private System.Windows.Forms.Button button_flashLED;
        private System.Windows.Forms.Timer timer_refresh;
        private System.Windows.Forms.TabPage tabPage_FPGA;
        private System.Windows.Forms.Button button1;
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
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox comboBox_WriteSODIMM;
        private System.Windows.Forms.ComboBox comboBox_ReadSODIMM;
        private System.Windows.Forms.Label label71;
        private System.Windows.Forms.Label label70;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_FCNTR;
        private System.Windows.Forms.Button button_moduleSettings;
        private System.Windows.Forms.TextBox textBox_moduleID;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.CheckBox checkBox_TX_POP;
        private System.Windows.Forms.CheckBox checkBox_TXPOP_LO_STKY;
        private System.Windows.Forms.CheckBox checkBox_TXPOP_HI_STKY;
        private System.Windows.Forms.CheckBox checkBox_UFLOW_STKY;
        private System.Windows.Forms.CheckBox checkBox_RX_PUSH;
        private System.Windows.Forms.CheckBox checkBox_RXPUSH_LO_STKY;
        private System.Windows.Forms.CheckBox checkBox_RXPUSH_HI_STKY;
        private System.Windows.Forms.CheckBox checkBox_OFLOW_STKY;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.NumericUpDown numericUpDown_DMA_BC;
        private System.Windows.Forms.NumericUpDown numericUpDown_DMA_ADDR;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.NumericUpDown numericUpDown_FMCselect;
        private System.Windows.Forms.TabPage tabPage_power_V1;
        private System.Windows.Forms.CheckBox checkBox_PD02;
        private System.Windows.Forms.TextBox textBox_mgtavcc_1p0v;
        private System.Windows.Forms.TextBox textBox_reg_3p3v;
        private System.Windows.Forms.TextBox textBox_vina_12v;
        private System.Windows.Forms.TextBox textBox_reg_2p5v;
        private System.Windows.Forms.TextBox textBox_vccint_1p0v;
        private System.Windows.Forms.TextBox textBox_mgtavtt_1p2v;
        private System.Windows.Forms.TextBox textBox_vinb_12v;
        private System.Windows.Forms.TextBox textBox_mgtvccaux_1p8v;
        private System.Windows.Forms.TextBox textBox_fmc_3p3v;
        private System.Windows.Forms.TextBox textBox_vcco_1p2v;
        private System.Windows.Forms.TextBox textBox_fmc_1p8v;
        private System.Windows.Forms.TextBox textBox_vcco_1p8v;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TabControl tabControl_debugControls;
        private System.Windows.Forms.Label label_firmwareLoadingMsg;
        private System.Windows.Forms.Button button_FmcPowerOn;
    }
}
