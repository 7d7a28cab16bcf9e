namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
	partial class DebugPanel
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

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.panel_testControls = new System.Windows.Forms.Panel();
			this.textBox_uid = new System.Windows.Forms.TextBox();
			this.button_uid = new System.Windows.Forms.Button();
			this.button_regDump = new System.Windows.Forms.Button();
			this.radioButton_hc7044 = new System.Windows.Forms.RadioButton();
			this.radioButton_ad9986 = new System.Windows.Forms.RadioButton();
			this.label_unitIndex = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.progressBar_SpiRdWrRepeat = new System.Windows.Forms.ProgressBar();
			this.buttonConfigureFpga = new System.Windows.Forms.Button();
			this.button_fmcSuppliesOn = new System.Windows.Forms.Button();
			this.fpgaLoadProgressBar = new System.Windows.Forms.ProgressBar();
			this.label_readScratchVal = new System.Windows.Forms.Label();
			this.button_FlashLed = new System.Windows.Forms.Button();
			this.label_writeScratchVal = new System.Windows.Forms.Label();
			this.textBox_registerAddress = new System.Windows.Forms.TextBox();
			this.button_readScratchReg = new System.Windows.Forms.Button();
			this.textBox_spiRegAddr = new System.Windows.Forms.TextBox();
			this.button_spiRdWrRepeatCancel = new System.Windows.Forms.Button();
			this.button_ReadRegister = new System.Windows.Forms.Button();
			this.button_writeScratchReg = new System.Windows.Forms.Button();
			this.label_RegVal = new System.Windows.Forms.Label();
			this.button_initSpiMaster = new System.Windows.Forms.Button();
			this.button_WriteReg = new System.Windows.Forms.Button();
			this.label_evalBoardName = new System.Windows.Forms.Label();
			this.textBox_registerWriteVal = new System.Windows.Forms.TextBox();
			this.button_readEeprom = new System.Windows.Forms.Button();
			this.textBox_spiRegVal = new System.Windows.Forms.TextBox();
			this.label_spiReg = new System.Windows.Forms.Label();
			this.textBox_repeatLastRdWrCount = new System.Windows.Forms.TextBox();
			this.label_regAddr = new System.Windows.Forms.Label();
			this.textBox_mapOffset = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label_mapOffset = new System.Windows.Forms.Label();
			this.label_writeSpiReg = new System.Windows.Forms.Label();
			this.label_writeValue = new System.Windows.Forms.Label();
			this.lFpgaLoadSuccess = new System.Windows.Forms.Label();
			this.panel_testControls.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_testControls
			// 
			this.panel_testControls.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panel_testControls.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel_testControls.Controls.Add(this.lFpgaLoadSuccess);
			this.panel_testControls.Controls.Add(this.textBox_uid);
			this.panel_testControls.Controls.Add(this.button_uid);
			this.panel_testControls.Controls.Add(this.button_regDump);
			this.panel_testControls.Controls.Add(this.radioButton_hc7044);
			this.panel_testControls.Controls.Add(this.radioButton_ad9986);
			this.panel_testControls.Controls.Add(this.label_unitIndex);
			this.panel_testControls.Controls.Add(this.label1);
			this.panel_testControls.Controls.Add(this.progressBar_SpiRdWrRepeat);
			this.panel_testControls.Controls.Add(this.buttonConfigureFpga);
			this.panel_testControls.Controls.Add(this.button_fmcSuppliesOn);
			this.panel_testControls.Controls.Add(this.fpgaLoadProgressBar);
			this.panel_testControls.Controls.Add(this.label_readScratchVal);
			this.panel_testControls.Controls.Add(this.button_FlashLed);
			this.panel_testControls.Controls.Add(this.label_writeScratchVal);
			this.panel_testControls.Controls.Add(this.textBox_registerAddress);
			this.panel_testControls.Controls.Add(this.button_readScratchReg);
			this.panel_testControls.Controls.Add(this.textBox_spiRegAddr);
			this.panel_testControls.Controls.Add(this.button_spiRdWrRepeatCancel);
			this.panel_testControls.Controls.Add(this.button_ReadRegister);
			this.panel_testControls.Controls.Add(this.button_writeScratchReg);
			this.panel_testControls.Controls.Add(this.label_RegVal);
			this.panel_testControls.Controls.Add(this.button_initSpiMaster);
			this.panel_testControls.Controls.Add(this.button_WriteReg);
			this.panel_testControls.Controls.Add(this.label_evalBoardName);
			this.panel_testControls.Controls.Add(this.textBox_registerWriteVal);
			this.panel_testControls.Controls.Add(this.button_readEeprom);
			this.panel_testControls.Controls.Add(this.textBox_spiRegVal);
			this.panel_testControls.Controls.Add(this.label_spiReg);
			this.panel_testControls.Controls.Add(this.textBox_repeatLastRdWrCount);
			this.panel_testControls.Controls.Add(this.label_regAddr);
			this.panel_testControls.Controls.Add(this.textBox_mapOffset);
			this.panel_testControls.Controls.Add(this.label2);
			this.panel_testControls.Controls.Add(this.label_mapOffset);
			this.panel_testControls.Controls.Add(this.label_writeSpiReg);
			this.panel_testControls.Controls.Add(this.label_writeValue);
			this.panel_testControls.Location = new System.Drawing.Point(3, 3);
			this.panel_testControls.Name = "panel_testControls";
			this.panel_testControls.Size = new System.Drawing.Size(782, 229);
			this.panel_testControls.TabIndex = 24;
			// 
			// textBox_uid
			// 
			this.textBox_uid.Location = new System.Drawing.Point(514, 46);
			this.textBox_uid.Name = "textBox_uid";
			this.textBox_uid.ReadOnly = true;
			this.textBox_uid.Size = new System.Drawing.Size(261, 20);
			this.textBox_uid.TabIndex = 26;
			this.textBox_uid.Text = "00112233445566778899aabbccddee";
			this.textBox_uid.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// button_uid
			// 
			this.button_uid.Location = new System.Drawing.Point(663, 17);
			this.button_uid.Name = "button_uid";
			this.button_uid.Size = new System.Drawing.Size(112, 23);
			this.button_uid.TabIndex = 25;
			this.button_uid.Text = "TxFE UID";
			this.button_uid.UseVisualStyleBackColor = true;
			this.button_uid.Click += new System.EventHandler(this.button_uid_Click);
			// 
			// button_regDump
			// 
			this.button_regDump.Location = new System.Drawing.Point(700, 72);
			this.button_regDump.Name = "button_regDump";
			this.button_regDump.Size = new System.Drawing.Size(75, 23);
			this.button_regDump.TabIndex = 24;
			this.button_regDump.Text = "Reg Dump...";
			this.button_regDump.UseVisualStyleBackColor = true;
			this.button_regDump.Click += new System.EventHandler(this.button_regDump_Click);
			// 
			// radioButton_hc7044
			// 
			this.radioButton_hc7044.AutoSize = true;
			this.radioButton_hc7044.Location = new System.Drawing.Point(584, 108);
			this.radioButton_hc7044.Name = "radioButton_hc7044";
			this.radioButton_hc7044.Size = new System.Drawing.Size(64, 17);
			this.radioButton_hc7044.TabIndex = 23;
			this.radioButton_hc7044.TabStop = true;
			this.radioButton_hc7044.Text = "HC7044";
			this.radioButton_hc7044.UseVisualStyleBackColor = true;
			this.radioButton_hc7044.Click += new System.EventHandler(this.radioButton_hc7044_CheckedChanged);
			// 
			// radioButton_ad9986
			// 
			this.radioButton_ad9986.AutoSize = true;
			this.radioButton_ad9986.Location = new System.Drawing.Point(514, 108);
			this.radioButton_ad9986.Name = "radioButton_ad9986";
			this.radioButton_ad9986.Size = new System.Drawing.Size(64, 17);
			this.radioButton_ad9986.TabIndex = 22;
			this.radioButton_ad9986.TabStop = true;
			this.radioButton_ad9986.Text = "AD9986";
			this.radioButton_ad9986.UseVisualStyleBackColor = true;
			this.radioButton_ad9986.Click += new System.EventHandler(this.radioButton_ad9986_CheckedChanged);
			// 
			// label_unitIndex
			// 
			this.label_unitIndex.AutoSize = true;
			this.label_unitIndex.Location = new System.Drawing.Point(25, 16);
			this.label_unitIndex.Name = "label_unitIndex";
			this.label_unitIndex.Size = new System.Drawing.Size(34, 13);
			this.label_unitIndex.TabIndex = 21;
			this.label_unitIndex.Text = "Unit x";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(22, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(135, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Show the device path here";
			// 
			// progressBar_SpiRdWrRepeat
			// 
			this.progressBar_SpiRdWrRepeat.Location = new System.Drawing.Point(514, 194);
			this.progressBar_SpiRdWrRepeat.Name = "progressBar_SpiRdWrRepeat";
			this.progressBar_SpiRdWrRepeat.Size = new System.Drawing.Size(109, 10);
			this.progressBar_SpiRdWrRepeat.TabIndex = 20;
			// 
			// buttonConfigureFpga
			// 
			this.buttonConfigureFpga.Location = new System.Drawing.Point(25, 77);
			this.buttonConfigureFpga.Name = "buttonConfigureFpga";
			this.buttonConfigureFpga.Size = new System.Drawing.Size(160, 23);
			this.buttonConfigureFpga.TabIndex = 1;
			this.buttonConfigureFpga.Text = "Configure FPGA...";
			this.buttonConfigureFpga.UseVisualStyleBackColor = true;
			this.buttonConfigureFpga.Click += new System.EventHandler(this.buttonConfigureFpga_Click);
			// 
			// button_fmcSuppliesOn
			// 
			this.button_fmcSuppliesOn.Location = new System.Drawing.Point(110, 48);
			this.button_fmcSuppliesOn.Name = "button_fmcSuppliesOn";
			this.button_fmcSuppliesOn.Size = new System.Drawing.Size(176, 23);
			this.button_fmcSuppliesOn.TabIndex = 19;
			this.button_fmcSuppliesOn.Text = "FMC Supplies On";
			this.button_fmcSuppliesOn.UseVisualStyleBackColor = true;
			this.button_fmcSuppliesOn.Click += new System.EventHandler(this.button_fmcSuppliesOn_Click);
			// 
			// fpgaLoadProgressBar
			// 
			this.fpgaLoadProgressBar.Location = new System.Drawing.Point(25, 107);
			this.fpgaLoadProgressBar.Name = "fpgaLoadProgressBar";
			this.fpgaLoadProgressBar.Size = new System.Drawing.Size(160, 10);
			this.fpgaLoadProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.fpgaLoadProgressBar.TabIndex = 2;
			this.fpgaLoadProgressBar.Visible = false;
			// 
			// label_readScratchVal
			// 
			this.label_readScratchVal.AutoSize = true;
			this.label_readScratchVal.Location = new System.Drawing.Point(626, 141);
			this.label_readScratchVal.Name = "label_readScratchVal";
			this.label_readScratchVal.Size = new System.Drawing.Size(29, 13);
			this.label_readScratchVal.TabIndex = 18;
			this.label_readScratchVal.Text = "RD: ";
			// 
			// button_FlashLed
			// 
			this.button_FlashLed.Location = new System.Drawing.Point(25, 48);
			this.button_FlashLed.Name = "button_FlashLed";
			this.button_FlashLed.Size = new System.Drawing.Size(75, 23);
			this.button_FlashLed.TabIndex = 3;
			this.button_FlashLed.Text = "Flash LED";
			this.button_FlashLed.UseVisualStyleBackColor = true;
			this.button_FlashLed.Click += new System.EventHandler(this.button_FlashLed_Click);
			// 
			// label_writeScratchVal
			// 
			this.label_writeScratchVal.AutoSize = true;
			this.label_writeScratchVal.Location = new System.Drawing.Point(626, 168);
			this.label_writeScratchVal.Name = "label_writeScratchVal";
			this.label_writeScratchVal.Size = new System.Drawing.Size(32, 13);
			this.label_writeScratchVal.TabIndex = 17;
			this.label_writeScratchVal.Text = "WR: ";
			// 
			// textBox_registerAddress
			// 
			this.textBox_registerAddress.Location = new System.Drawing.Point(110, 133);
			this.textBox_registerAddress.Name = "textBox_registerAddress";
			this.textBox_registerAddress.Size = new System.Drawing.Size(75, 20);
			this.textBox_registerAddress.TabIndex = 4;
			this.textBox_registerAddress.Text = "100";
			// 
			// button_readScratchReg
			// 
			this.button_readScratchReg.Location = new System.Drawing.Point(512, 131);
			this.button_readScratchReg.Name = "button_readScratchReg";
			this.button_readScratchReg.Size = new System.Drawing.Size(112, 23);
			this.button_readScratchReg.TabIndex = 16;
			this.button_readScratchReg.Text = "Read SPI Reg";
			this.button_readScratchReg.UseVisualStyleBackColor = true;
			this.button_readScratchReg.Click += new System.EventHandler(this.button_readSpiReg_Click);
			// 
			// textBox_spiRegAddr
			// 
			this.textBox_spiRegAddr.Location = new System.Drawing.Point(431, 133);
			this.textBox_spiRegAddr.Name = "textBox_spiRegAddr";
			this.textBox_spiRegAddr.Size = new System.Drawing.Size(75, 20);
			this.textBox_spiRegAddr.TabIndex = 4;
			this.textBox_spiRegAddr.Text = "A";
			// 
			// button_spiRdWrRepeatCancel
			// 
			this.button_spiRdWrRepeatCancel.Location = new System.Drawing.Point(629, 189);
			this.button_spiRdWrRepeatCancel.Name = "button_spiRdWrRepeatCancel";
			this.button_spiRdWrRepeatCancel.Size = new System.Drawing.Size(62, 23);
			this.button_spiRdWrRepeatCancel.TabIndex = 16;
			this.button_spiRdWrRepeatCancel.Text = "Cancel";
			this.button_spiRdWrRepeatCancel.UseVisualStyleBackColor = true;
			this.button_spiRdWrRepeatCancel.Click += new System.EventHandler(this.button_spiRdWrRepeatCancel_Click);
			// 
			// button_ReadRegister
			// 
			this.button_ReadRegister.Location = new System.Drawing.Point(192, 131);
			this.button_ReadRegister.Name = "button_ReadRegister";
			this.button_ReadRegister.Size = new System.Drawing.Size(75, 23);
			this.button_ReadRegister.TabIndex = 5;
			this.button_ReadRegister.Text = "Read Reg";
			this.button_ReadRegister.UseVisualStyleBackColor = true;
			this.button_ReadRegister.Click += new System.EventHandler(this.button_ReadRegister_Click);
			// 
			// button_writeScratchReg
			// 
			this.button_writeScratchReg.Location = new System.Drawing.Point(512, 160);
			this.button_writeScratchReg.Name = "button_writeScratchReg";
			this.button_writeScratchReg.Size = new System.Drawing.Size(112, 23);
			this.button_writeScratchReg.TabIndex = 16;
			this.button_writeScratchReg.Text = "Write SPI Reg";
			this.button_writeScratchReg.UseVisualStyleBackColor = true;
			this.button_writeScratchReg.Click += new System.EventHandler(this.button_writeSpiReg_Click);
			// 
			// label_RegVal
			// 
			this.label_RegVal.AutoSize = true;
			this.label_RegVal.Location = new System.Drawing.Point(273, 136);
			this.label_RegVal.Name = "label_RegVal";
			this.label_RegVal.Size = new System.Drawing.Size(66, 13);
			this.label_RegVal.TabIndex = 6;
			this.label_RegVal.Text = "0x12345678";
			// 
			// button_initSpiMaster
			// 
			this.button_initSpiMaster.Location = new System.Drawing.Point(512, 72);
			this.button_initSpiMaster.Name = "button_initSpiMaster";
			this.button_initSpiMaster.Size = new System.Drawing.Size(112, 23);
			this.button_initSpiMaster.TabIndex = 15;
			this.button_initSpiMaster.Text = "Init SPI Master";
			this.button_initSpiMaster.UseVisualStyleBackColor = true;
			this.button_initSpiMaster.Click += new System.EventHandler(this.button_initSpiMaster_Click);
			// 
			// button_WriteReg
			// 
			this.button_WriteReg.Location = new System.Drawing.Point(192, 161);
			this.button_WriteReg.Name = "button_WriteReg";
			this.button_WriteReg.Size = new System.Drawing.Size(75, 23);
			this.button_WriteReg.TabIndex = 7;
			this.button_WriteReg.Text = "Write Reg";
			this.button_WriteReg.UseVisualStyleBackColor = true;
			this.button_WriteReg.Click += new System.EventHandler(this.button_WriteReg_Click);
			// 
			// label_evalBoardName
			// 
			this.label_evalBoardName.AutoSize = true;
			this.label_evalBoardName.Location = new System.Drawing.Point(308, 77);
			this.label_evalBoardName.Name = "label_evalBoardName";
			this.label_evalBoardName.Size = new System.Drawing.Size(98, 13);
			this.label_evalBoardName.TabIndex = 14;
			this.label_evalBoardName.Text = "<eval board name>";
			// 
			// textBox_registerWriteVal
			// 
			this.textBox_registerWriteVal.Location = new System.Drawing.Point(110, 160);
			this.textBox_registerWriteVal.Name = "textBox_registerWriteVal";
			this.textBox_registerWriteVal.Size = new System.Drawing.Size(76, 20);
			this.textBox_registerWriteVal.TabIndex = 8;
			this.textBox_registerWriteVal.Text = "0";
			// 
			// button_readEeprom
			// 
			this.button_readEeprom.Location = new System.Drawing.Point(308, 48);
			this.button_readEeprom.Name = "button_readEeprom";
			this.button_readEeprom.Size = new System.Drawing.Size(126, 23);
			this.button_readEeprom.TabIndex = 13;
			this.button_readEeprom.Text = "Read Eeprom";
			this.button_readEeprom.UseVisualStyleBackColor = true;
			this.button_readEeprom.Click += new System.EventHandler(this.button_readEeprom_Click);
			// 
			// textBox_spiRegVal
			// 
			this.textBox_spiRegVal.Location = new System.Drawing.Point(431, 161);
			this.textBox_spiRegVal.Name = "textBox_spiRegVal";
			this.textBox_spiRegVal.Size = new System.Drawing.Size(76, 20);
			this.textBox_spiRegVal.TabIndex = 8;
			this.textBox_spiRegVal.Text = "0";
			// 
			// label_spiReg
			// 
			this.label_spiReg.AutoSize = true;
			this.label_spiReg.Location = new System.Drawing.Point(373, 136);
			this.label_spiReg.Name = "label_spiReg";
			this.label_spiReg.Size = new System.Drawing.Size(47, 13);
			this.label_spiReg.TabIndex = 12;
			this.label_spiReg.Text = "SPI Reg";
			// 
			// textBox_repeatLastRdWrCount
			// 
			this.textBox_repeatLastRdWrCount.Location = new System.Drawing.Point(431, 185);
			this.textBox_repeatLastRdWrCount.Name = "textBox_repeatLastRdWrCount";
			this.textBox_repeatLastRdWrCount.Size = new System.Drawing.Size(76, 20);
			this.textBox_repeatLastRdWrCount.TabIndex = 8;
			this.textBox_repeatLastRdWrCount.Text = "1";
			// 
			// label_regAddr
			// 
			this.label_regAddr.AutoSize = true;
			this.label_regAddr.Location = new System.Drawing.Point(22, 136);
			this.label_regAddr.Name = "label_regAddr";
			this.label_regAddr.Size = new System.Drawing.Size(52, 13);
			this.label_regAddr.TabIndex = 12;
			this.label_regAddr.Text = "Reg Addr";
			// 
			// textBox_mapOffset
			// 
			this.textBox_mapOffset.Location = new System.Drawing.Point(110, 189);
			this.textBox_mapOffset.Name = "textBox_mapOffset";
			this.textBox_mapOffset.Size = new System.Drawing.Size(75, 20);
			this.textBox_mapOffset.TabIndex = 9;
			this.textBox_mapOffset.Text = "0x08000000";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(316, 188);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(109, 13);
			this.label2.TabIndex = 11;
			this.label2.Text = "Repeat Rd/Wr Count";
			// 
			// label_mapOffset
			// 
			this.label_mapOffset.AutoSize = true;
			this.label_mapOffset.Location = new System.Drawing.Point(13, 192);
			this.label_mapOffset.Name = "label_mapOffset";
			this.label_mapOffset.Size = new System.Drawing.Size(87, 13);
			this.label_mapOffset.TabIndex = 10;
			this.label_mapOffset.Text = "FPGA map offset";
			// 
			// label_writeSpiReg
			// 
			this.label_writeSpiReg.AutoSize = true;
			this.label_writeSpiReg.Location = new System.Drawing.Point(362, 164);
			this.label_writeSpiReg.Name = "label_writeSpiReg";
			this.label_writeSpiReg.Size = new System.Drawing.Size(68, 13);
			this.label_writeSpiReg.TabIndex = 11;
			this.label_writeSpiReg.Text = "Spi Write Val";
			// 
			// label_writeValue
			// 
			this.label_writeValue.AutoSize = true;
			this.label_writeValue.Location = new System.Drawing.Point(16, 161);
			this.label_writeValue.Name = "label_writeValue";
			this.label_writeValue.Size = new System.Drawing.Size(62, 13);
			this.label_writeValue.TabIndex = 11;
			this.label_writeValue.Text = "Write Value";
			// 
			// lFpgaLoadSuccess
			// 
			this.lFpgaLoadSuccess.AutoSize = true;
			this.lFpgaLoadSuccess.ForeColor = System.Drawing.Color.Green;
			this.lFpgaLoadSuccess.Location = new System.Drawing.Point(191, 82);
			this.lFpgaLoadSuccess.Name = "lFpgaLoadSuccess";
			this.lFpgaLoadSuccess.Size = new System.Drawing.Size(51, 13);
			this.lFpgaLoadSuccess.TabIndex = 27;
			this.lFpgaLoadSuccess.Text = "Success!";
			this.lFpgaLoadSuccess.Visible = false;
			// 
			// DebugPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel_testControls);
			this.Name = "DebugPanel";
			this.Size = new System.Drawing.Size(788, 236);
			this.panel_testControls.ResumeLayout(false);
			this.panel_testControls.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Panel panel_testControls;
		private System.Windows.Forms.RadioButton radioButton_hc7044;
		private System.Windows.Forms.RadioButton radioButton_ad9986;
		private System.Windows.Forms.Label label_unitIndex;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ProgressBar progressBar_SpiRdWrRepeat;
		private System.Windows.Forms.Button buttonConfigureFpga;
		private System.Windows.Forms.Button button_fmcSuppliesOn;
		private System.Windows.Forms.ProgressBar fpgaLoadProgressBar;
		private System.Windows.Forms.Label label_readScratchVal;
		private System.Windows.Forms.Button button_FlashLed;
		private System.Windows.Forms.Label label_writeScratchVal;
		private System.Windows.Forms.TextBox textBox_registerAddress;
		private System.Windows.Forms.Button button_readScratchReg;
		private System.Windows.Forms.TextBox textBox_spiRegAddr;
		private System.Windows.Forms.Button button_spiRdWrRepeatCancel;
		private System.Windows.Forms.Button button_ReadRegister;
		private System.Windows.Forms.Button button_writeScratchReg;
		private System.Windows.Forms.Label label_RegVal;
		private System.Windows.Forms.Button button_initSpiMaster;
		private System.Windows.Forms.Button button_WriteReg;
		private System.Windows.Forms.Label label_evalBoardName;
		private System.Windows.Forms.TextBox textBox_registerWriteVal;
		private System.Windows.Forms.Button button_readEeprom;
		private System.Windows.Forms.TextBox textBox_spiRegVal;
		private System.Windows.Forms.Label label_spiReg;
		private System.Windows.Forms.TextBox textBox_repeatLastRdWrCount;
		private System.Windows.Forms.Label label_regAddr;
		private System.Windows.Forms.TextBox textBox_mapOffset;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label_mapOffset;
		private System.Windows.Forms.Label label_writeSpiReg;
		private System.Windows.Forms.Label label_writeValue;
		private System.Windows.Forms.Button button_regDump;
		private System.Windows.Forms.Button button_uid;
		private System.Windows.Forms.TextBox textBox_uid;
		private System.Windows.Forms.Label lFpgaLoadSuccess;
	}
}
