namespace DortaTor.IXNEBEX.Hardware.ADS72.AdvDbg.KCU105
{
    partial class Form_advancedDebug
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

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
            this.label8 = new System.Windows.Forms.Label();
            this.textBox_P2module = new System.Windows.Forms.TextBox();
            this.button_refreshFMC = new System.Windows.Forms.Button();
            this.button_flashLED = new System.Windows.Forms.Button();
            this.button_powercycle = new System.Windows.Forms.Button();
            this.timer_refresh = new System.Windows.Forms.Timer(this.components);
            this.tabPage_FPGA = new System.Windows.Forms.TabPage();
            this.button1 = new System.Windows.Forms.Button();
            this.tabPage_SPI = new System.Windows.Forms.TabPage();
            this.numericUpDown_SPIwrite = new System.Windows.Forms.NumericUpDown();
            this.label50 = new System.Windows.Forms.Label();
            this.label45 = new System.Windows.Forms.Label();
            this.label51 = new System.Windows.Forms.Label();
            this.numericUpDown_SPIread = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_SPIaddress = new System.Windows.Forms.NumericUpDown();
            this.button_SPIwrite = new System.Windows.Forms.Button();
            this.button_SPIread = new System.Windows.Forms.Button();
            this.tabPage_FMC = new System.Windows.Forms.TabPage();
            this.numericUpDown_FMCselect = new System.Windows.Forms.NumericUpDown();
            this.label44 = new System.Windows.Forms.Label();
            this.label46 = new System.Windows.Forms.Label();
            this.numericUpDown_DMA_ADDR = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_DMA_BC = new System.Windows.Forms.NumericUpDown();
            this.label47 = new System.Windows.Forms.Label();
            this.label48 = new System.Windows.Forms.Label();
            this.checkBox_OFLOW_STKY = new System.Windows.Forms.CheckBox();
            this.checkBox_RXPUSH_HI_STKY = new System.Windows.Forms.CheckBox();
            this.checkBox_RXPUSH_LO_STKY = new System.Windows.Forms.CheckBox();
            this.checkBox_RX_PUSH = new System.Windows.Forms.CheckBox();
            this.checkBox_UFLOW_STKY = new System.Windows.Forms.CheckBox();
            this.checkBox_TXPOP_HI_STKY = new System.Windows.Forms.CheckBox();
            this.checkBox_TXPOP_LO_STKY = new System.Windows.Forms.CheckBox();
            this.checkBox_TX_POP = new System.Windows.Forms.CheckBox();
            this.label49 = new System.Windows.Forms.Label();
            this.textBox_moduleID = new System.Windows.Forms.TextBox();
            this.button_moduleSettings = new System.Windows.Forms.Button();
            this.numericEdit_FCNTR = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label70 = new System.Windows.Forms.Label();
            this.label71 = new System.Windows.Forms.Label();
            this.comboBox_ReadSODIMM = new System.Windows.Forms.ComboBox();
            this.comboBox_WriteSODIMM = new System.Windows.Forms.ComboBox();
            this.tabPage_DDR3 = new System.Windows.Forms.TabPage();
            this.checkBox_BIST_RO = new System.Windows.Forms.CheckBox();
            this.checkBox_BIST_ERROR = new System.Windows.Forms.CheckBox();
            this.checkBox_BIST_CONT = new System.Windows.Forms.CheckBox();
            this.checkBox_AINC_PB0 = new System.Windows.Forms.CheckBox();
            this.checkBox_BIST_RUN = new System.Windows.Forms.CheckBox();
            this.checkBox_AINC_PB1 = new System.Windows.Forms.CheckBox();
            this.label34 = new System.Windows.Forms.Label();
            this.checkBox_AINC_PB2 = new System.Windows.Forms.CheckBox();
            this.numericUpDown_MSize = new System.Windows.Forms.NumericUpDown();
            this.checkBox_AINC_PB3 = new System.Windows.Forms.CheckBox();
            this.numericUpDown_B_WCNTR = new System.Windows.Forms.NumericUpDown();
            this.checkBox_MIG_Wr_FIFO_Rdy = new System.Windows.Forms.CheckBox();
            this.label35 = new System.Windows.Forms.Label();
            this.checkBox_MIG_Cmd_FIFO_Rdy = new System.Windows.Forms.CheckBox();
            this.numericUpDown_B_RCNTR = new System.Windows.Forms.NumericUpDown();
            this.checkBox_MIG_CAL_Done = new System.Windows.Forms.CheckBox();
            this.label36 = new System.Windows.Forms.Label();
            this.checkBox_MIG_RST_In = new System.Windows.Forms.CheckBox();
            this.numericUpDown_BE_ADDR = new System.Windows.Forms.NumericUpDown();
            this.checkBox_F_UFLOW = new System.Windows.Forms.CheckBox();
            this.label37 = new System.Windows.Forms.Label();
            this.checkBox_F_OFLOW = new System.Windows.Forms.CheckBox();
            this.numericUpDown_BE_SYND = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_DDRselect = new System.Windows.Forms.NumericUpDown();
            this.label38 = new System.Windows.Forms.Label();
            this.label39 = new System.Windows.Forms.Label();
            this.label40 = new System.Windows.Forms.Label();
            this.numericUpDown_PBUF_0 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_PBUF_1 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_PBUF_2 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_PBUF_3 = new System.Windows.Forms.NumericUpDown();
            this.label41 = new System.Windows.Forms.Label();
            this.label42 = new System.Windows.Forms.Label();
            this.label43 = new System.Windows.Forms.Label();
            this.comboBox_B_TYPE = new System.Windows.Forms.ComboBox();
            this.label56 = new System.Windows.Forms.Label();
            this.label57 = new System.Windows.Forms.Label();
            this.textBox_ddr_dcntr = new System.Windows.Forms.TextBox();
            this.tabControl_debugControls = new System.Windows.Forms.TabControl();
            this.groupBox2.SuspendLayout();
            this.tabPage_FPGA.SuspendLayout();
            this.tabPage_SPI.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIwrite)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIread)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIaddress)).BeginInit();
            this.tabPage_FMC.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_FMCselect)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DMA_ADDR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DMA_BC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_FCNTR)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.tabPage_DDR3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_MSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_B_WCNTR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_B_RCNTR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_BE_ADDR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_BE_SYND)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DDRselect)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_0)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_3)).BeginInit();
            this.tabControl_debugControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.progressBar_firmwareUpdate);
            this.groupBox2.Controls.Add(this.button_updateFirmware);
            this.groupBox2.Controls.Add(this.textBox_currentFirmwareVersion);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Location = new System.Drawing.Point(12, 64);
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
            // 
            // textBox_currentFirmwareVersion
            // 
            this.textBox_currentFirmwareVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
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
            this.textBox_serialNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_serialNumber.Location = new System.Drawing.Point(91, 12);
            this.textBox_serialNumber.Name = "textBox_serialNumber";
            this.textBox_serialNumber.ReadOnly = true;
            this.textBox_serialNumber.Size = new System.Drawing.Size(244, 20);
            this.textBox_serialNumber.TabIndex = 3;
            // 
            // button_restartDevice
            // 
            this.button_restartDevice.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_restartDevice.Location = new System.Drawing.Point(12, 784);
            this.button_restartDevice.Name = "button_restartDevice";
            this.button_restartDevice.Size = new System.Drawing.Size(96, 23);
            this.button_restartDevice.TabIndex = 6;
            this.button_restartDevice.Text = "Restart Unit";
            this.button_restartDevice.UseVisualStyleBackColor = true;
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
            this.label7.Location = new System.Drawing.Point(9, 129);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(86, 13);
            this.label7.TabIndex = 11;
            this.label7.Text = "P1 FMC Module:";
            // 
            // textBox_P1module
            // 
            this.textBox_P1module.Location = new System.Drawing.Point(101, 126);
            this.textBox_P1module.Name = "textBox_P1module";
            this.textBox_P1module.ReadOnly = true;
            this.textBox_P1module.Size = new System.Drawing.Size(170, 20);
            this.textBox_P1module.TabIndex = 12;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(9, 155);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(86, 13);
            this.label8.TabIndex = 13;
            this.label8.Text = "P2 FMC Module:";
            // 
            // textBox_P2module
            // 
            this.textBox_P2module.Location = new System.Drawing.Point(101, 152);
            this.textBox_P2module.Name = "textBox_P2module";
            this.textBox_P2module.ReadOnly = true;
            this.textBox_P2module.Size = new System.Drawing.Size(170, 20);
            this.textBox_P2module.TabIndex = 14;
            // 
            // button_refreshFMC
            // 
            this.button_refreshFMC.Location = new System.Drawing.Point(277, 126);
            this.button_refreshFMC.Name = "button_refreshFMC";
            this.button_refreshFMC.Size = new System.Drawing.Size(57, 46);
            this.button_refreshFMC.TabIndex = 15;
            this.button_refreshFMC.Text = "Refresh";
            this.button_refreshFMC.UseVisualStyleBackColor = true;
            this.button_refreshFMC.Click += new System.EventHandler(this.button_refreshFMC_Click);
            // 
            // button_flashLED
            // 
            this.button_flashLED.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_flashLED.Location = new System.Drawing.Point(115, 784);
            this.button_flashLED.Name = "button_flashLED";
            this.button_flashLED.Size = new System.Drawing.Size(75, 23);
            this.button_flashLED.TabIndex = 31;
            this.button_flashLED.Text = "Flash LED";
            this.button_flashLED.UseVisualStyleBackColor = true;
            // 
            // button_powercycle
            // 
            this.button_powercycle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_powercycle.Location = new System.Drawing.Point(196, 784);
            this.button_powercycle.Name = "button_powercycle";
            this.button_powercycle.Size = new System.Drawing.Size(110, 23);
            this.button_powercycle.TabIndex = 32;
            this.button_powercycle.Text = "Power Cycle Unit";
            this.button_powercycle.UseVisualStyleBackColor = true;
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
            this.tabPage_FPGA.Size = new System.Drawing.Size(315, 574);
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
            this.tabPage_SPI.Size = new System.Drawing.Size(315, 574);
            this.tabPage_SPI.TabIndex = 5;
            this.tabPage_SPI.Text = "SPI";
            this.tabPage_SPI.UseVisualStyleBackColor = true;
            // 
            // numericUpDown_SPIwrite
            // 
            this.numericUpDown_SPIwrite.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_SPIwrite.Hexadecimal = true;
            this.numericUpDown_SPIwrite.Location = new System.Drawing.Point(58, 29);
            this.numericUpDown_SPIwrite.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericUpDown_SPIwrite.Name = "numericUpDown_SPIwrite";
            this.numericUpDown_SPIwrite.Size = new System.Drawing.Size(56, 20);
            this.numericUpDown_SPIwrite.TabIndex = 3;
            this.numericUpDown_SPIwrite.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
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
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Location = new System.Drawing.Point(4, 57);
            this.label45.Name = "label45";
            this.label45.Size = new System.Drawing.Size(36, 13);
            this.label45.TabIndex = 4;
            this.label45.Text = "Read:";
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
            // numericUpDown_SPIread
            // 
            this.numericUpDown_SPIread.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_SPIread.Hexadecimal = true;
            this.numericUpDown_SPIread.Location = new System.Drawing.Point(58, 55);
            this.numericUpDown_SPIread.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericUpDown_SPIread.Name = "numericUpDown_SPIread";
            this.numericUpDown_SPIread.ReadOnly = true;
            this.numericUpDown_SPIread.Size = new System.Drawing.Size(56, 20);
            this.numericUpDown_SPIread.TabIndex = 5;
            this.numericUpDown_SPIread.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // numericUpDown_SPIaddress
            // 
            this.numericUpDown_SPIaddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_SPIaddress.Hexadecimal = true;
            this.numericUpDown_SPIaddress.Location = new System.Drawing.Point(58, 3);
            this.numericUpDown_SPIaddress.Maximum = new decimal(new int[] { 32767, 0, 0, 0 });
            this.numericUpDown_SPIaddress.Name = "numericUpDown_SPIaddress";
            this.numericUpDown_SPIaddress.Size = new System.Drawing.Size(56, 20);
            this.numericUpDown_SPIaddress.TabIndex = 1;
            this.numericUpDown_SPIaddress.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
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
            this.tabPage_FMC.Size = new System.Drawing.Size(315, 574);
            this.tabPage_FMC.TabIndex = 4;
            this.tabPage_FMC.Text = "FMC";
            this.tabPage_FMC.UseVisualStyleBackColor = true;
            // 
            // numericUpDown_FMCselect
            // 
            this.numericUpDown_FMCselect.Location = new System.Drawing.Point(79, 3);
            this.numericUpDown_FMCselect.Maximum = new decimal(new int[] { 2, 0, 0, 0 });
            this.numericUpDown_FMCselect.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown_FMCselect.Name = "numericUpDown_FMCselect";
            this.numericUpDown_FMCselect.Size = new System.Drawing.Size(32, 20);
            this.numericUpDown_FMCselect.TabIndex = 61;
            this.numericUpDown_FMCselect.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown_FMCselect.ValueChanged += new System.EventHandler(this.numericUpDown_FMCselect_ValueChanged);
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
            // label46
            // 
            this.label46.AutoSize = true;
            this.label46.Location = new System.Drawing.Point(3, 31);
            this.label46.Name = "label46";
            this.label46.Size = new System.Drawing.Size(100, 13);
            this.label46.TabIndex = 67;
            this.label46.Text = "DMA Start Address:";
            // 
            // numericUpDown_DMA_ADDR
            // 
            this.numericUpDown_DMA_ADDR.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_DMA_ADDR.Hexadecimal = true;
            this.numericUpDown_DMA_ADDR.Location = new System.Drawing.Point(196, 29);
            this.numericUpDown_DMA_ADDR.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
            this.numericUpDown_DMA_ADDR.Name = "numericUpDown_DMA_ADDR";
            this.numericUpDown_DMA_ADDR.Size = new System.Drawing.Size(116, 20);
            this.numericUpDown_DMA_ADDR.TabIndex = 68;
            this.numericUpDown_DMA_ADDR.ValueChanged += new System.EventHandler(this.numericUpDown_DMA_ADDR_ValueChanged);
            // 
            // numericUpDown_DMA_BC
            // 
            this.numericUpDown_DMA_BC.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_DMA_BC.Hexadecimal = true;
            this.numericUpDown_DMA_BC.Location = new System.Drawing.Point(196, 55);
            this.numericUpDown_DMA_BC.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
            this.numericUpDown_DMA_BC.Name = "numericUpDown_DMA_BC";
            this.numericUpDown_DMA_BC.Size = new System.Drawing.Size(116, 20);
            this.numericUpDown_DMA_BC.TabIndex = 70;
            this.numericUpDown_DMA_BC.ValueChanged += new System.EventHandler(this.numericUpDown_DMA_BC_ValueChanged);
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
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Location = new System.Drawing.Point(3, 83);
            this.label48.Name = "label48";
            this.label48.Size = new System.Drawing.Size(90, 13);
            this.label48.TabIndex = 72;
            this.label48.Text = "Clock Frequency:";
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
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.Location = new System.Drawing.Point(3, 330);
            this.label49.Name = "label49";
            this.label49.Size = new System.Drawing.Size(59, 13);
            this.label49.TabIndex = 82;
            this.label49.Text = "Module ID:";
            // 
            // textBox_moduleID
            // 
            this.textBox_moduleID.Location = new System.Drawing.Point(68, 327);
            this.textBox_moduleID.Name = "textBox_moduleID";
            this.textBox_moduleID.Size = new System.Drawing.Size(244, 20);
            this.textBox_moduleID.TabIndex = 83;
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
            // numericEdit_FCNTR
            // 
            this.numericEdit_FCNTR.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_FCNTR.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S\'Hz\'", true);
            this.numericEdit_FCNTR.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.Indicator;
            this.numericEdit_FCNTR.Location = new System.Drawing.Point(196, 81);
            this.numericEdit_FCNTR.Name = "numericEdit_FCNTR";
            this.numericEdit_FCNTR.Size = new System.Drawing.Size(116, 20);
            this.numericEdit_FCNTR.TabIndex = 85;
            this.numericEdit_FCNTR.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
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
            // label70
            // 
            this.label70.AutoSize = true;
            this.label70.Location = new System.Drawing.Point(6, 22);
            this.label70.Name = "label70";
            this.label70.Size = new System.Drawing.Size(114, 13);
            this.label70.TabIndex = 0;
            this.label70.Text = "Read (DAC) SODIMM:";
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
            // tabPage_DDR3
            // 
            this.tabPage_DDR3.Controls.Add(this.textBox_ddr_dcntr);
            this.tabPage_DDR3.Controls.Add(this.label57);
            this.tabPage_DDR3.Controls.Add(this.label56);
            this.tabPage_DDR3.Controls.Add(this.comboBox_B_TYPE);
            this.tabPage_DDR3.Controls.Add(this.label43);
            this.tabPage_DDR3.Controls.Add(this.label42);
            this.tabPage_DDR3.Controls.Add(this.label41);
            this.tabPage_DDR3.Controls.Add(this.numericUpDown_PBUF_3);
            this.tabPage_DDR3.Controls.Add(this.numericUpDown_PBUF_2);
            this.tabPage_DDR3.Controls.Add(this.numericUpDown_PBUF_1);
            this.tabPage_DDR3.Controls.Add(this.numericUpDown_PBUF_0);
            this.tabPage_DDR3.Controls.Add(this.label40);
            this.tabPage_DDR3.Controls.Add(this.label39);
            this.tabPage_DDR3.Controls.Add(this.label38);
            this.tabPage_DDR3.Controls.Add(this.numericUpDown_DDRselect);
            this.tabPage_DDR3.Controls.Add(this.numericUpDown_BE_SYND);
            this.tabPage_DDR3.Controls.Add(this.checkBox_F_OFLOW);
            this.tabPage_DDR3.Controls.Add(this.label37);
            this.tabPage_DDR3.Controls.Add(this.checkBox_F_UFLOW);
            this.tabPage_DDR3.Controls.Add(this.numericUpDown_BE_ADDR);
            this.tabPage_DDR3.Controls.Add(this.checkBox_MIG_RST_In);
            this.tabPage_DDR3.Controls.Add(this.label36);
            this.tabPage_DDR3.Controls.Add(this.checkBox_MIG_CAL_Done);
            this.tabPage_DDR3.Controls.Add(this.numericUpDown_B_RCNTR);
            this.tabPage_DDR3.Controls.Add(this.checkBox_MIG_Cmd_FIFO_Rdy);
            this.tabPage_DDR3.Controls.Add(this.label35);
            this.tabPage_DDR3.Controls.Add(this.checkBox_MIG_Wr_FIFO_Rdy);
            this.tabPage_DDR3.Controls.Add(this.numericUpDown_B_WCNTR);
            this.tabPage_DDR3.Controls.Add(this.checkBox_AINC_PB3);
            this.tabPage_DDR3.Controls.Add(this.numericUpDown_MSize);
            this.tabPage_DDR3.Controls.Add(this.checkBox_AINC_PB2);
            this.tabPage_DDR3.Controls.Add(this.label34);
            this.tabPage_DDR3.Controls.Add(this.checkBox_AINC_PB1);
            this.tabPage_DDR3.Controls.Add(this.checkBox_BIST_RUN);
            this.tabPage_DDR3.Controls.Add(this.checkBox_AINC_PB0);
            this.tabPage_DDR3.Controls.Add(this.checkBox_BIST_CONT);
            this.tabPage_DDR3.Controls.Add(this.checkBox_BIST_ERROR);
            this.tabPage_DDR3.Controls.Add(this.checkBox_BIST_RO);
            this.tabPage_DDR3.Location = new System.Drawing.Point(4, 22);
            this.tabPage_DDR3.Name = "tabPage_DDR3";
            this.tabPage_DDR3.Size = new System.Drawing.Size(315, 574);
            this.tabPage_DDR3.TabIndex = 3;
            this.tabPage_DDR3.Text = "DDR3";
            this.tabPage_DDR3.UseVisualStyleBackColor = true;
            // 
            // checkBox_BIST_RO
            // 
            this.checkBox_BIST_RO.AutoSize = true;
            this.checkBox_BIST_RO.Location = new System.Drawing.Point(3, 282);
            this.checkBox_BIST_RO.Name = "checkBox_BIST_RO";
            this.checkBox_BIST_RO.Size = new System.Drawing.Size(103, 17);
            this.checkBox_BIST_RO.TabIndex = 47;
            this.checkBox_BIST_RO.Text = "BIST Read-Only";
            this.checkBox_BIST_RO.UseVisualStyleBackColor = true;
            this.checkBox_BIST_RO.CheckedChanged += new System.EventHandler(this.checkBox_BIST_CSR_CheckedChanged);
            // 
            // checkBox_BIST_ERROR
            // 
            this.checkBox_BIST_ERROR.AutoCheck = false;
            this.checkBox_BIST_ERROR.AutoSize = true;
            this.checkBox_BIST_ERROR.Location = new System.Drawing.Point(3, 259);
            this.checkBox_BIST_ERROR.Name = "checkBox_BIST_ERROR";
            this.checkBox_BIST_ERROR.Size = new System.Drawing.Size(75, 17);
            this.checkBox_BIST_ERROR.TabIndex = 46;
            this.checkBox_BIST_ERROR.Text = "BIST Error";
            this.checkBox_BIST_ERROR.UseVisualStyleBackColor = true;
            // 
            // checkBox_BIST_CONT
            // 
            this.checkBox_BIST_CONT.AutoSize = true;
            this.checkBox_BIST_CONT.Location = new System.Drawing.Point(3, 305);
            this.checkBox_BIST_CONT.Name = "checkBox_BIST_CONT";
            this.checkBox_BIST_CONT.Size = new System.Drawing.Size(106, 17);
            this.checkBox_BIST_CONT.TabIndex = 48;
            this.checkBox_BIST_CONT.Text = "BIST Continuous";
            this.checkBox_BIST_CONT.UseVisualStyleBackColor = true;
            this.checkBox_BIST_CONT.CheckedChanged += new System.EventHandler(this.checkBox_BIST_CSR_CheckedChanged);
            // 
            // checkBox_AINC_PB0
            // 
            this.checkBox_AINC_PB0.AutoSize = true;
            this.checkBox_AINC_PB0.Location = new System.Drawing.Point(3, 236);
            this.checkBox_AINC_PB0.Name = "checkBox_AINC_PB0";
            this.checkBox_AINC_PB0.Size = new System.Drawing.Size(181, 17);
            this.checkBox_AINC_PB0.TabIndex = 45;
            this.checkBox_AINC_PB0.Text = "Auto-Increment PBUF_0 address";
            this.checkBox_AINC_PB0.UseVisualStyleBackColor = true;
            this.checkBox_AINC_PB0.CheckedChanged += new System.EventHandler(this.checkBox_AINC_PBx_CheckedChanged);
            // 
            // checkBox_BIST_RUN
            // 
            this.checkBox_BIST_RUN.AutoSize = true;
            this.checkBox_BIST_RUN.Location = new System.Drawing.Point(3, 328);
            this.checkBox_BIST_RUN.Name = "checkBox_BIST_RUN";
            this.checkBox_BIST_RUN.Size = new System.Drawing.Size(73, 17);
            this.checkBox_BIST_RUN.TabIndex = 49;
            this.checkBox_BIST_RUN.Text = "BIST Run";
            this.checkBox_BIST_RUN.UseVisualStyleBackColor = true;
            this.checkBox_BIST_RUN.CheckedChanged += new System.EventHandler(this.checkBox_BIST_CSR_CheckedChanged);
            // 
            // checkBox_AINC_PB1
            // 
            this.checkBox_AINC_PB1.AutoSize = true;
            this.checkBox_AINC_PB1.Location = new System.Drawing.Point(3, 213);
            this.checkBox_AINC_PB1.Name = "checkBox_AINC_PB1";
            this.checkBox_AINC_PB1.Size = new System.Drawing.Size(181, 17);
            this.checkBox_AINC_PB1.TabIndex = 44;
            this.checkBox_AINC_PB1.Text = "Auto-Increment PBUF_1 address";
            this.checkBox_AINC_PB1.UseVisualStyleBackColor = true;
            this.checkBox_AINC_PB1.CheckedChanged += new System.EventHandler(this.checkBox_AINC_PBx_CheckedChanged);
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(154, 88);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(158, 13);
            this.label34.TabIndex = 50;
            this.label34.Text = "Memory Size:                        MB";
            // 
            // checkBox_AINC_PB2
            // 
            this.checkBox_AINC_PB2.AutoSize = true;
            this.checkBox_AINC_PB2.Location = new System.Drawing.Point(3, 190);
            this.checkBox_AINC_PB2.Name = "checkBox_AINC_PB2";
            this.checkBox_AINC_PB2.Size = new System.Drawing.Size(181, 17);
            this.checkBox_AINC_PB2.TabIndex = 43;
            this.checkBox_AINC_PB2.Text = "Auto-Increment PBUF_2 address";
            this.checkBox_AINC_PB2.UseVisualStyleBackColor = true;
            this.checkBox_AINC_PB2.CheckedChanged += new System.EventHandler(this.checkBox_AINC_PBx_CheckedChanged);
            // 
            // numericUpDown_MSize
            // 
            this.numericUpDown_MSize.Location = new System.Drawing.Point(230, 86);
            this.numericUpDown_MSize.Maximum = new decimal(new int[] { 4096, 0, 0, 0 });
            this.numericUpDown_MSize.Name = "numericUpDown_MSize";
            this.numericUpDown_MSize.Size = new System.Drawing.Size(58, 20);
            this.numericUpDown_MSize.TabIndex = 51;
            this.numericUpDown_MSize.ThousandsSeparator = true;
            this.numericUpDown_MSize.ValueChanged += new System.EventHandler(this.numericUpDown_MSize_ValueChanged);
            // 
            // checkBox_AINC_PB3
            // 
            this.checkBox_AINC_PB3.AutoSize = true;
            this.checkBox_AINC_PB3.Location = new System.Drawing.Point(3, 167);
            this.checkBox_AINC_PB3.Name = "checkBox_AINC_PB3";
            this.checkBox_AINC_PB3.Size = new System.Drawing.Size(181, 17);
            this.checkBox_AINC_PB3.TabIndex = 42;
            this.checkBox_AINC_PB3.Text = "Auto-Increment PBUF_3 address";
            this.checkBox_AINC_PB3.UseVisualStyleBackColor = true;
            this.checkBox_AINC_PB3.CheckedChanged += new System.EventHandler(this.checkBox_AINC_PBx_CheckedChanged);
            // 
            // numericUpDown_B_WCNTR
            // 
            this.numericUpDown_B_WCNTR.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_B_WCNTR.Hexadecimal = true;
            this.numericUpDown_B_WCNTR.Increment = new decimal(new int[] { 0, 0, 0, 0 });
            this.numericUpDown_B_WCNTR.Location = new System.Drawing.Point(184, 346);
            this.numericUpDown_B_WCNTR.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
            this.numericUpDown_B_WCNTR.Name = "numericUpDown_B_WCNTR";
            this.numericUpDown_B_WCNTR.ReadOnly = true;
            this.numericUpDown_B_WCNTR.Size = new System.Drawing.Size(128, 20);
            this.numericUpDown_B_WCNTR.TabIndex = 52;
            // 
            // checkBox_MIG_Wr_FIFO_Rdy
            // 
            this.checkBox_MIG_Wr_FIFO_Rdy.AutoCheck = false;
            this.checkBox_MIG_Wr_FIFO_Rdy.AutoSize = true;
            this.checkBox_MIG_Wr_FIFO_Rdy.Location = new System.Drawing.Point(3, 144);
            this.checkBox_MIG_Wr_FIFO_Rdy.Name = "checkBox_MIG_Wr_FIFO_Rdy";
            this.checkBox_MIG_Wr_FIFO_Rdy.Size = new System.Drawing.Size(134, 17);
            this.checkBox_MIG_Wr_FIFO_Rdy.TabIndex = 41;
            this.checkBox_MIG_Wr_FIFO_Rdy.Text = "MIG Write FIFO Ready";
            this.checkBox_MIG_Wr_FIFO_Rdy.UseVisualStyleBackColor = true;
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(3, 348);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(102, 13);
            this.label35.TabIndex = 53;
            this.label35.Text = "BIST Write Counter:";
            // 
            // checkBox_MIG_Cmd_FIFO_Rdy
            // 
            this.checkBox_MIG_Cmd_FIFO_Rdy.AutoCheck = false;
            this.checkBox_MIG_Cmd_FIFO_Rdy.AutoSize = true;
            this.checkBox_MIG_Cmd_FIFO_Rdy.Location = new System.Drawing.Point(3, 121);
            this.checkBox_MIG_Cmd_FIFO_Rdy.Name = "checkBox_MIG_Cmd_FIFO_Rdy";
            this.checkBox_MIG_Cmd_FIFO_Rdy.Size = new System.Drawing.Size(156, 17);
            this.checkBox_MIG_Cmd_FIFO_Rdy.TabIndex = 40;
            this.checkBox_MIG_Cmd_FIFO_Rdy.Text = "MIG Command FIFO Ready";
            this.checkBox_MIG_Cmd_FIFO_Rdy.UseVisualStyleBackColor = true;
            // 
            // numericUpDown_B_RCNTR
            // 
            this.numericUpDown_B_RCNTR.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_B_RCNTR.Hexadecimal = true;
            this.numericUpDown_B_RCNTR.Increment = new decimal(new int[] { 0, 0, 0, 0 });
            this.numericUpDown_B_RCNTR.Location = new System.Drawing.Point(184, 372);
            this.numericUpDown_B_RCNTR.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
            this.numericUpDown_B_RCNTR.Name = "numericUpDown_B_RCNTR";
            this.numericUpDown_B_RCNTR.ReadOnly = true;
            this.numericUpDown_B_RCNTR.Size = new System.Drawing.Size(128, 20);
            this.numericUpDown_B_RCNTR.TabIndex = 54;
            // 
            // checkBox_MIG_CAL_Done
            // 
            this.checkBox_MIG_CAL_Done.AutoCheck = false;
            this.checkBox_MIG_CAL_Done.AutoSize = true;
            this.checkBox_MIG_CAL_Done.Location = new System.Drawing.Point(3, 98);
            this.checkBox_MIG_CAL_Done.Name = "checkBox_MIG_CAL_Done";
            this.checkBox_MIG_CAL_Done.Size = new System.Drawing.Size(127, 17);
            this.checkBox_MIG_CAL_Done.TabIndex = 39;
            this.checkBox_MIG_CAL_Done.Text = "MIG Calibration Done";
            this.checkBox_MIG_CAL_Done.UseVisualStyleBackColor = true;
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(3, 374);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(103, 13);
            this.label36.TabIndex = 55;
            this.label36.Text = "BIST Read Counter:";
            // 
            // checkBox_MIG_RST_In
            // 
            this.checkBox_MIG_RST_In.AutoCheck = false;
            this.checkBox_MIG_RST_In.AutoSize = true;
            this.checkBox_MIG_RST_In.Location = new System.Drawing.Point(3, 75);
            this.checkBox_MIG_RST_In.Name = "checkBox_MIG_RST_In";
            this.checkBox_MIG_RST_In.Size = new System.Drawing.Size(124, 17);
            this.checkBox_MIG_RST_In.TabIndex = 38;
            this.checkBox_MIG_RST_In.Text = "MIG Controller Reset";
            this.checkBox_MIG_RST_In.UseVisualStyleBackColor = true;
            // 
            // numericUpDown_BE_ADDR
            // 
            this.numericUpDown_BE_ADDR.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_BE_ADDR.Hexadecimal = true;
            this.numericUpDown_BE_ADDR.Increment = new decimal(new int[] { 0, 0, 0, 0 });
            this.numericUpDown_BE_ADDR.Location = new System.Drawing.Point(184, 398);
            this.numericUpDown_BE_ADDR.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
            this.numericUpDown_BE_ADDR.Name = "numericUpDown_BE_ADDR";
            this.numericUpDown_BE_ADDR.ReadOnly = true;
            this.numericUpDown_BE_ADDR.Size = new System.Drawing.Size(128, 20);
            this.numericUpDown_BE_ADDR.TabIndex = 56;
            // 
            // checkBox_F_UFLOW
            // 
            this.checkBox_F_UFLOW.AutoCheck = false;
            this.checkBox_F_UFLOW.AutoSize = true;
            this.checkBox_F_UFLOW.Location = new System.Drawing.Point(3, 52);
            this.checkBox_F_UFLOW.Name = "checkBox_F_UFLOW";
            this.checkBox_F_UFLOW.Size = new System.Drawing.Size(151, 17);
            this.checkBox_F_UFLOW.TabIndex = 37;
            this.checkBox_F_UFLOW.Text = "Read-Tag FIFO Underflow";
            this.checkBox_F_UFLOW.UseVisualStyleBackColor = true;
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(3, 400);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(100, 13);
            this.label37.TabIndex = 57;
            this.label37.Text = "BIST Error Address:";
            // 
            // checkBox_F_OFLOW
            // 
            this.checkBox_F_OFLOW.AutoCheck = false;
            this.checkBox_F_OFLOW.AutoSize = true;
            this.checkBox_F_OFLOW.Location = new System.Drawing.Point(3, 29);
            this.checkBox_F_OFLOW.Name = "checkBox_F_OFLOW";
            this.checkBox_F_OFLOW.Size = new System.Drawing.Size(145, 17);
            this.checkBox_F_OFLOW.TabIndex = 36;
            this.checkBox_F_OFLOW.Text = "Read-Tag FIFO Overflow";
            this.checkBox_F_OFLOW.UseVisualStyleBackColor = true;
            // 
            // numericUpDown_BE_SYND
            // 
            this.numericUpDown_BE_SYND.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDown_BE_SYND.Hexadecimal = true;
            this.numericUpDown_BE_SYND.Increment = new decimal(new int[] { 0, 0, 0, 0 });
            this.numericUpDown_BE_SYND.Location = new System.Drawing.Point(184, 424);
            this.numericUpDown_BE_SYND.Maximum = new decimal(new int[] { -1, 2147483647, 0, 0 });
            this.numericUpDown_BE_SYND.Minimum = new decimal(new int[] { 0, -2147483648, 0, -2147483648 });
            this.numericUpDown_BE_SYND.Name = "numericUpDown_BE_SYND";
            this.numericUpDown_BE_SYND.ReadOnly = true;
            this.numericUpDown_BE_SYND.Size = new System.Drawing.Size(128, 20);
            this.numericUpDown_BE_SYND.TabIndex = 58;
            // 
            // numericUpDown_DDRselect
            // 
            this.numericUpDown_DDRselect.Location = new System.Drawing.Point(87, 3);
            this.numericUpDown_DDRselect.Maximum = new decimal(new int[] { 2, 0, 0, 0 });
            this.numericUpDown_DDRselect.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown_DDRselect.Name = "numericUpDown_DDRselect";
            this.numericUpDown_DDRselect.Size = new System.Drawing.Size(32, 20);
            this.numericUpDown_DDRselect.TabIndex = 35;
            this.numericUpDown_DDRselect.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown_DDRselect.ValueChanged += new System.EventHandler(this.numericUpDown_DDRselect_ValueChanged);
            // 
            // label38
            // 
            this.label38.AutoSize = true;
            this.label38.Location = new System.Drawing.Point(3, 426);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(99, 13);
            this.label38.TabIndex = 59;
            this.label38.Text = "BIST SYNDROME:";
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Location = new System.Drawing.Point(3, 5);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(78, 13);
            this.label39.TabIndex = 60;
            this.label39.Text = "DDR3 Module:";
            // 
            // label40
            // 
            this.label40.AutoSize = true;
            this.label40.Location = new System.Drawing.Point(3, 452);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(147, 13);
            this.label40.TabIndex = 61;
            this.label40.Text = "Par-Buffer-0 Memory Address:";
            // 
            // numericUpDown_PBUF_0
            // 
            this.numericUpDown_PBUF_0.Hexadecimal = true;
            this.numericUpDown_PBUF_0.Location = new System.Drawing.Point(184, 450);
            this.numericUpDown_PBUF_0.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
            this.numericUpDown_PBUF_0.Name = "numericUpDown_PBUF_0";
            this.numericUpDown_PBUF_0.Size = new System.Drawing.Size(128, 20);
            this.numericUpDown_PBUF_0.TabIndex = 62;
            this.numericUpDown_PBUF_0.ValueChanged += new System.EventHandler(this.numericUpDown_PBUF_0_ValueChanged);
            // 
            // numericUpDown_PBUF_1
            // 
            this.numericUpDown_PBUF_1.Hexadecimal = true;
            this.numericUpDown_PBUF_1.Location = new System.Drawing.Point(184, 476);
            this.numericUpDown_PBUF_1.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
            this.numericUpDown_PBUF_1.Name = "numericUpDown_PBUF_1";
            this.numericUpDown_PBUF_1.Size = new System.Drawing.Size(128, 20);
            this.numericUpDown_PBUF_1.TabIndex = 63;
            this.numericUpDown_PBUF_1.ValueChanged += new System.EventHandler(this.numericUpDown_PBUF_1_ValueChanged);
            // 
            // numericUpDown_PBUF_2
            // 
            this.numericUpDown_PBUF_2.Hexadecimal = true;
            this.numericUpDown_PBUF_2.Location = new System.Drawing.Point(184, 502);
            this.numericUpDown_PBUF_2.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
            this.numericUpDown_PBUF_2.Name = "numericUpDown_PBUF_2";
            this.numericUpDown_PBUF_2.Size = new System.Drawing.Size(128, 20);
            this.numericUpDown_PBUF_2.TabIndex = 64;
            this.numericUpDown_PBUF_2.ValueChanged += new System.EventHandler(this.numericUpDown_PBUF_2_ValueChanged);
            // 
            // numericUpDown_PBUF_3
            // 
            this.numericUpDown_PBUF_3.Hexadecimal = true;
            this.numericUpDown_PBUF_3.Location = new System.Drawing.Point(184, 528);
            this.numericUpDown_PBUF_3.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
            this.numericUpDown_PBUF_3.Name = "numericUpDown_PBUF_3";
            this.numericUpDown_PBUF_3.Size = new System.Drawing.Size(128, 20);
            this.numericUpDown_PBUF_3.TabIndex = 65;
            this.numericUpDown_PBUF_3.ValueChanged += new System.EventHandler(this.numericUpDown_PBUF_3_ValueChanged);
            // 
            // label41
            // 
            this.label41.AutoSize = true;
            this.label41.Location = new System.Drawing.Point(3, 478);
            this.label41.Name = "label41";
            this.label41.Size = new System.Drawing.Size(147, 13);
            this.label41.TabIndex = 66;
            this.label41.Text = "Par-Buffer-1 Memory Address:";
            // 
            // label42
            // 
            this.label42.AutoSize = true;
            this.label42.Location = new System.Drawing.Point(3, 504);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(147, 13);
            this.label42.TabIndex = 62;
            this.label42.Text = "Par-Buffer-2 Memory Address:";
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Location = new System.Drawing.Point(3, 530);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(147, 13);
            this.label43.TabIndex = 67;
            this.label43.Text = "Par-Buffer-3 Memory Address:";
            // 
            // comboBox_B_TYPE
            // 
            this.comboBox_B_TYPE.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_B_TYPE.FormattingEnabled = true;
            this.comboBox_B_TYPE.Items.AddRange(new object[] {
            "Data = Address",
            "PRBS7",
            "PRBS23",
            "PRBS31"});
            this.comboBox_B_TYPE.Location = new System.Drawing.Point(191, 282);
            this.comboBox_B_TYPE.Name = "comboBox_B_TYPE";
            this.comboBox_B_TYPE.Size = new System.Drawing.Size(121, 21);
            this.comboBox_B_TYPE.TabIndex = 68;
            this.comboBox_B_TYPE.SelectionChangeCommitted += new System.EventHandler(this.comboBox_B_TYPE_SelectionChangeCommitted);
            // 
            // label56
            // 
            this.label56.AutoSize = true;
            this.label56.Location = new System.Drawing.Point(188, 266);
            this.label56.Name = "label56";
            this.label56.Size = new System.Drawing.Size(61, 13);
            this.label56.TabIndex = 69;
            this.label56.Text = "BIST Type:";
            // 
            // label57
            // 
            this.label57.AutoSize = true;
            this.label57.Location = new System.Drawing.Point(214, 5);
            this.label57.Name = "label57";
            this.label57.Size = new System.Drawing.Size(64, 13);
            this.label57.TabIndex = 70;
            this.label57.Text = "DDR Clock:";
            // 
            // textBox_ddr_dcntr
            // 
            this.textBox_ddr_dcntr.Location = new System.Drawing.Point(217, 21);
            this.textBox_ddr_dcntr.Name = "textBox_ddr_dcntr";
            this.textBox_ddr_dcntr.ReadOnly = true;
            this.textBox_ddr_dcntr.Size = new System.Drawing.Size(88, 20);
            this.textBox_ddr_dcntr.TabIndex = 71;
            // 
            // tabControl_debugControls
            // 
            this.tabControl_debugControls.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl_debugControls.Controls.Add(this.tabPage_DDR3);
            this.tabControl_debugControls.Controls.Add(this.tabPage_FMC);
            this.tabControl_debugControls.Controls.Add(this.tabPage_SPI);
            this.tabControl_debugControls.Controls.Add(this.tabPage_FPGA);
            this.tabControl_debugControls.Location = new System.Drawing.Point(12, 178);
            this.tabControl_debugControls.Multiline = true;
            this.tabControl_debugControls.Name = "tabControl_debugControls";
            this.tabControl_debugControls.SelectedIndex = 0;
            this.tabControl_debugControls.Size = new System.Drawing.Size(323, 600);
            this.tabControl_debugControls.TabIndex = 35;
            // 
            // Form_advancedDebug
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(347, 819);
            this.Controls.Add(this.tabControl_debugControls);
            this.Controls.Add(this.button_powercycle);
            this.Controls.Add(this.button_flashLED);
            this.Controls.Add(this.button_refreshFMC);
            this.Controls.Add(this.textBox_P2module);
            this.Controls.Add(this.label8);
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
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIwrite)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIread)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIaddress)).EndInit();
            this.tabPage_FMC.ResumeLayout(false);
            this.tabPage_FMC.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_FMCselect)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DMA_ADDR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DMA_BC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_FCNTR)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPage_DDR3.ResumeLayout(false);
            this.tabPage_DDR3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_MSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_B_WCNTR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_B_RCNTR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_BE_ADDR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_BE_SYND)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DDRselect)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_0)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_3)).EndInit();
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
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBox_P2module;
        private System.Windows.Forms.Button button_refreshFMC;
        private System.Windows.Forms.Button button_flashLED;
        private System.Windows.Forms.Button button_powercycle;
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
        private System.Windows.Forms.TabPage tabPage_DDR3;
        private System.Windows.Forms.TextBox textBox_ddr_dcntr;
        private System.Windows.Forms.Label label57;
        private System.Windows.Forms.Label label56;
        private System.Windows.Forms.ComboBox comboBox_B_TYPE;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.NumericUpDown numericUpDown_PBUF_3;
        private System.Windows.Forms.NumericUpDown numericUpDown_PBUF_2;
        private System.Windows.Forms.NumericUpDown numericUpDown_PBUF_1;
        private System.Windows.Forms.NumericUpDown numericUpDown_PBUF_0;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.NumericUpDown numericUpDown_DDRselect;
        private System.Windows.Forms.NumericUpDown numericUpDown_BE_SYND;
        private System.Windows.Forms.CheckBox checkBox_F_OFLOW;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.CheckBox checkBox_F_UFLOW;
        private System.Windows.Forms.NumericUpDown numericUpDown_BE_ADDR;
        private System.Windows.Forms.CheckBox checkBox_MIG_RST_In;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.CheckBox checkBox_MIG_CAL_Done;
        private System.Windows.Forms.NumericUpDown numericUpDown_B_RCNTR;
        private System.Windows.Forms.CheckBox checkBox_MIG_Cmd_FIFO_Rdy;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.CheckBox checkBox_MIG_Wr_FIFO_Rdy;
        private System.Windows.Forms.NumericUpDown numericUpDown_B_WCNTR;
        private System.Windows.Forms.CheckBox checkBox_AINC_PB3;
        private System.Windows.Forms.NumericUpDown numericUpDown_MSize;
        private System.Windows.Forms.CheckBox checkBox_AINC_PB2;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.CheckBox checkBox_AINC_PB1;
        private System.Windows.Forms.CheckBox checkBox_BIST_RUN;
        private System.Windows.Forms.CheckBox checkBox_AINC_PB0;
        private System.Windows.Forms.CheckBox checkBox_BIST_CONT;
        private System.Windows.Forms.CheckBox checkBox_BIST_ERROR;
        private System.Windows.Forms.CheckBox checkBox_BIST_RO;
        private System.Windows.Forms.TabControl tabControl_debugControls;
    }
}
