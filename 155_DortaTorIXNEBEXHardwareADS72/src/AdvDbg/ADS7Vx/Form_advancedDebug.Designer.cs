namespace DortaTor.IXNEBEX.Hardware.ADS72.AdvDbg.ADS7Vx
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
			this.label9 = new System.Windows.Forms.Label();
			this.textBox_fmc_3p3v_V1 = new System.Windows.Forms.TextBox();
			this.label23 = new System.Windows.Forms.Label();
			this.textBox_fpga1v2mgt = new System.Windows.Forms.TextBox();
			this.label22 = new System.Windows.Forms.Label();
			this.textBox_fpga2v0 = new System.Windows.Forms.TextBox();
			this.label21 = new System.Windows.Forms.Label();
			this.textBox_fpga1v8mgt = new System.Windows.Forms.TextBox();
			this.label20 = new System.Windows.Forms.Label();
			this.textBox_fpga1v8 = new System.Windows.Forms.TextBox();
			this.label19 = new System.Windows.Forms.Label();
			this.textBox_fpga1v0mgt = new System.Windows.Forms.TextBox();
			this.label18 = new System.Windows.Forms.Label();
			this.textBox_fpga1v0 = new System.Windows.Forms.TextBox();
			this.label17 = new System.Windows.Forms.Label();
			this.textBox_inputVoltage_V1 = new System.Windows.Forms.TextBox();
			this.label16 = new System.Windows.Forms.Label();
			this.textBox_fpga2_vadj = new System.Windows.Forms.TextBox();
			this.label14 = new System.Windows.Forms.Label();
			this.textBox_fmc2_vadj = new System.Windows.Forms.TextBox();
			this.label15 = new System.Windows.Forms.Label();
			this.textBox_fpga1_vadj = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.textBox_fmc1_vadj = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.textBox_12p0vStatus_V1 = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.textBox_12p0vVoltage_V1 = new System.Windows.Forms.TextBox();
			this.button_flashLED = new System.Windows.Forms.Button();
			this.button_powercycle = new System.Windows.Forms.Button();
			this.label33 = new System.Windows.Forms.Label();
			this.label32 = new System.Windows.Forms.Label();
			this.label30 = new System.Windows.Forms.Label();
			this.label31 = new System.Windows.Forms.Label();
			this.numericUpDown_ad9577_out0 = new System.Windows.Forms.NumericUpDown();
			this.label28 = new System.Windows.Forms.Label();
			this.label29 = new System.Windows.Forms.Label();
			this.label27 = new System.Windows.Forms.Label();
			this.label26 = new System.Windows.Forms.Label();
			this.numericUpDown_ad9577_out3 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown_ad9577_out2 = new System.Windows.Forms.NumericUpDown();
			this.label25 = new System.Windows.Forms.Label();
			this.numericUpDown_ad9577_out1 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown_ad9577crystal = new System.Windows.Forms.NumericUpDown();
			this.label24 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.checkBox_BIST_RUN = new System.Windows.Forms.CheckBox();
			this.checkBox_BIST_CONT = new System.Windows.Forms.CheckBox();
			this.checkBox_BIST_RO = new System.Windows.Forms.CheckBox();
			this.checkBox_BIST_ERROR = new System.Windows.Forms.CheckBox();
			this.checkBox_AINC_PB0 = new System.Windows.Forms.CheckBox();
			this.checkBox_AINC_PB1 = new System.Windows.Forms.CheckBox();
			this.checkBox_AINC_PB2 = new System.Windows.Forms.CheckBox();
			this.checkBox_AINC_PB3 = new System.Windows.Forms.CheckBox();
			this.checkBox_MIG_Wr_FIFO_Rdy = new System.Windows.Forms.CheckBox();
			this.checkBox_MIG_Cmd_FIFO_Rdy = new System.Windows.Forms.CheckBox();
			this.checkBox_MIG_CAL_Done = new System.Windows.Forms.CheckBox();
			this.checkBox_MIG_RST_In = new System.Windows.Forms.CheckBox();
			this.checkBox_F_UFLOW = new System.Windows.Forms.CheckBox();
			this.checkBox_F_OFLOW = new System.Windows.Forms.CheckBox();
			this.numericUpDown_DDRselect = new System.Windows.Forms.NumericUpDown();
			this.label34 = new System.Windows.Forms.Label();
			this.numericUpDown_MSize = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown_B_WCNTR = new System.Windows.Forms.NumericUpDown();
			this.label35 = new System.Windows.Forms.Label();
			this.numericUpDown_B_RCNTR = new System.Windows.Forms.NumericUpDown();
			this.label36 = new System.Windows.Forms.Label();
			this.numericUpDown_BE_ADDR = new System.Windows.Forms.NumericUpDown();
			this.label37 = new System.Windows.Forms.Label();
			this.numericUpDown_BE_SYND = new System.Windows.Forms.NumericUpDown();
			this.label38 = new System.Windows.Forms.Label();
			this.tabControl_debugControls = new System.Windows.Forms.TabControl();
			this.tabPage_power_V1 = new System.Windows.Forms.TabPage();
			this.textBox_fantach = new System.Windows.Forms.TextBox();
			this.label55 = new System.Windows.Forms.Label();
			this.checkBox_fpgaFan = new System.Windows.Forms.CheckBox();
			this.checkBox_PD02 = new System.Windows.Forms.CheckBox();
			this.tabPage_power_V2 = new System.Windows.Forms.TabPage();
			this.textBox_vcc1v5_V2 = new System.Windows.Forms.TextBox();
			this.label69 = new System.Windows.Forms.Label();
			this.textBox_vcc3v3_V2 = new System.Windows.Forms.TextBox();
			this.label68 = new System.Windows.Forms.Label();
			this.label67 = new System.Windows.Forms.Label();
			this.textBox_fmc_1v8_V2 = new System.Windows.Forms.TextBox();
			this.textBox_fpga_1v0_mgt_V2 = new System.Windows.Forms.TextBox();
			this.label66 = new System.Windows.Forms.Label();
			this.textBox_fpga_1v2_mgt_V2 = new System.Windows.Forms.TextBox();
			this.label65 = new System.Windows.Forms.Label();
			this.textBox_fpga_2v0_V2 = new System.Windows.Forms.TextBox();
			this.label64 = new System.Windows.Forms.Label();
			this.textBox_fpga_1v8_V2 = new System.Windows.Forms.TextBox();
			this.label63 = new System.Windows.Forms.Label();
			this.textBox_fpga_1v0_V2 = new System.Windows.Forms.TextBox();
			this.label62 = new System.Windows.Forms.Label();
			this.checkBox_V2_EnableFMCSupplies = new System.Windows.Forms.CheckBox();
			this.textBox_fmc_3p3v_V2 = new System.Windows.Forms.TextBox();
			this.label61 = new System.Windows.Forms.Label();
			this.label59 = new System.Windows.Forms.Label();
			this.textBox_12p0vVoltage_V2 = new System.Windows.Forms.TextBox();
			this.textBox_inputVoltage_V2 = new System.Windows.Forms.TextBox();
			this.label58 = new System.Windows.Forms.Label();
			this.tabPage_clocking = new System.Windows.Forms.TabPage();
			this.tabPage_DDR3 = new System.Windows.Forms.TabPage();
			this.textBox_ddr_dcntr = new System.Windows.Forms.TextBox();
			this.label57 = new System.Windows.Forms.Label();
			this.label56 = new System.Windows.Forms.Label();
			this.comboBox_B_TYPE = new System.Windows.Forms.ComboBox();
			this.label43 = new System.Windows.Forms.Label();
			this.label42 = new System.Windows.Forms.Label();
			this.label41 = new System.Windows.Forms.Label();
			this.numericUpDown_PBUF_3 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown_PBUF_2 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown_PBUF_1 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown_PBUF_0 = new System.Windows.Forms.NumericUpDown();
			this.label40 = new System.Windows.Forms.Label();
			this.label39 = new System.Windows.Forms.Label();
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
			this.tabPage_SPI = new System.Windows.Forms.TabPage();
			this.button_SPIread = new System.Windows.Forms.Button();
			this.button_SPIwrite = new System.Windows.Forms.Button();
			this.numericUpDown_SPIaddress = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown_SPIread = new System.Windows.Forms.NumericUpDown();
			this.label51 = new System.Windows.Forms.Label();
			this.label45 = new System.Windows.Forms.Label();
			this.label50 = new System.Windows.Forms.Label();
			this.numericUpDown_SPIwrite = new System.Windows.Forms.NumericUpDown();
			this.tabPage_FPGA = new System.Windows.Forms.TabPage();
			this.button1 = new System.Windows.Forms.Button();
			this.timer_refresh = new System.Windows.Forms.Timer(this.components);
			this.button_FmcPowerOn = new System.Windows.Forms.Button();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ad9577_out0)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ad9577_out3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ad9577_out2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ad9577_out1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ad9577crystal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DDRselect)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_MSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_B_WCNTR)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_B_RCNTR)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_BE_ADDR)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_BE_SYND)).BeginInit();
			this.tabControl_debugControls.SuspendLayout();
			this.tabPage_power_V1.SuspendLayout();
			this.tabPage_power_V2.SuspendLayout();
			this.tabPage_clocking.SuspendLayout();
			this.tabPage_DDR3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_0)).BeginInit();
			this.tabPage_FMC.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_FCNTR)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DMA_BC)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DMA_ADDR)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_FMCselect)).BeginInit();
			this.tabPage_SPI.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIaddress)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIread)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIwrite)).BeginInit();
			this.tabPage_FPGA.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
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
			this.progressBar_firmwareUpdate.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.progressBar_firmwareUpdate.Location = new System.Drawing.Point(234, 17);
			this.progressBar_firmwareUpdate.Name = "progressBar_firmwareUpdate";
			this.progressBar_firmwareUpdate.Size = new System.Drawing.Size(83, 22);
			this.progressBar_firmwareUpdate.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progressBar_firmwareUpdate.TabIndex = 3;
			this.progressBar_firmwareUpdate.Visible = false;
			// 
			// button_updateFirmware
			// 
			this.button_updateFirmware.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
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
			this.textBox_currentFirmwareVersion.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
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
			this.textBox_serialNumber.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_serialNumber.Location = new System.Drawing.Point(91, 12);
			this.textBox_serialNumber.Name = "textBox_serialNumber";
			this.textBox_serialNumber.ReadOnly = true;
			this.textBox_serialNumber.Size = new System.Drawing.Size(244, 20);
			this.textBox_serialNumber.TabIndex = 3;
			// 
			// button_restartDevice
			// 
			this.button_restartDevice.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.button_restartDevice.Location = new System.Drawing.Point(12, 801);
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
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(6, 35);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(67, 13);
			this.label9.TabIndex = 16;
			this.label9.Text = "FMC 12P0V:";
			// 
			// textBox_fmc_3p3v_V1
			// 
			this.textBox_fmc_3p3v_V1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fmc_3p3v_V1.Location = new System.Drawing.Point(197, 84);
			this.textBox_fmc_3p3v_V1.Name = "textBox_fmc_3p3v_V1";
			this.textBox_fmc_3p3v_V1.ReadOnly = true;
			this.textBox_fmc_3p3v_V1.Size = new System.Drawing.Size(112, 20);
			this.textBox_fmc_3p3v_V1.TabIndex = 53;
			// 
			// label23
			// 
			this.label23.AutoSize = true;
			this.label23.Location = new System.Drawing.Point(6, 87);
			this.label23.Name = "label23";
			this.label23.Size = new System.Drawing.Size(61, 13);
			this.label23.TabIndex = 52;
			this.label23.Text = "FMC 3P3V:";
			// 
			// textBox_fpga1v2mgt
			// 
			this.textBox_fpga1v2mgt.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fpga1v2mgt.Location = new System.Drawing.Point(197, 266);
			this.textBox_fpga1v2mgt.Name = "textBox_fpga1v2mgt";
			this.textBox_fpga1v2mgt.ReadOnly = true;
			this.textBox_fpga1v2mgt.Size = new System.Drawing.Size(112, 20);
			this.textBox_fpga1v2mgt.TabIndex = 51;
			// 
			// label22
			// 
			this.label22.AutoSize = true;
			this.label22.Location = new System.Drawing.Point(6, 269);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(96, 13);
			this.label22.TabIndex = 50;
			this.label22.Text = "FPGA 1.2V (MGT):";
			// 
			// textBox_fpga2v0
			// 
			this.textBox_fpga2v0.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fpga2v0.Location = new System.Drawing.Point(197, 344);
			this.textBox_fpga2v0.Name = "textBox_fpga2v0";
			this.textBox_fpga2v0.ReadOnly = true;
			this.textBox_fpga2v0.Size = new System.Drawing.Size(112, 20);
			this.textBox_fpga2v0.TabIndex = 49;
			// 
			// label21
			// 
			this.label21.AutoSize = true;
			this.label21.Location = new System.Drawing.Point(6, 347);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(63, 13);
			this.label21.TabIndex = 48;
			this.label21.Text = "FPGA 2.0V:";
			// 
			// textBox_fpga1v8mgt
			// 
			this.textBox_fpga1v8mgt.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fpga1v8mgt.Location = new System.Drawing.Point(197, 318);
			this.textBox_fpga1v8mgt.Name = "textBox_fpga1v8mgt";
			this.textBox_fpga1v8mgt.ReadOnly = true;
			this.textBox_fpga1v8mgt.Size = new System.Drawing.Size(112, 20);
			this.textBox_fpga1v8mgt.TabIndex = 47;
			// 
			// label20
			// 
			this.label20.AutoSize = true;
			this.label20.Location = new System.Drawing.Point(6, 321);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(96, 13);
			this.label20.TabIndex = 46;
			this.label20.Text = "FPGA 1.8V (MGT):";
			// 
			// textBox_fpga1v8
			// 
			this.textBox_fpga1v8.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fpga1v8.Location = new System.Drawing.Point(197, 292);
			this.textBox_fpga1v8.Name = "textBox_fpga1v8";
			this.textBox_fpga1v8.ReadOnly = true;
			this.textBox_fpga1v8.Size = new System.Drawing.Size(112, 20);
			this.textBox_fpga1v8.TabIndex = 45;
			// 
			// label19
			// 
			this.label19.AutoSize = true;
			this.label19.Location = new System.Drawing.Point(6, 295);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(63, 13);
			this.label19.TabIndex = 44;
			this.label19.Text = "FPGA 1.8V:";
			// 
			// textBox_fpga1v0mgt
			// 
			this.textBox_fpga1v0mgt.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fpga1v0mgt.Location = new System.Drawing.Point(197, 240);
			this.textBox_fpga1v0mgt.Name = "textBox_fpga1v0mgt";
			this.textBox_fpga1v0mgt.ReadOnly = true;
			this.textBox_fpga1v0mgt.Size = new System.Drawing.Size(112, 20);
			this.textBox_fpga1v0mgt.TabIndex = 43;
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Location = new System.Drawing.Point(6, 243);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(96, 13);
			this.label18.TabIndex = 42;
			this.label18.Text = "FPGA 1.0V (MGT):";
			// 
			// textBox_fpga1v0
			// 
			this.textBox_fpga1v0.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fpga1v0.Location = new System.Drawing.Point(197, 214);
			this.textBox_fpga1v0.Name = "textBox_fpga1v0";
			this.textBox_fpga1v0.ReadOnly = true;
			this.textBox_fpga1v0.Size = new System.Drawing.Size(112, 20);
			this.textBox_fpga1v0.TabIndex = 41;
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(6, 217);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(63, 13);
			this.label17.TabIndex = 40;
			this.label17.Text = "FPGA 1.0V:";
			// 
			// textBox_inputVoltage_V1
			// 
			this.textBox_inputVoltage_V1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_inputVoltage_V1.Location = new System.Drawing.Point(197, 6);
			this.textBox_inputVoltage_V1.Name = "textBox_inputVoltage_V1";
			this.textBox_inputVoltage_V1.ReadOnly = true;
			this.textBox_inputVoltage_V1.Size = new System.Drawing.Size(112, 20);
			this.textBox_inputVoltage_V1.TabIndex = 39;
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(6, 9);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(73, 13);
			this.label16.TabIndex = 38;
			this.label16.Text = "Input Voltage:";
			// 
			// textBox_fpga2_vadj
			// 
			this.textBox_fpga2_vadj.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fpga2_vadj.Location = new System.Drawing.Point(197, 188);
			this.textBox_fpga2_vadj.Name = "textBox_fpga2_vadj";
			this.textBox_fpga2_vadj.ReadOnly = true;
			this.textBox_fpga2_vadj.Size = new System.Drawing.Size(112, 20);
			this.textBox_fpga2_vadj.TabIndex = 37;
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(6, 191);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(90, 13);
			this.label14.TabIndex = 36;
			this.label14.Text = "FPGA VADJ (P2):";
			// 
			// textBox_fmc2_vadj
			// 
			this.textBox_fmc2_vadj.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fmc2_vadj.Location = new System.Drawing.Point(197, 162);
			this.textBox_fmc2_vadj.Name = "textBox_fmc2_vadj";
			this.textBox_fmc2_vadj.ReadOnly = true;
			this.textBox_fmc2_vadj.Size = new System.Drawing.Size(112, 20);
			this.textBox_fmc2_vadj.TabIndex = 35;
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(6, 165);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(84, 13);
			this.label15.TabIndex = 34;
			this.label15.Text = "FMC VADJ (P2):";
			// 
			// textBox_fpga1_vadj
			// 
			this.textBox_fpga1_vadj.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fpga1_vadj.Location = new System.Drawing.Point(197, 136);
			this.textBox_fpga1_vadj.Name = "textBox_fpga1_vadj";
			this.textBox_fpga1_vadj.ReadOnly = true;
			this.textBox_fpga1_vadj.Size = new System.Drawing.Size(112, 20);
			this.textBox_fpga1_vadj.TabIndex = 33;
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(6, 139);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(90, 13);
			this.label13.TabIndex = 32;
			this.label13.Text = "FPGA VADJ (P1):";
			// 
			// textBox_fmc1_vadj
			// 
			this.textBox_fmc1_vadj.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fmc1_vadj.Location = new System.Drawing.Point(197, 110);
			this.textBox_fmc1_vadj.Name = "textBox_fmc1_vadj";
			this.textBox_fmc1_vadj.ReadOnly = true;
			this.textBox_fmc1_vadj.Size = new System.Drawing.Size(112, 20);
			this.textBox_fmc1_vadj.TabIndex = 31;
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(6, 113);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(84, 13);
			this.label11.TabIndex = 30;
			this.label11.Text = "FMC VADJ (P1):";
			// 
			// textBox_12p0vStatus_V1
			// 
			this.textBox_12p0vStatus_V1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_12p0vStatus_V1.Location = new System.Drawing.Point(197, 58);
			this.textBox_12p0vStatus_V1.Name = "textBox_12p0vStatus_V1";
			this.textBox_12p0vStatus_V1.ReadOnly = true;
			this.textBox_12p0vStatus_V1.Size = new System.Drawing.Size(112, 20);
			this.textBox_12p0vStatus_V1.TabIndex = 26;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(6, 61);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(100, 13);
			this.label12.TabIndex = 25;
			this.label12.Text = "FMC 12P0V Status:";
			// 
			// textBox_12p0vVoltage_V1
			// 
			this.textBox_12p0vVoltage_V1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_12p0vVoltage_V1.Location = new System.Drawing.Point(197, 32);
			this.textBox_12p0vVoltage_V1.Name = "textBox_12p0vVoltage_V1";
			this.textBox_12p0vVoltage_V1.ReadOnly = true;
			this.textBox_12p0vVoltage_V1.Size = new System.Drawing.Size(112, 20);
			this.textBox_12p0vVoltage_V1.TabIndex = 18;
			// 
			// button_flashLED
			// 
			this.button_flashLED.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.button_flashLED.Location = new System.Drawing.Point(115, 801);
			this.button_flashLED.Name = "button_flashLED";
			this.button_flashLED.Size = new System.Drawing.Size(75, 23);
			this.button_flashLED.TabIndex = 31;
			this.button_flashLED.Text = "Flash LED";
			this.button_flashLED.UseVisualStyleBackColor = true;
			this.button_flashLED.Click += new System.EventHandler(this.button_flashLED_Click);
			// 
			// button_powercycle
			// 
			this.button_powercycle.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.button_powercycle.Location = new System.Drawing.Point(196, 801);
			this.button_powercycle.Name = "button_powercycle";
			this.button_powercycle.Size = new System.Drawing.Size(110, 23);
			this.button_powercycle.TabIndex = 32;
			this.button_powercycle.Text = "Power Cycle Unit";
			this.button_powercycle.UseVisualStyleBackColor = true;
			this.button_powercycle.Click += new System.EventHandler(this.button_powercycle_Click);
			// 
			// label33
			// 
			this.label33.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.label33.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label33.Location = new System.Drawing.Point(2, 137);
			this.label33.Name = "label33";
			this.label33.Size = new System.Drawing.Size(267, 30);
			this.label33.TabIndex = 15;
			this.label33.Text = "Clock values shown above are assumed, part does not support readback.";
			// 
			// label32
			// 
			this.label32.AutoSize = true;
			this.label32.Location = new System.Drawing.Point(154, 2);
			this.label32.Name = "label32";
			this.label32.Size = new System.Drawing.Size(96, 13);
			this.label32.TabIndex = 14;
			this.label32.Text = "Rev B Description:";
			// 
			// label30
			// 
			this.label30.AutoSize = true;
			this.label30.Location = new System.Drawing.Point(154, 38);
			this.label30.Name = "label30";
			this.label30.Size = new System.Drawing.Size(90, 13);
			this.label30.TabIndex = 13;
			this.label30.Text = "DDR3_CLK_REF";
			// 
			// label31
			// 
			this.label31.AutoSize = true;
			this.label31.Location = new System.Drawing.Point(2, 38);
			this.label31.Name = "label31";
			this.label31.Size = new System.Drawing.Size(84, 13);
			this.label31.TabIndex = 12;
			this.label31.Text = "AD9577_OUT0:";
			// 
			// numericUpDown_ad9577_out0
			// 
			this.numericUpDown_ad9577_out0.Location = new System.Drawing.Point(92, 36);
			this.numericUpDown_ad9577_out0.Maximum = new decimal(new int[] { 1275, 0, 0, 0 });
			this.numericUpDown_ad9577_out0.Name = "numericUpDown_ad9577_out0";
			this.numericUpDown_ad9577_out0.Size = new System.Drawing.Size(56, 20);
			this.numericUpDown_ad9577_out0.TabIndex = 11;
			this.numericUpDown_ad9577_out0.Value = new decimal(new int[] { 200, 0, 0, 0 });
			this.numericUpDown_ad9577_out0.ValueChanged += new System.EventHandler(this.numericUpDown_ad9577_out0_ValueChanged);
			// 
			// label28
			// 
			this.label28.AutoSize = true;
			this.label28.Location = new System.Drawing.Point(154, 116);
			this.label28.Name = "label28";
			this.label28.Size = new System.Drawing.Size(77, 13);
			this.label28.TabIndex = 9;
			this.label28.Text = "AD9548 REFA";
			// 
			// label29
			// 
			this.label29.Location = new System.Drawing.Point(154, 90);
			this.label29.Name = "label29";
			this.label29.Size = new System.Drawing.Size(181, 20);
			this.label29.TabIndex = 10;
			this.label29.Text = "DDR3_SYS_CLK";
			// 
			// label27
			// 
			this.label27.AutoSize = true;
			this.label27.Location = new System.Drawing.Point(154, 64);
			this.label27.Name = "label27";
			this.label27.Size = new System.Drawing.Size(54, 13);
			this.label27.TabIndex = 8;
			this.label27.Text = "SYS_CLK";
			// 
			// label26
			// 
			this.label26.AutoSize = true;
			this.label26.Location = new System.Drawing.Point(2, 116);
			this.label26.Name = "label26";
			this.label26.Size = new System.Drawing.Size(84, 13);
			this.label26.TabIndex = 7;
			this.label26.Text = "AD9577_OUT3:";
			// 
			// numericUpDown_ad9577_out3
			// 
			this.numericUpDown_ad9577_out3.Location = new System.Drawing.Point(92, 114);
			this.numericUpDown_ad9577_out3.Maximum = new decimal(new int[] { 1275, 0, 0, 0 });
			this.numericUpDown_ad9577_out3.Name = "numericUpDown_ad9577_out3";
			this.numericUpDown_ad9577_out3.Size = new System.Drawing.Size(56, 20);
			this.numericUpDown_ad9577_out3.TabIndex = 6;
			this.numericUpDown_ad9577_out3.Value = new decimal(new int[] { 33, 0, 0, 0 });
			this.numericUpDown_ad9577_out3.ValueChanged += new System.EventHandler(this.numericUpDown_ad9577_out3_ValueChanged);
			// 
			// numericUpDown_ad9577_out2
			// 
			this.numericUpDown_ad9577_out2.Location = new System.Drawing.Point(92, 88);
			this.numericUpDown_ad9577_out2.Maximum = new decimal(new int[] { 1275, 0, 0, 0 });
			this.numericUpDown_ad9577_out2.Name = "numericUpDown_ad9577_out2";
			this.numericUpDown_ad9577_out2.Size = new System.Drawing.Size(56, 20);
			this.numericUpDown_ad9577_out2.TabIndex = 5;
			this.numericUpDown_ad9577_out2.Value = new decimal(new int[] { 200, 0, 0, 0 });
			this.numericUpDown_ad9577_out2.ValueChanged += new System.EventHandler(this.numericUpDown_ad9577_out2_ValueChanged);
			// 
			// label25
			// 
			this.label25.AutoSize = true;
			this.label25.Location = new System.Drawing.Point(2, 64);
			this.label25.Name = "label25";
			this.label25.Size = new System.Drawing.Size(84, 13);
			this.label25.TabIndex = 4;
			this.label25.Text = "AD9577_OUT1:";
			// 
			// numericUpDown_ad9577_out1
			// 
			this.numericUpDown_ad9577_out1.Location = new System.Drawing.Point(92, 62);
			this.numericUpDown_ad9577_out1.Maximum = new decimal(new int[] { 1275, 0, 0, 0 });
			this.numericUpDown_ad9577_out1.Name = "numericUpDown_ad9577_out1";
			this.numericUpDown_ad9577_out1.Size = new System.Drawing.Size(56, 20);
			this.numericUpDown_ad9577_out1.TabIndex = 3;
			this.numericUpDown_ad9577_out1.Value = new decimal(new int[] { 200, 0, 0, 0 });
			this.numericUpDown_ad9577_out1.ValueChanged += new System.EventHandler(this.numericUpDown_ad9577_out1_ValueChanged);
			// 
			// numericUpDown_ad9577crystal
			// 
			this.numericUpDown_ad9577crystal.Increment = new decimal(new int[] { 0, 0, 0, 0 });
			this.numericUpDown_ad9577crystal.Location = new System.Drawing.Point(92, 10);
			this.numericUpDown_ad9577crystal.Name = "numericUpDown_ad9577crystal";
			this.numericUpDown_ad9577crystal.ReadOnly = true;
			this.numericUpDown_ad9577crystal.Size = new System.Drawing.Size(56, 20);
			this.numericUpDown_ad9577crystal.TabIndex = 2;
			this.numericUpDown_ad9577crystal.Value = new decimal(new int[] { 25, 0, 0, 0 });
			// 
			// label24
			// 
			this.label24.AutoSize = true;
			this.label24.Location = new System.Drawing.Point(2, 90);
			this.label24.Name = "label24";
			this.label24.Size = new System.Drawing.Size(84, 13);
			this.label24.TabIndex = 1;
			this.label24.Text = "AD9577_OUT2:";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(2, 12);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(41, 13);
			this.label10.TabIndex = 0;
			this.label10.Text = "Crystal:";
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
			// label34
			// 
			this.label34.AutoSize = true;
			this.label34.Location = new System.Drawing.Point(154, 88);
			this.label34.Name = "label34";
			this.label34.Size = new System.Drawing.Size(158, 13);
			this.label34.TabIndex = 50;
			this.label34.Text = "Memory Size:                        MB";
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
			// numericUpDown_B_WCNTR
			// 
			this.numericUpDown_B_WCNTR.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.numericUpDown_B_WCNTR.Hexadecimal = true;
			this.numericUpDown_B_WCNTR.Increment = new decimal(new int[] { 0, 0, 0, 0 });
			this.numericUpDown_B_WCNTR.Location = new System.Drawing.Point(184, 346);
			this.numericUpDown_B_WCNTR.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
			this.numericUpDown_B_WCNTR.Name = "numericUpDown_B_WCNTR";
			this.numericUpDown_B_WCNTR.ReadOnly = true;
			this.numericUpDown_B_WCNTR.Size = new System.Drawing.Size(128, 20);
			this.numericUpDown_B_WCNTR.TabIndex = 52;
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
			// numericUpDown_B_RCNTR
			// 
			this.numericUpDown_B_RCNTR.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.numericUpDown_B_RCNTR.Hexadecimal = true;
			this.numericUpDown_B_RCNTR.Increment = new decimal(new int[] { 0, 0, 0, 0 });
			this.numericUpDown_B_RCNTR.Location = new System.Drawing.Point(184, 372);
			this.numericUpDown_B_RCNTR.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
			this.numericUpDown_B_RCNTR.Name = "numericUpDown_B_RCNTR";
			this.numericUpDown_B_RCNTR.ReadOnly = true;
			this.numericUpDown_B_RCNTR.Size = new System.Drawing.Size(128, 20);
			this.numericUpDown_B_RCNTR.TabIndex = 54;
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
			// numericUpDown_BE_ADDR
			// 
			this.numericUpDown_BE_ADDR.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.numericUpDown_BE_ADDR.Hexadecimal = true;
			this.numericUpDown_BE_ADDR.Increment = new decimal(new int[] { 0, 0, 0, 0 });
			this.numericUpDown_BE_ADDR.Location = new System.Drawing.Point(184, 398);
			this.numericUpDown_BE_ADDR.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
			this.numericUpDown_BE_ADDR.Name = "numericUpDown_BE_ADDR";
			this.numericUpDown_BE_ADDR.ReadOnly = true;
			this.numericUpDown_BE_ADDR.Size = new System.Drawing.Size(128, 20);
			this.numericUpDown_BE_ADDR.TabIndex = 56;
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
			// numericUpDown_BE_SYND
			// 
			this.numericUpDown_BE_SYND.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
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
			// label38
			// 
			this.label38.AutoSize = true;
			this.label38.Location = new System.Drawing.Point(3, 426);
			this.label38.Name = "label38";
			this.label38.Size = new System.Drawing.Size(99, 13);
			this.label38.TabIndex = 59;
			this.label38.Text = "BIST SYNDROME:";
			// 
			// tabControl_debugControls
			// 
			this.tabControl_debugControls.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tabControl_debugControls.Controls.Add(this.tabPage_power_V1);
			this.tabControl_debugControls.Controls.Add(this.tabPage_power_V2);
			this.tabControl_debugControls.Controls.Add(this.tabPage_clocking);
			this.tabControl_debugControls.Controls.Add(this.tabPage_DDR3);
			this.tabControl_debugControls.Controls.Add(this.tabPage_FMC);
			this.tabControl_debugControls.Controls.Add(this.tabPage_SPI);
			this.tabControl_debugControls.Controls.Add(this.tabPage_FPGA);
			this.tabControl_debugControls.Location = new System.Drawing.Point(12, 178);
			this.tabControl_debugControls.Multiline = true;
			this.tabControl_debugControls.Name = "tabControl_debugControls";
			this.tabControl_debugControls.SelectedIndex = 0;
			this.tabControl_debugControls.Size = new System.Drawing.Size(323, 594);
			this.tabControl_debugControls.TabIndex = 35;
			// 
			// tabPage_power_V1
			// 
			this.tabPage_power_V1.Controls.Add(this.textBox_fantach);
			this.tabPage_power_V1.Controls.Add(this.label55);
			this.tabPage_power_V1.Controls.Add(this.checkBox_fpgaFan);
			this.tabPage_power_V1.Controls.Add(this.checkBox_PD02);
			this.tabPage_power_V1.Controls.Add(this.textBox_fmc_3p3v_V1);
			this.tabPage_power_V1.Controls.Add(this.textBox_inputVoltage_V1);
			this.tabPage_power_V1.Controls.Add(this.label23);
			this.tabPage_power_V1.Controls.Add(this.label9);
			this.tabPage_power_V1.Controls.Add(this.textBox_fpga1v2mgt);
			this.tabPage_power_V1.Controls.Add(this.textBox_12p0vVoltage_V1);
			this.tabPage_power_V1.Controls.Add(this.label22);
			this.tabPage_power_V1.Controls.Add(this.label12);
			this.tabPage_power_V1.Controls.Add(this.textBox_fpga2v0);
			this.tabPage_power_V1.Controls.Add(this.textBox_12p0vStatus_V1);
			this.tabPage_power_V1.Controls.Add(this.label21);
			this.tabPage_power_V1.Controls.Add(this.label11);
			this.tabPage_power_V1.Controls.Add(this.textBox_fpga1v8mgt);
			this.tabPage_power_V1.Controls.Add(this.textBox_fmc1_vadj);
			this.tabPage_power_V1.Controls.Add(this.label20);
			this.tabPage_power_V1.Controls.Add(this.label13);
			this.tabPage_power_V1.Controls.Add(this.textBox_fpga1v8);
			this.tabPage_power_V1.Controls.Add(this.textBox_fpga1_vadj);
			this.tabPage_power_V1.Controls.Add(this.label19);
			this.tabPage_power_V1.Controls.Add(this.label15);
			this.tabPage_power_V1.Controls.Add(this.textBox_fpga1v0mgt);
			this.tabPage_power_V1.Controls.Add(this.textBox_fmc2_vadj);
			this.tabPage_power_V1.Controls.Add(this.label18);
			this.tabPage_power_V1.Controls.Add(this.label14);
			this.tabPage_power_V1.Controls.Add(this.textBox_fpga1v0);
			this.tabPage_power_V1.Controls.Add(this.textBox_fpga2_vadj);
			this.tabPage_power_V1.Controls.Add(this.label17);
			this.tabPage_power_V1.Controls.Add(this.label16);
			this.tabPage_power_V1.Location = new System.Drawing.Point(4, 22);
			this.tabPage_power_V1.Name = "tabPage_power_V1";
			this.tabPage_power_V1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage_power_V1.Size = new System.Drawing.Size(315, 568);
			this.tabPage_power_V1.TabIndex = 0;
			this.tabPage_power_V1.Text = "Power";
			this.tabPage_power_V1.UseVisualStyleBackColor = true;
			// 
			// textBox_fantach
			// 
			this.textBox_fantach.Location = new System.Drawing.Point(123, 416);
			this.textBox_fantach.Name = "textBox_fantach";
			this.textBox_fantach.ReadOnly = true;
			this.textBox_fantach.Size = new System.Drawing.Size(100, 20);
			this.textBox_fantach.TabIndex = 56;
			// 
			// label55
			// 
			this.label55.AutoSize = true;
			this.label55.Location = new System.Drawing.Point(29, 419);
			this.label55.Name = "label55";
			this.label55.Size = new System.Drawing.Size(226, 13);
			this.label55.TabIndex = 57;
			this.label55.Text = "Fan Tachometer:                                      RPM";
			// 
			// checkBox_fpgaFan
			// 
			this.checkBox_fpgaFan.AutoSize = true;
			this.checkBox_fpgaFan.Location = new System.Drawing.Point(6, 393);
			this.checkBox_fpgaFan.Name = "checkBox_fpgaFan";
			this.checkBox_fpgaFan.Size = new System.Drawing.Size(111, 17);
			this.checkBox_fpgaFan.TabIndex = 55;
			this.checkBox_fpgaFan.Text = "Enable FPGA Fan";
			this.checkBox_fpgaFan.UseVisualStyleBackColor = true;
			this.checkBox_fpgaFan.CheckedChanged += new System.EventHandler(this.checkBox_fpgaFan_CheckedChanged);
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
			// tabPage_power_V2
			// 
			this.tabPage_power_V2.Controls.Add(this.textBox_vcc1v5_V2);
			this.tabPage_power_V2.Controls.Add(this.label69);
			this.tabPage_power_V2.Controls.Add(this.textBox_vcc3v3_V2);
			this.tabPage_power_V2.Controls.Add(this.label68);
			this.tabPage_power_V2.Controls.Add(this.label67);
			this.tabPage_power_V2.Controls.Add(this.textBox_fmc_1v8_V2);
			this.tabPage_power_V2.Controls.Add(this.textBox_fpga_1v0_mgt_V2);
			this.tabPage_power_V2.Controls.Add(this.label66);
			this.tabPage_power_V2.Controls.Add(this.textBox_fpga_1v2_mgt_V2);
			this.tabPage_power_V2.Controls.Add(this.label65);
			this.tabPage_power_V2.Controls.Add(this.textBox_fpga_2v0_V2);
			this.tabPage_power_V2.Controls.Add(this.label64);
			this.tabPage_power_V2.Controls.Add(this.textBox_fpga_1v8_V2);
			this.tabPage_power_V2.Controls.Add(this.label63);
			this.tabPage_power_V2.Controls.Add(this.textBox_fpga_1v0_V2);
			this.tabPage_power_V2.Controls.Add(this.label62);
			this.tabPage_power_V2.Controls.Add(this.checkBox_V2_EnableFMCSupplies);
			this.tabPage_power_V2.Controls.Add(this.textBox_fmc_3p3v_V2);
			this.tabPage_power_V2.Controls.Add(this.label61);
			this.tabPage_power_V2.Controls.Add(this.label59);
			this.tabPage_power_V2.Controls.Add(this.textBox_12p0vVoltage_V2);
			this.tabPage_power_V2.Controls.Add(this.textBox_inputVoltage_V2);
			this.tabPage_power_V2.Controls.Add(this.label58);
			this.tabPage_power_V2.Location = new System.Drawing.Point(4, 22);
			this.tabPage_power_V2.Name = "tabPage_power_V2";
			this.tabPage_power_V2.Size = new System.Drawing.Size(315, 568);
			this.tabPage_power_V2.TabIndex = 8;
			this.tabPage_power_V2.Text = "Power";
			this.tabPage_power_V2.UseVisualStyleBackColor = true;
			// 
			// textBox_vcc1v5_V2
			// 
			this.textBox_vcc1v5_V2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_vcc1v5_V2.Location = new System.Drawing.Point(160, 266);
			this.textBox_vcc1v5_V2.Name = "textBox_vcc1v5_V2";
			this.textBox_vcc1v5_V2.ReadOnly = true;
			this.textBox_vcc1v5_V2.Size = new System.Drawing.Size(149, 20);
			this.textBox_vcc1v5_V2.TabIndex = 72;
			// 
			// label69
			// 
			this.label69.AutoSize = true;
			this.label69.Location = new System.Drawing.Point(6, 269);
			this.label69.Name = "label69";
			this.label69.Size = new System.Drawing.Size(32, 13);
			this.label69.TabIndex = 71;
			this.label69.Text = "1.5V:";
			// 
			// textBox_vcc3v3_V2
			// 
			this.textBox_vcc3v3_V2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_vcc3v3_V2.Location = new System.Drawing.Point(160, 240);
			this.textBox_vcc3v3_V2.Name = "textBox_vcc3v3_V2";
			this.textBox_vcc3v3_V2.ReadOnly = true;
			this.textBox_vcc3v3_V2.Size = new System.Drawing.Size(149, 20);
			this.textBox_vcc3v3_V2.TabIndex = 70;
			// 
			// label68
			// 
			this.label68.AutoSize = true;
			this.label68.Location = new System.Drawing.Point(6, 243);
			this.label68.Name = "label68";
			this.label68.Size = new System.Drawing.Size(32, 13);
			this.label68.TabIndex = 69;
			this.label68.Text = "3.3V:";
			// 
			// label67
			// 
			this.label67.AutoSize = true;
			this.label67.Location = new System.Drawing.Point(6, 87);
			this.label67.Name = "label67";
			this.label67.Size = new System.Drawing.Size(93, 13);
			this.label67.TabIndex = 67;
			this.label67.Text = "FMC VADJ (1.8V):";
			// 
			// textBox_fmc_1v8_V2
			// 
			this.textBox_fmc_1v8_V2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fmc_1v8_V2.Location = new System.Drawing.Point(160, 84);
			this.textBox_fmc_1v8_V2.Name = "textBox_fmc_1v8_V2";
			this.textBox_fmc_1v8_V2.ReadOnly = true;
			this.textBox_fmc_1v8_V2.Size = new System.Drawing.Size(149, 20);
			this.textBox_fmc_1v8_V2.TabIndex = 68;
			// 
			// textBox_fpga_1v0_mgt_V2
			// 
			this.textBox_fpga_1v0_mgt_V2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fpga_1v0_mgt_V2.Location = new System.Drawing.Point(160, 214);
			this.textBox_fpga_1v0_mgt_V2.Name = "textBox_fpga_1v0_mgt_V2";
			this.textBox_fpga_1v0_mgt_V2.ReadOnly = true;
			this.textBox_fpga_1v0_mgt_V2.Size = new System.Drawing.Size(149, 20);
			this.textBox_fpga_1v0_mgt_V2.TabIndex = 66;
			// 
			// label66
			// 
			this.label66.AutoSize = true;
			this.label66.Location = new System.Drawing.Point(6, 217);
			this.label66.Name = "label66";
			this.label66.Size = new System.Drawing.Size(96, 13);
			this.label66.TabIndex = 65;
			this.label66.Text = "FPGA 1.0V (MGT):";
			// 
			// textBox_fpga_1v2_mgt_V2
			// 
			this.textBox_fpga_1v2_mgt_V2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fpga_1v2_mgt_V2.Location = new System.Drawing.Point(160, 188);
			this.textBox_fpga_1v2_mgt_V2.Name = "textBox_fpga_1v2_mgt_V2";
			this.textBox_fpga_1v2_mgt_V2.ReadOnly = true;
			this.textBox_fpga_1v2_mgt_V2.Size = new System.Drawing.Size(149, 20);
			this.textBox_fpga_1v2_mgt_V2.TabIndex = 64;
			// 
			// label65
			// 
			this.label65.AutoSize = true;
			this.label65.Location = new System.Drawing.Point(6, 191);
			this.label65.Name = "label65";
			this.label65.Size = new System.Drawing.Size(96, 13);
			this.label65.TabIndex = 63;
			this.label65.Text = "FPGA 1.2V (MGT):";
			// 
			// textBox_fpga_2v0_V2
			// 
			this.textBox_fpga_2v0_V2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fpga_2v0_V2.Location = new System.Drawing.Point(160, 162);
			this.textBox_fpga_2v0_V2.Name = "textBox_fpga_2v0_V2";
			this.textBox_fpga_2v0_V2.ReadOnly = true;
			this.textBox_fpga_2v0_V2.Size = new System.Drawing.Size(149, 20);
			this.textBox_fpga_2v0_V2.TabIndex = 62;
			// 
			// label64
			// 
			this.label64.AutoSize = true;
			this.label64.Location = new System.Drawing.Point(6, 165);
			this.label64.Name = "label64";
			this.label64.Size = new System.Drawing.Size(63, 13);
			this.label64.TabIndex = 61;
			this.label64.Text = "FPGA 2.0V:";
			// 
			// textBox_fpga_1v8_V2
			// 
			this.textBox_fpga_1v8_V2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fpga_1v8_V2.Location = new System.Drawing.Point(160, 136);
			this.textBox_fpga_1v8_V2.Name = "textBox_fpga_1v8_V2";
			this.textBox_fpga_1v8_V2.ReadOnly = true;
			this.textBox_fpga_1v8_V2.Size = new System.Drawing.Size(149, 20);
			this.textBox_fpga_1v8_V2.TabIndex = 60;
			// 
			// label63
			// 
			this.label63.AutoSize = true;
			this.label63.Location = new System.Drawing.Point(6, 139);
			this.label63.Name = "label63";
			this.label63.Size = new System.Drawing.Size(63, 13);
			this.label63.TabIndex = 59;
			this.label63.Text = "FPGA 1.8V:";
			// 
			// textBox_fpga_1v0_V2
			// 
			this.textBox_fpga_1v0_V2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fpga_1v0_V2.Location = new System.Drawing.Point(160, 110);
			this.textBox_fpga_1v0_V2.Name = "textBox_fpga_1v0_V2";
			this.textBox_fpga_1v0_V2.ReadOnly = true;
			this.textBox_fpga_1v0_V2.Size = new System.Drawing.Size(149, 20);
			this.textBox_fpga_1v0_V2.TabIndex = 58;
			// 
			// label62
			// 
			this.label62.AutoSize = true;
			this.label62.Location = new System.Drawing.Point(6, 113);
			this.label62.Name = "label62";
			this.label62.Size = new System.Drawing.Size(63, 13);
			this.label62.TabIndex = 57;
			this.label62.Text = "FPGA 1.0V:";
			// 
			// checkBox_V2_EnableFMCSupplies
			// 
			this.checkBox_V2_EnableFMCSupplies.AutoSize = true;
			this.checkBox_V2_EnableFMCSupplies.Location = new System.Drawing.Point(3, 292);
			this.checkBox_V2_EnableFMCSupplies.Name = "checkBox_V2_EnableFMCSupplies";
			this.checkBox_V2_EnableFMCSupplies.Size = new System.Drawing.Size(291, 17);
			this.checkBox_V2_EnableFMCSupplies.TabIndex = 56;
			this.checkBox_V2_EnableFMCSupplies.Text = "FMC Power Enabled (12P0V, 3P3V, and FMC-P1 VADJ)";
			this.checkBox_V2_EnableFMCSupplies.UseVisualStyleBackColor = true;
			this.checkBox_V2_EnableFMCSupplies.CheckedChanged += new System.EventHandler(this.checkBox_V2_EnableFMCSupplies_CheckedChanged);
			// 
			// textBox_fmc_3p3v_V2
			// 
			this.textBox_fmc_3p3v_V2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_fmc_3p3v_V2.Location = new System.Drawing.Point(160, 58);
			this.textBox_fmc_3p3v_V2.Name = "textBox_fmc_3p3v_V2";
			this.textBox_fmc_3p3v_V2.ReadOnly = true;
			this.textBox_fmc_3p3v_V2.Size = new System.Drawing.Size(149, 20);
			this.textBox_fmc_3p3v_V2.TabIndex = 55;
			// 
			// label61
			// 
			this.label61.AutoSize = true;
			this.label61.Location = new System.Drawing.Point(6, 61);
			this.label61.Name = "label61";
			this.label61.Size = new System.Drawing.Size(61, 13);
			this.label61.TabIndex = 54;
			this.label61.Text = "FMC 3P3V:";
			// 
			// label59
			// 
			this.label59.AutoSize = true;
			this.label59.Location = new System.Drawing.Point(6, 35);
			this.label59.Name = "label59";
			this.label59.Size = new System.Drawing.Size(67, 13);
			this.label59.TabIndex = 42;
			this.label59.Text = "FMC 12P0V:";
			// 
			// textBox_12p0vVoltage_V2
			// 
			this.textBox_12p0vVoltage_V2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_12p0vVoltage_V2.Location = new System.Drawing.Point(160, 32);
			this.textBox_12p0vVoltage_V2.Name = "textBox_12p0vVoltage_V2";
			this.textBox_12p0vVoltage_V2.ReadOnly = true;
			this.textBox_12p0vVoltage_V2.Size = new System.Drawing.Size(149, 20);
			this.textBox_12p0vVoltage_V2.TabIndex = 43;
			// 
			// textBox_inputVoltage_V2
			// 
			this.textBox_inputVoltage_V2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_inputVoltage_V2.Location = new System.Drawing.Point(160, 6);
			this.textBox_inputVoltage_V2.Name = "textBox_inputVoltage_V2";
			this.textBox_inputVoltage_V2.ReadOnly = true;
			this.textBox_inputVoltage_V2.Size = new System.Drawing.Size(149, 20);
			this.textBox_inputVoltage_V2.TabIndex = 41;
			// 
			// label58
			// 
			this.label58.AutoSize = true;
			this.label58.Location = new System.Drawing.Point(6, 9);
			this.label58.Name = "label58";
			this.label58.Size = new System.Drawing.Size(73, 13);
			this.label58.TabIndex = 40;
			this.label58.Text = "Input Voltage:";
			// 
			// tabPage_clocking
			// 
			this.tabPage_clocking.Controls.Add(this.label33);
			this.tabPage_clocking.Controls.Add(this.numericUpDown_ad9577crystal);
			this.tabPage_clocking.Controls.Add(this.label32);
			this.tabPage_clocking.Controls.Add(this.label10);
			this.tabPage_clocking.Controls.Add(this.label30);
			this.tabPage_clocking.Controls.Add(this.label24);
			this.tabPage_clocking.Controls.Add(this.label31);
			this.tabPage_clocking.Controls.Add(this.numericUpDown_ad9577_out1);
			this.tabPage_clocking.Controls.Add(this.numericUpDown_ad9577_out0);
			this.tabPage_clocking.Controls.Add(this.label25);
			this.tabPage_clocking.Controls.Add(this.label28);
			this.tabPage_clocking.Controls.Add(this.numericUpDown_ad9577_out2);
			this.tabPage_clocking.Controls.Add(this.label29);
			this.tabPage_clocking.Controls.Add(this.numericUpDown_ad9577_out3);
			this.tabPage_clocking.Controls.Add(this.label27);
			this.tabPage_clocking.Controls.Add(this.label26);
			this.tabPage_clocking.Location = new System.Drawing.Point(4, 22);
			this.tabPage_clocking.Name = "tabPage_clocking";
			this.tabPage_clocking.Size = new System.Drawing.Size(315, 568);
			this.tabPage_clocking.TabIndex = 2;
			this.tabPage_clocking.Text = "Clocking";
			this.tabPage_clocking.UseVisualStyleBackColor = true;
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
			this.tabPage_DDR3.Size = new System.Drawing.Size(315, 568);
			this.tabPage_DDR3.TabIndex = 3;
			this.tabPage_DDR3.Text = "DDR3";
			this.tabPage_DDR3.UseVisualStyleBackColor = true;
			// 
			// textBox_ddr_dcntr
			// 
			this.textBox_ddr_dcntr.Location = new System.Drawing.Point(217, 21);
			this.textBox_ddr_dcntr.Name = "textBox_ddr_dcntr";
			this.textBox_ddr_dcntr.ReadOnly = true;
			this.textBox_ddr_dcntr.Size = new System.Drawing.Size(88, 20);
			this.textBox_ddr_dcntr.TabIndex = 71;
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
			// label56
			// 
			this.label56.AutoSize = true;
			this.label56.Location = new System.Drawing.Point(188, 266);
			this.label56.Name = "label56";
			this.label56.Size = new System.Drawing.Size(61, 13);
			this.label56.TabIndex = 69;
			this.label56.Text = "BIST Type:";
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
			// label43
			// 
			this.label43.AutoSize = true;
			this.label43.Location = new System.Drawing.Point(3, 530);
			this.label43.Name = "label43";
			this.label43.Size = new System.Drawing.Size(147, 13);
			this.label43.TabIndex = 67;
			this.label43.Text = "Par-Buffer-3 Memory Address:";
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
			// label41
			// 
			this.label41.AutoSize = true;
			this.label41.Location = new System.Drawing.Point(3, 478);
			this.label41.Name = "label41";
			this.label41.Size = new System.Drawing.Size(147, 13);
			this.label41.TabIndex = 66;
			this.label41.Text = "Par-Buffer-1 Memory Address:";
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
			// label40
			// 
			this.label40.AutoSize = true;
			this.label40.Location = new System.Drawing.Point(3, 452);
			this.label40.Name = "label40";
			this.label40.Size = new System.Drawing.Size(147, 13);
			this.label40.TabIndex = 61;
			this.label40.Text = "Par-Buffer-0 Memory Address:";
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
			this.tabPage_FMC.Size = new System.Drawing.Size(315, 568);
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
			this.numericEdit_FCNTR.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
			this.numericEdit_FCNTR.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.Indicator;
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
			this.numericUpDown_DMA_BC.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.numericUpDown_DMA_BC.Hexadecimal = true;
			this.numericUpDown_DMA_BC.Location = new System.Drawing.Point(196, 55);
			this.numericUpDown_DMA_BC.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
			this.numericUpDown_DMA_BC.Name = "numericUpDown_DMA_BC";
			this.numericUpDown_DMA_BC.Size = new System.Drawing.Size(116, 20);
			this.numericUpDown_DMA_BC.TabIndex = 70;
			this.numericUpDown_DMA_BC.ValueChanged += new System.EventHandler(this.numericUpDown_DMA_BC_ValueChanged);
			// 
			// numericUpDown_DMA_ADDR
			// 
			this.numericUpDown_DMA_ADDR.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.numericUpDown_DMA_ADDR.Hexadecimal = true;
			this.numericUpDown_DMA_ADDR.Location = new System.Drawing.Point(196, 29);
			this.numericUpDown_DMA_ADDR.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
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
			this.numericUpDown_FMCselect.Maximum = new decimal(new int[] { 2, 0, 0, 0 });
			this.numericUpDown_FMCselect.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.numericUpDown_FMCselect.Name = "numericUpDown_FMCselect";
			this.numericUpDown_FMCselect.Size = new System.Drawing.Size(32, 20);
			this.numericUpDown_FMCselect.TabIndex = 61;
			this.numericUpDown_FMCselect.Value = new decimal(new int[] { 1, 0, 0, 0 });
			this.numericUpDown_FMCselect.ValueChanged += new System.EventHandler(this.numericUpDown_FMCselect_ValueChanged);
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
			this.tabPage_SPI.Size = new System.Drawing.Size(315, 568);
			this.tabPage_SPI.TabIndex = 5;
			this.tabPage_SPI.Text = "SPI";
			this.tabPage_SPI.UseVisualStyleBackColor = true;
			// 
			// button_SPIread
			// 
			this.button_SPIread.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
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
			this.button_SPIwrite.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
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
			this.numericUpDown_SPIaddress.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.numericUpDown_SPIaddress.Hexadecimal = true;
			this.numericUpDown_SPIaddress.Location = new System.Drawing.Point(58, 3);
			this.numericUpDown_SPIaddress.Maximum = new decimal(new int[] { 32767, 0, 0, 0 });
			this.numericUpDown_SPIaddress.Name = "numericUpDown_SPIaddress";
			this.numericUpDown_SPIaddress.Size = new System.Drawing.Size(56, 20);
			this.numericUpDown_SPIaddress.TabIndex = 1;
			this.numericUpDown_SPIaddress.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// numericUpDown_SPIread
			// 
			this.numericUpDown_SPIread.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.numericUpDown_SPIread.Hexadecimal = true;
			this.numericUpDown_SPIread.Location = new System.Drawing.Point(58, 55);
			this.numericUpDown_SPIread.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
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
			this.numericUpDown_SPIwrite.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.numericUpDown_SPIwrite.Hexadecimal = true;
			this.numericUpDown_SPIwrite.Location = new System.Drawing.Point(58, 29);
			this.numericUpDown_SPIwrite.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			this.numericUpDown_SPIwrite.Name = "numericUpDown_SPIwrite";
			this.numericUpDown_SPIwrite.Size = new System.Drawing.Size(56, 20);
			this.numericUpDown_SPIwrite.TabIndex = 3;
			this.numericUpDown_SPIwrite.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// tabPage_FPGA
			// 
			this.tabPage_FPGA.Controls.Add(this.button1);
			this.tabPage_FPGA.Location = new System.Drawing.Point(4, 22);
			this.tabPage_FPGA.Name = "tabPage_FPGA";
			this.tabPage_FPGA.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage_FPGA.Size = new System.Drawing.Size(315, 568);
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
			// timer_refresh
			// 
			this.timer_refresh.Enabled = true;
			this.timer_refresh.Interval = 500;
			this.timer_refresh.Tick += new System.EventHandler(this.timer_refresh_Tick);
			// 
			// button_FmcPowerOn
			// 
			this.button_FmcPowerOn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.button_FmcPowerOn.Location = new System.Drawing.Point(12, 774);
			this.button_FmcPowerOn.Name = "button_FmcPowerOn";
			this.button_FmcPowerOn.Size = new System.Drawing.Size(323, 23);
			this.button_FmcPowerOn.TabIndex = 58;
			this.button_FmcPowerOn.Text = "FMC Power On";
			this.button_FmcPowerOn.UseVisualStyleBackColor = true;
			this.button_FmcPowerOn.Click += new System.EventHandler(this.button_FmcPowerOn_Click);
			// 
			// Form_advancedDebug
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(347, 831);
			this.Controls.Add(this.button_FmcPowerOn);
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
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ad9577_out0)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ad9577_out3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ad9577_out2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ad9577_out1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_ad9577crystal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DDRselect)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_MSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_B_WCNTR)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_B_RCNTR)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_BE_ADDR)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_BE_SYND)).EndInit();
			this.tabControl_debugControls.ResumeLayout(false);
			this.tabPage_power_V1.ResumeLayout(false);
			this.tabPage_power_V1.PerformLayout();
			this.tabPage_power_V2.ResumeLayout(false);
			this.tabPage_power_V2.PerformLayout();
			this.tabPage_clocking.ResumeLayout(false);
			this.tabPage_clocking.PerformLayout();
			this.tabPage_DDR3.ResumeLayout(false);
			this.tabPage_DDR3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_PBUF_0)).EndInit();
			this.tabPage_FMC.ResumeLayout(false);
			this.tabPage_FMC.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_FCNTR)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DMA_BC)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DMA_ADDR)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_FMCselect)).EndInit();
			this.tabPage_SPI.ResumeLayout(false);
			this.tabPage_SPI.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIaddress)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIread)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPIwrite)).EndInit();
			this.tabPage_FPGA.ResumeLayout(false);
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
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox textBox_12p0vVoltage_V1;
		private System.Windows.Forms.TextBox textBox_12p0vStatus_V1;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox textBox_fmc1_vadj;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox textBox_fpga1_vadj;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.TextBox textBox_fpga2_vadj;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.TextBox textBox_fmc2_vadj;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.TextBox textBox_inputVoltage_V1;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.TextBox textBox_fpga1v8;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.TextBox textBox_fpga1v0mgt;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.TextBox textBox_fpga1v0;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.TextBox textBox_fpga1v8mgt;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.TextBox textBox_fpga1v2mgt;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.TextBox textBox_fpga2v0;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.TextBox textBox_fmc_3p3v_V1;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Button button_flashLED;
		private System.Windows.Forms.Button button_powercycle;
		private System.Windows.Forms.Label label28;
		private System.Windows.Forms.Label label27;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.NumericUpDown numericUpDown_ad9577_out3;
		private System.Windows.Forms.NumericUpDown numericUpDown_ad9577_out2;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.NumericUpDown numericUpDown_ad9577_out1;
		private System.Windows.Forms.NumericUpDown numericUpDown_ad9577crystal;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label29;
		private System.Windows.Forms.Label label30;
		private System.Windows.Forms.Label label31;
		private System.Windows.Forms.NumericUpDown numericUpDown_ad9577_out0;
		private System.Windows.Forms.Label label32;
		private System.Windows.Forms.Label label33;
		private System.Windows.Forms.NumericUpDown numericUpDown_DDRselect;
		private System.Windows.Forms.CheckBox checkBox_F_OFLOW;
		private System.Windows.Forms.CheckBox checkBox_MIG_CAL_Done;
		private System.Windows.Forms.CheckBox checkBox_MIG_RST_In;
		private System.Windows.Forms.CheckBox checkBox_F_UFLOW;
		private System.Windows.Forms.CheckBox checkBox_MIG_Wr_FIFO_Rdy;
		private System.Windows.Forms.CheckBox checkBox_MIG_Cmd_FIFO_Rdy;
		private System.Windows.Forms.CheckBox checkBox_AINC_PB0;
		private System.Windows.Forms.CheckBox checkBox_AINC_PB1;
		private System.Windows.Forms.CheckBox checkBox_AINC_PB2;
		private System.Windows.Forms.CheckBox checkBox_AINC_PB3;
		private System.Windows.Forms.CheckBox checkBox_BIST_RUN;
		private System.Windows.Forms.CheckBox checkBox_BIST_CONT;
		private System.Windows.Forms.CheckBox checkBox_BIST_RO;
		private System.Windows.Forms.CheckBox checkBox_BIST_ERROR;
		private System.Windows.Forms.Label label34;
		private System.Windows.Forms.NumericUpDown numericUpDown_MSize;
		private System.Windows.Forms.Label label36;
		private System.Windows.Forms.NumericUpDown numericUpDown_B_RCNTR;
		private System.Windows.Forms.Label label35;
		private System.Windows.Forms.NumericUpDown numericUpDown_B_WCNTR;
		private System.Windows.Forms.Label label37;
		private System.Windows.Forms.NumericUpDown numericUpDown_BE_ADDR;
		private System.Windows.Forms.Label label38;
		private System.Windows.Forms.NumericUpDown numericUpDown_BE_SYND;
		private System.Windows.Forms.TabControl tabControl_debugControls;
		private System.Windows.Forms.TabPage tabPage_power_V1;
		private System.Windows.Forms.TabPage tabPage_clocking;
		private System.Windows.Forms.TabPage tabPage_DDR3;
		private System.Windows.Forms.TabPage tabPage_FMC;
		private System.Windows.Forms.Label label39;
		private System.Windows.Forms.Timer timer_refresh;
		private System.Windows.Forms.Label label43;
		private System.Windows.Forms.Label label42;
		private System.Windows.Forms.Label label41;
		private System.Windows.Forms.NumericUpDown numericUpDown_PBUF_3;
		private System.Windows.Forms.NumericUpDown numericUpDown_PBUF_2;
		private System.Windows.Forms.NumericUpDown numericUpDown_PBUF_1;
		private System.Windows.Forms.NumericUpDown numericUpDown_PBUF_0;
		private System.Windows.Forms.Label label40;
		private System.Windows.Forms.CheckBox checkBox_fpgaFan;
		private System.Windows.Forms.Label label44;
		private System.Windows.Forms.NumericUpDown numericUpDown_FMCselect;
		private System.Windows.Forms.NumericUpDown numericUpDown_DMA_ADDR;
		private System.Windows.Forms.Label label46;
		private System.Windows.Forms.NumericUpDown numericUpDown_DMA_BC;
		private System.Windows.Forms.Label label47;
		private System.Windows.Forms.Label label48;
		private System.Windows.Forms.CheckBox checkBox_RXPUSH_HI_STKY;
		private System.Windows.Forms.CheckBox checkBox_OFLOW_STKY;
		private System.Windows.Forms.CheckBox checkBox_RXPUSH_LO_STKY;
		private System.Windows.Forms.CheckBox checkBox_RX_PUSH;
		private System.Windows.Forms.CheckBox checkBox_TXPOP_LO_STKY;
		private System.Windows.Forms.CheckBox checkBox_TXPOP_HI_STKY;
		private System.Windows.Forms.CheckBox checkBox_UFLOW_STKY;
		private System.Windows.Forms.CheckBox checkBox_TX_POP;
		private System.Windows.Forms.TextBox textBox_moduleID;
		private System.Windows.Forms.Label label49;
		private System.Windows.Forms.Button button_moduleSettings;
		private System.Windows.Forms.TabPage tabPage_SPI;
		private System.Windows.Forms.Button button_SPIread;
		private System.Windows.Forms.Button button_SPIwrite;
		private System.Windows.Forms.NumericUpDown numericUpDown_SPIaddress;
		private System.Windows.Forms.NumericUpDown numericUpDown_SPIread;
		private System.Windows.Forms.Label label51;
		private System.Windows.Forms.Label label45;
		private System.Windows.Forms.Label label50;
		private System.Windows.Forms.NumericUpDown numericUpDown_SPIwrite;
		private System.Windows.Forms.Label label55;
		private System.Windows.Forms.TextBox textBox_fantach;
		private System.Windows.Forms.ComboBox comboBox_B_TYPE;
		private System.Windows.Forms.Label label56;
		private System.Windows.Forms.TabPage tabPage_FPGA;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.TextBox textBox_ddr_dcntr;
		private System.Windows.Forms.Label label57;
		private System.Windows.Forms.TabPage tabPage_power_V2;
		private System.Windows.Forms.TextBox textBox_inputVoltage_V2;
		private System.Windows.Forms.Label label58;
		private System.Windows.Forms.Label label59;
		private System.Windows.Forms.TextBox textBox_12p0vVoltage_V2;
		private System.Windows.Forms.TextBox textBox_fmc_3p3v_V2;
		private System.Windows.Forms.Label label61;
		private System.Windows.Forms.CheckBox checkBox_V2_EnableFMCSupplies;
		private System.Windows.Forms.TextBox textBox_fpga_1v0_V2;
		private System.Windows.Forms.Label label62;
		private System.Windows.Forms.TextBox textBox_fpga_1v8_V2;
		private System.Windows.Forms.Label label63;
		private System.Windows.Forms.TextBox textBox_fpga_2v0_V2;
		private System.Windows.Forms.Label label64;
		private System.Windows.Forms.TextBox textBox_fpga_1v2_mgt_V2;
		private System.Windows.Forms.Label label65;
		private System.Windows.Forms.TextBox textBox_fpga_1v0_mgt_V2;
		private System.Windows.Forms.Label label66;
		private System.Windows.Forms.Label label67;
		private System.Windows.Forms.TextBox textBox_fmc_1v8_V2;
		private System.Windows.Forms.TextBox textBox_vcc1v5_V2;
		private System.Windows.Forms.Label label69;
		private System.Windows.Forms.TextBox textBox_vcc3v3_V2;
		private System.Windows.Forms.Label label68;
		private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_FCNTR;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ComboBox comboBox_ReadSODIMM;
		private System.Windows.Forms.Label label71;
		private System.Windows.Forms.Label label70;
		private System.Windows.Forms.ComboBox comboBox_WriteSODIMM;
		private System.Windows.Forms.Button button_FmcPowerOn;
		private System.Windows.Forms.CheckBox checkBox_PD02;
	}
}
