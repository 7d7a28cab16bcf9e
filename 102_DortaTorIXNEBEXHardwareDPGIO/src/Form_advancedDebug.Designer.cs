namespace DortaTor.IXNEBEX.Hardware.DPGIO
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.numericUpDown_writeRegister = new System.Windows.Forms.NumericUpDown();
            this.button_setRegister = new System.Windows.Forms.Button();
            this.button_getRegister = new System.Windows.Forms.Button();
            this.textBox_readRegister = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDown_registerAddress = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.progressBar_firmwareUpdate = new System.Windows.Forms.ProgressBar();
            this.button_updateFirmware = new System.Windows.Forms.Button();
            this.textBox_currentFirmwareVersion = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.CNetHelpProvider = new System.Windows.Forms.HelpProvider();
            this.label5 = new System.Windows.Forms.Label();
            this.textBox_serialNumber = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.button1 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_writeRegister)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_registerAddress)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.numericUpDown_writeRegister);
            this.groupBox1.Controls.Add(this.button_setRegister);
            this.groupBox1.Controls.Add(this.button_getRegister);
            this.groupBox1.Controls.Add(this.textBox_readRegister);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.numericUpDown_registerAddress);
            this.groupBox1.Controls.Add(this.label1);
            this.CNetHelpProvider.SetHelpKeyword(this.groupBox1, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Advanced_Debug.htm");
            this.CNetHelpProvider.SetHelpNavigator(this.groupBox1, System.Windows.Forms.HelpNavigator.Topic);
            this.groupBox1.Location = new System.Drawing.Point(12, 38);
            this.groupBox1.Name = "groupBox1";
            this.CNetHelpProvider.SetShowHelp(this.groupBox1, true);
            this.groupBox1.Size = new System.Drawing.Size(377, 77);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "FPGA SPI Access";
            // 
            // numericUpDown_writeRegister
            // 
            this.CNetHelpProvider.SetHelpKeyword(this.numericUpDown_writeRegister, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Advanced_Debug.htm");
            this.CNetHelpProvider.SetHelpNavigator(this.numericUpDown_writeRegister, System.Windows.Forms.HelpNavigator.Topic);
            this.numericUpDown_writeRegister.Hexadecimal = true;
            this.numericUpDown_writeRegister.Location = new System.Drawing.Point(182, 45);
            this.numericUpDown_writeRegister.Maximum = new decimal(new int[] {
            -1,
            0,
            0,
            0});
            this.numericUpDown_writeRegister.Name = "numericUpDown_writeRegister";
            this.CNetHelpProvider.SetShowHelp(this.numericUpDown_writeRegister, true);
            this.numericUpDown_writeRegister.Size = new System.Drawing.Size(100, 20);
            this.numericUpDown_writeRegister.TabIndex = 8;
            this.numericUpDown_writeRegister.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // button_setRegister
            // 
            this.CNetHelpProvider.SetHelpKeyword(this.button_setRegister, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Advanced_Debug.htm");
            this.CNetHelpProvider.SetHelpNavigator(this.button_setRegister, System.Windows.Forms.HelpNavigator.Topic);
            this.button_setRegister.Location = new System.Drawing.Point(288, 45);
            this.button_setRegister.Name = "button_setRegister";
            this.CNetHelpProvider.SetShowHelp(this.button_setRegister, true);
            this.button_setRegister.Size = new System.Drawing.Size(75, 20);
            this.button_setRegister.TabIndex = 7;
            this.button_setRegister.Text = "Set";
            this.button_setRegister.UseVisualStyleBackColor = true;
            this.button_setRegister.Click += new System.EventHandler(this.button_setRegister_Click);
            // 
            // button_getRegister
            // 
            this.CNetHelpProvider.SetHelpKeyword(this.button_getRegister, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Advanced_Debug.htm");
            this.CNetHelpProvider.SetHelpNavigator(this.button_getRegister, System.Windows.Forms.HelpNavigator.Topic);
            this.button_getRegister.Location = new System.Drawing.Point(288, 19);
            this.button_getRegister.Name = "button_getRegister";
            this.CNetHelpProvider.SetShowHelp(this.button_getRegister, true);
            this.button_getRegister.Size = new System.Drawing.Size(75, 20);
            this.button_getRegister.TabIndex = 6;
            this.button_getRegister.Text = "Get";
            this.button_getRegister.UseVisualStyleBackColor = true;
            this.button_getRegister.Click += new System.EventHandler(this.button_getRegister_Click);
            // 
            // textBox_readRegister
            // 
            this.CNetHelpProvider.SetHelpKeyword(this.textBox_readRegister, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Advanced_Debug.htm");
            this.CNetHelpProvider.SetHelpNavigator(this.textBox_readRegister, System.Windows.Forms.HelpNavigator.Topic);
            this.textBox_readRegister.Location = new System.Drawing.Point(182, 19);
            this.textBox_readRegister.Name = "textBox_readRegister";
            this.textBox_readRegister.ReadOnly = true;
            this.CNetHelpProvider.SetShowHelp(this.textBox_readRegister, true);
            this.textBox_readRegister.Size = new System.Drawing.Size(100, 20);
            this.textBox_readRegister.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.CNetHelpProvider.SetHelpKeyword(this.label3, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Advanced_Debug.htm");
            this.CNetHelpProvider.SetHelpNavigator(this.label3, System.Windows.Forms.HelpNavigator.Topic);
            this.label3.Location = new System.Drawing.Point(141, 48);
            this.label3.Name = "label3";
            this.CNetHelpProvider.SetShowHelp(this.label3, true);
            this.label3.Size = new System.Drawing.Size(35, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Write:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.CNetHelpProvider.SetHelpKeyword(this.label2, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Advanced_Debug.htm");
            this.CNetHelpProvider.SetHelpNavigator(this.label2, System.Windows.Forms.HelpNavigator.Topic);
            this.label2.Location = new System.Drawing.Point(140, 22);
            this.label2.Name = "label2";
            this.CNetHelpProvider.SetShowHelp(this.label2, true);
            this.label2.Size = new System.Drawing.Size(36, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Read:";
            // 
            // numericUpDown_registerAddress
            // 
            this.CNetHelpProvider.SetHelpKeyword(this.numericUpDown_registerAddress, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Advanced_Debug.htm");
            this.CNetHelpProvider.SetHelpNavigator(this.numericUpDown_registerAddress, System.Windows.Forms.HelpNavigator.Topic);
            this.numericUpDown_registerAddress.Hexadecimal = true;
            this.numericUpDown_registerAddress.Location = new System.Drawing.Point(65, 38);
            this.numericUpDown_registerAddress.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this.numericUpDown_registerAddress.Name = "numericUpDown_registerAddress";
            this.CNetHelpProvider.SetShowHelp(this.numericUpDown_registerAddress, true);
            this.numericUpDown_registerAddress.Size = new System.Drawing.Size(70, 20);
            this.numericUpDown_registerAddress.TabIndex = 1;
            this.numericUpDown_registerAddress.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.CNetHelpProvider.SetHelpKeyword(this.label1, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Advanced_Debug.htm");
            this.CNetHelpProvider.SetHelpNavigator(this.label1, System.Windows.Forms.HelpNavigator.Topic);
            this.label1.Location = new System.Drawing.Point(6, 40);
            this.label1.Name = "label1";
            this.CNetHelpProvider.SetShowHelp(this.label1, true);
            this.label1.Size = new System.Drawing.Size(62, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Address: 0x";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.progressBar_firmwareUpdate);
            this.groupBox2.Controls.Add(this.button_updateFirmware);
            this.groupBox2.Controls.Add(this.textBox_currentFirmwareVersion);
            this.groupBox2.Controls.Add(this.label4);
            this.CNetHelpProvider.SetHelpKeyword(this.groupBox2, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Advanced_Debug.htm");
            this.CNetHelpProvider.SetHelpNavigator(this.groupBox2, System.Windows.Forms.HelpNavigator.Topic);
            this.groupBox2.Location = new System.Drawing.Point(12, 121);
            this.groupBox2.Name = "groupBox2";
            this.CNetHelpProvider.SetShowHelp(this.groupBox2, true);
            this.groupBox2.Size = new System.Drawing.Size(377, 56);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Firmware";
            // 
            // progressBar_firmwareUpdate
            // 
            this.CNetHelpProvider.SetHelpKeyword(this.progressBar_firmwareUpdate, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Advanced_Debug.htm");
            this.CNetHelpProvider.SetHelpNavigator(this.progressBar_firmwareUpdate, System.Windows.Forms.HelpNavigator.Topic);
            this.progressBar_firmwareUpdate.Location = new System.Drawing.Point(288, 19);
            this.progressBar_firmwareUpdate.Name = "progressBar_firmwareUpdate";
            this.CNetHelpProvider.SetShowHelp(this.progressBar_firmwareUpdate, true);
            this.progressBar_firmwareUpdate.Size = new System.Drawing.Size(83, 20);
            this.progressBar_firmwareUpdate.TabIndex = 3;
            this.progressBar_firmwareUpdate.Visible = false;
            // 
            // button_updateFirmware
            // 
            this.CNetHelpProvider.SetHelpKeyword(this.button_updateFirmware, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Advanced_Debug.htm");
            this.CNetHelpProvider.SetHelpNavigator(this.button_updateFirmware, System.Windows.Forms.HelpNavigator.Topic);
            this.button_updateFirmware.Location = new System.Drawing.Point(288, 17);
            this.button_updateFirmware.Name = "button_updateFirmware";
            this.CNetHelpProvider.SetShowHelp(this.button_updateFirmware, true);
            this.button_updateFirmware.Size = new System.Drawing.Size(75, 23);
            this.button_updateFirmware.TabIndex = 2;
            this.button_updateFirmware.Text = "Update";
            this.button_updateFirmware.UseVisualStyleBackColor = true;
            this.button_updateFirmware.Click += new System.EventHandler(this.button_updateFirmware_Click);
            // 
            // textBox_currentFirmwareVersion
            // 
            this.CNetHelpProvider.SetHelpKeyword(this.textBox_currentFirmwareVersion, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Advanced_Debug.htm");
            this.CNetHelpProvider.SetHelpNavigator(this.textBox_currentFirmwareVersion, System.Windows.Forms.HelpNavigator.Topic);
            this.textBox_currentFirmwareVersion.Location = new System.Drawing.Point(139, 19);
            this.textBox_currentFirmwareVersion.Name = "textBox_currentFirmwareVersion";
            this.textBox_currentFirmwareVersion.ReadOnly = true;
            this.CNetHelpProvider.SetShowHelp(this.textBox_currentFirmwareVersion, true);
            this.textBox_currentFirmwareVersion.Size = new System.Drawing.Size(143, 20);
            this.textBox_currentFirmwareVersion.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.CNetHelpProvider.SetHelpKeyword(this.label4, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Advanced_Debug.htm");
            this.CNetHelpProvider.SetHelpNavigator(this.label4, System.Windows.Forms.HelpNavigator.Topic);
            this.label4.Location = new System.Drawing.Point(6, 22);
            this.label4.Name = "label4";
            this.CNetHelpProvider.SetShowHelp(this.label4, true);
            this.label4.Size = new System.Drawing.Size(127, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Current Firmware Version:";
            // 
            // CNetHelpProvider
            // 
            this.CNetHelpProvider.HelpNamespace = "IXNEBEXDownloader.chm";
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
            this.textBox_serialNumber.Location = new System.Drawing.Point(91, 12);
            this.textBox_serialNumber.Name = "textBox_serialNumber";
            this.textBox_serialNumber.ReadOnly = true;
            this.textBox_serialNumber.Size = new System.Drawing.Size(200, 20);
            this.textBox_serialNumber.TabIndex = 3;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.button1);
            this.groupBox3.Location = new System.Drawing.Point(12, 183);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(377, 255);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Debug";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(9, 19);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // Form_advancedDebug
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(401, 443);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.textBox_serialNumber);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.CNetHelpProvider.SetHelpKeyword(this, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Advanced_Debug.htm");
            this.CNetHelpProvider.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_advancedDebug";
            this.CNetHelpProvider.SetShowHelp(this, true);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Advanced";
            this.Load += new System.EventHandler(this.Form_advancedDebug_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_writeRegister)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_registerAddress)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numericUpDown_registerAddress;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_setRegister;
        private System.Windows.Forms.Button button_getRegister;
        private System.Windows.Forms.TextBox textBox_readRegister;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox textBox_currentFirmwareVersion;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button button_updateFirmware;
        private System.Windows.Forms.ProgressBar progressBar_firmwareUpdate;
        private System.Windows.Forms.NumericUpDown numericUpDown_writeRegister;
        private System.Windows.Forms.HelpProvider CNetHelpProvider;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBox_serialNumber;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button button1;
    }
}
