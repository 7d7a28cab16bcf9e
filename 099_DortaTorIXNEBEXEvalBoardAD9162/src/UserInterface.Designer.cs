namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    internal partial class UserInterface
    {
        private System.ComponentModel.IContainer components;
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
        private System.Windows.Forms.PictureBox pictureBox_slaveStatus;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel panel_slaveStatus;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label2;
        private DortaTor.IXNEBEX.Interfaces.VectorSelectionBox vectorSelectionBox1;
        private System.Windows.Forms.ComboBox comboBox_operatingMode;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
        private DortaTor.IXNEBEX.Interfaces.VectorSelectionBox vectorSelectionBox2;
        private System.Windows.Forms.CheckBox checkBox_scrambling;
        private System.Windows.Forms.PictureBox pictureBox_syncStatus;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ImageList imageList_syncstatus;
        private System.Windows.Forms.ComboBox comboBox_laneCount;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboBox_Subclass;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox checkBox_sysref;
        private System.Windows.Forms.Button button_Resync;
        private System.Windows.Forms.CheckBox checkBox_EnableTx;
        private System.Windows.Forms.Label label_staleVector;
        private System.Windows.Forms.CheckBox checkBox_AutoJiggle;
        private System.Windows.Forms.Label lDownloadProgress;
        private System.Windows.Forms.Label labelDownloadedVectorStatus;
        private System.Windows.Forms.ToolTip toolTip2;
        private System.Windows.Forms.Label labelSelectedVectorsStatus;
        private System.Windows.Forms.ToolTip toolTip3;
        private System.Windows.Forms.ToolTip toolTip4;
        private System.Windows.Forms.CheckBox checkBox_SyncOut;
        private System.Windows.Forms.Label label_TriggerStatus;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DortaTor.Vector.Common.NullVector nullVector1 = new DortaTor.Vector.Common.NullVector();
            DortaTor.Vector.Common.NullVector nullVector2 = new DortaTor.Vector.Common.NullVector();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserInterface));
            this.groupBox_dataPlayback = new System.Windows.Forms.GroupBox();
            this.label_TriggerStatus = new System.Windows.Forms.Label();
            this.checkBox_SyncOut = new System.Windows.Forms.CheckBox();
            this.labelSelectedVectorsStatus = new System.Windows.Forms.Label();
            this.labelDownloadedVectorStatus = new System.Windows.Forms.Label();
            this.lDownloadProgress = new System.Windows.Forms.Label();
            this.label_staleVector = new System.Windows.Forms.Label();
            this.button_Resync = new System.Windows.Forms.Button();
            this.checkBox_EnableTx = new System.Windows.Forms.CheckBox();
            this.button_download = new System.Windows.Forms.Button();
            this.checkBox_sysref = new System.Windows.Forms.CheckBox();
            this.comboBox_Subclass = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.comboBox_laneCount = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.pictureBox_syncStatus = new System.Windows.Forms.PictureBox();
            this.label5 = new System.Windows.Forms.Label();
            this.checkBox_scrambling = new System.Windows.Forms.CheckBox();
            this.comboBox_operatingMode = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.vectorSelectionBox2 = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.label2 = new System.Windows.Forms.Label();
            this.vectorSelectionBox1 = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.label13 = new System.Windows.Forms.Label();
            this.textBox_dcoFreq = new System.Windows.Forms.TextBox();
            this.button_play = new System.Windows.Forms.Button();
            this.button_stop = new System.Windows.Forms.Button();
            this.panel_slaveStatus = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBox_slaveStatus = new System.Windows.Forms.PictureBox();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.checkBox_AutoJiggle = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.toolTip_IQcombo = new System.Windows.Forms.ToolTip(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.imageList_syncstatus = new System.Windows.Forms.ImageList(this.components);
            this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip3 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip4 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox_dataPlayback.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_syncStatus)).BeginInit();
            this.panel_slaveStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_slaveStatus)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_dataPlayback
            // 
            this.groupBox_dataPlayback.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_dataPlayback.Controls.Add(this.label_TriggerStatus);
            this.groupBox_dataPlayback.Controls.Add(this.checkBox_SyncOut);
            this.groupBox_dataPlayback.Controls.Add(this.labelSelectedVectorsStatus);
            this.groupBox_dataPlayback.Controls.Add(this.labelDownloadedVectorStatus);
            this.groupBox_dataPlayback.Controls.Add(this.lDownloadProgress);
            this.groupBox_dataPlayback.Controls.Add(this.label_staleVector);
            this.groupBox_dataPlayback.Controls.Add(this.button_Resync);
            this.groupBox_dataPlayback.Controls.Add(this.checkBox_EnableTx);
            this.groupBox_dataPlayback.Controls.Add(this.button_download);
            this.groupBox_dataPlayback.Controls.Add(this.checkBox_sysref);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_Subclass);
            this.groupBox_dataPlayback.Controls.Add(this.label7);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_laneCount);
            this.groupBox_dataPlayback.Controls.Add(this.label6);
            this.groupBox_dataPlayback.Controls.Add(this.pictureBox_syncStatus);
            this.groupBox_dataPlayback.Controls.Add(this.label5);
            this.groupBox_dataPlayback.Controls.Add(this.checkBox_scrambling);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_operatingMode);
            this.groupBox_dataPlayback.Controls.Add(this.label4);
            this.groupBox_dataPlayback.Controls.Add(this.label1);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionBox2);
            this.groupBox_dataPlayback.Controls.Add(this.label2);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionBox1);
            this.groupBox_dataPlayback.Controls.Add(this.label13);
            this.groupBox_dataPlayback.Controls.Add(this.textBox_dcoFreq);
            this.groupBox_dataPlayback.Controls.Add(this.button_play);
            this.groupBox_dataPlayback.Controls.Add(this.button_stop);
            this.groupBox_dataPlayback.Controls.Add(this.panel_slaveStatus);
            this.groupBox_dataPlayback.Controls.Add(this.progressBar_downloadProgress);
            this.groupBox_dataPlayback.Controls.Add(this.label9);
            this.groupBox_dataPlayback.Controls.Add(this.checkBox_AutoJiggle);
            this.groupBox_dataPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_dataPlayback.Location = new System.Drawing.Point(3, 3);
            this.groupBox_dataPlayback.Name = "groupBox_dataPlayback";
            this.groupBox_dataPlayback.Size = new System.Drawing.Size(708, 174);
            this.groupBox_dataPlayback.TabIndex = 8;
            this.groupBox_dataPlayback.TabStop = false;
            this.groupBox_dataPlayback.Text = "Data Playback";
            // 
            // label_TriggerStatus
            // 
            this.label_TriggerStatus.Location = new System.Drawing.Point(404, 96);
            this.label_TriggerStatus.Name = "label_TriggerStatus";
            this.label_TriggerStatus.Size = new System.Drawing.Size(113, 13);
            this.label_TriggerStatus.TabIndex = 67;
            this.label_TriggerStatus.Text = "---";
            this.label_TriggerStatus.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // checkBox_SyncOut
            // 
            this.checkBox_SyncOut.AutoSize = true;
            this.checkBox_SyncOut.Location = new System.Drawing.Point(220, 110);
            this.checkBox_SyncOut.Name = "checkBox_SyncOut";
            this.checkBox_SyncOut.Size = new System.Drawing.Size(64, 17);
            this.checkBox_SyncOut.TabIndex = 66;
            this.checkBox_SyncOut.Text = "Trig Out";
            this.toolTip1.SetToolTip(this.checkBox_SyncOut, "Enables start of vector output trigger on host controller.");
            this.checkBox_SyncOut.UseVisualStyleBackColor = true;
            this.checkBox_SyncOut.CheckedChanged += new System.EventHandler(this.checkBox_SyncOut_CheckedChanged);
            // 
            // labelSelectedVectorsStatus
            // 
            this.labelSelectedVectorsStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelSelectedVectorsStatus.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9162.Properties.Resources.WarningHS;
            this.labelSelectedVectorsStatus.Location = new System.Drawing.Point(683, 73);
            this.labelSelectedVectorsStatus.Name = "labelSelectedVectorsStatus";
            this.labelSelectedVectorsStatus.Size = new System.Drawing.Size(16, 16);
            this.labelSelectedVectorsStatus.TabIndex = 65;
            this.labelSelectedVectorsStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelDownloadedVectorStatus
            // 
            this.labelDownloadedVectorStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDownloadedVectorStatus.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9162.Properties.Resources.WarningHS;
            this.labelDownloadedVectorStatus.Location = new System.Drawing.Point(523, 142);
            this.labelDownloadedVectorStatus.Name = "labelDownloadedVectorStatus";
            this.labelDownloadedVectorStatus.Size = new System.Drawing.Size(16, 16);
            this.labelDownloadedVectorStatus.TabIndex = 64;
            // 
            // lDownloadProgress
            // 
            this.lDownloadProgress.AutoSize = true;
            this.lDownloadProgress.Location = new System.Drawing.Point(72, 156);
            this.lDownloadProgress.Name = "lDownloadProgress";
            this.lDownloadProgress.Size = new System.Drawing.Size(99, 13);
            this.lDownloadProgress.TabIndex = 63;
            this.lDownloadProgress.Text = "Download Progress";
            // 
            // label_staleVector
            // 
            this.label_staleVector.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label_staleVector.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_staleVector.Location = new System.Drawing.Point(524, 125);
            this.label_staleVector.Name = "label_staleVector";
            this.label_staleVector.Size = new System.Drawing.Size(16, 16);
            this.label_staleVector.TabIndex = 61;
            this.label_staleVector.Text = "*";
            this.label_staleVector.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.toolTip4.SetToolTip(this.label_staleVector, "Indicates that vector needs reprocessing due to change in vector or configuration.");
            // 
            // button_Resync
            // 
            this.button_Resync.Location = new System.Drawing.Point(356, 133);
            this.button_Resync.Name = "button_Resync";
            this.button_Resync.Size = new System.Drawing.Size(75, 23);
            this.button_Resync.TabIndex = 60;
            this.button_Resync.Text = "Init PLL";
            this.toolTip1.SetToolTip(this.button_Resync, "Reset and select the appropriate pll based on JESD204 lane rate.\r\nNote, this may break an established link requiring the DAC to re-request sync.");
            this.button_Resync.UseVisualStyleBackColor = true;
            this.button_Resync.Click += new System.EventHandler(this.button_Resync_Click);
            // 
            // checkBox_EnableTx
            // 
            this.checkBox_EnableTx.AutoSize = true;
            this.checkBox_EnableTx.Location = new System.Drawing.Point(441, 136);
            this.checkBox_EnableTx.Name = "checkBox_EnableTx";
            this.checkBox_EnableTx.Size = new System.Drawing.Size(76, 17);
            this.checkBox_EnableTx.TabIndex = 59;
            this.checkBox_EnableTx.Text = "TX Enable";
            this.toolTip1.SetToolTip(this.checkBox_EnableTx, "Enable or disable the JESD204 Tx module on IXNEBEX. Must be enabled to establish sync.");
            this.checkBox_EnableTx.UseVisualStyleBackColor = true;
            this.checkBox_EnableTx.CheckedChanged += new System.EventHandler(this.checkBox_EnableTx_CheckedChanged);
            // 
            // button_download
            // 
            this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_download.Enabled = false;
            this.button_download.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9162.Properties.Resources.FillDownHS;
            this.button_download.Location = new System.Drawing.Point(542, 129);
            this.button_download.Name = "button_download";
            this.button_download.Size = new System.Drawing.Size(30, 30);
            this.button_download.TabIndex = 7;
            this.toolTip1.SetToolTip(this.button_download, "Download the currently selected vectors to the IXNEBEX.");
            this.button_download.UseVisualStyleBackColor = true;
            this.button_download.Click += new System.EventHandler(this.button_download_Click);
            // 
            // checkBox_sysref
            // 
            this.checkBox_sysref.AutoSize = true;
            this.checkBox_sysref.Location = new System.Drawing.Point(612, 76);
            this.checkBox_sysref.Name = "checkBox_sysref";
            this.checkBox_sysref.Size = new System.Drawing.Size(60, 17);
            this.checkBox_sysref.TabIndex = 58;
            this.checkBox_sysref.Text = "SysRef";
            this.toolTip1.SetToolTip(this.checkBox_sysref, "IXNEBEX will generate SYSREF if checked. (Subclass 1)");
            this.checkBox_sysref.UseVisualStyleBackColor = true;
            this.checkBox_sysref.CheckedChanged += new System.EventHandler(this.checkBox_sysref_CheckedChanged);
            // 
            // comboBox_Subclass
            // 
            this.comboBox_Subclass.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Subclass.FormattingEnabled = true;
            this.comboBox_Subclass.Items.AddRange(new object[] {
            "0",
            "1"});
            this.comboBox_Subclass.Location = new System.Drawing.Point(385, 72);
            this.comboBox_Subclass.Name = "comboBox_Subclass";
            this.comboBox_Subclass.Size = new System.Drawing.Size(132, 21);
            this.comboBox_Subclass.TabIndex = 57;
            this.comboBox_Subclass.DropDown += new System.EventHandler(this.comboBox_Subclass_DropDown);
            this.comboBox_Subclass.SelectionChangeCommitted += new System.EventHandler(this.comboBox_Subclass_SelectionChangeCommitted);
            this.comboBox_Subclass.DropDownClosed += new System.EventHandler(this.comboBox_Subclass_DropDownClosed);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(329, 76);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(53, 13);
            this.label7.TabIndex = 56;
            this.label7.Text = "Subclass:";
            // 
            // comboBox_laneCount
            // 
            this.comboBox_laneCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_laneCount.FormattingEnabled = true;
            this.comboBox_laneCount.Items.AddRange(new object[] {
            "8",
            "6",
            "4",
            "3",
            "2",
            "1"});
            this.comboBox_laneCount.Location = new System.Drawing.Point(75, 72);
            this.comboBox_laneCount.Name = "comboBox_laneCount";
            this.comboBox_laneCount.Size = new System.Drawing.Size(37, 21);
            this.comboBox_laneCount.TabIndex = 55;
            this.comboBox_laneCount.DropDown += new System.EventHandler(this.comboBox_laneCount_DropDown);
            this.comboBox_laneCount.SelectionChangeCommitted += new System.EventHandler(this.comboBox_operatingMode_SelectionChangeCommitted);
            this.comboBox_laneCount.DropDownClosed += new System.EventHandler(this.comboBox_laneCount_DropDownClosed);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(120, 76);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(98, 13);
            this.label6.TabIndex = 54;
            this.label6.Text = "Interpolation Mode:";
            // 
            // pictureBox_syncStatus
            // 
            this.pictureBox_syncStatus.Location = new System.Drawing.Point(289, 133);
            this.pictureBox_syncStatus.Name = "pictureBox_syncStatus";
            this.pictureBox_syncStatus.Size = new System.Drawing.Size(24, 24);
            this.pictureBox_syncStatus.TabIndex = 53;
            this.pictureBox_syncStatus.TabStop = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(217, 138);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(72, 13);
            this.label5.TabIndex = 52;
            this.label5.Text = "SYNC Status:";
            // 
            // checkBox_scrambling
            // 
            this.checkBox_scrambling.AutoSize = true;
            this.checkBox_scrambling.Location = new System.Drawing.Point(528, 76);
            this.checkBox_scrambling.Name = "checkBox_scrambling";
            this.checkBox_scrambling.Size = new System.Drawing.Size(78, 17);
            this.checkBox_scrambling.TabIndex = 51;
            this.checkBox_scrambling.Text = "Scrambling";
            this.checkBox_scrambling.UseVisualStyleBackColor = true;
            this.checkBox_scrambling.CheckedChanged += new System.EventHandler(this.checkBox_scrambling_CheckedChanged);
            // 
            // comboBox_operatingMode
            // 
            this.comboBox_operatingMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_operatingMode.FormattingEnabled = true;
            this.comboBox_operatingMode.Items.AddRange(new object[] {
            "1X",
            ">1X"});
            this.comboBox_operatingMode.Location = new System.Drawing.Point(220, 72);
            this.comboBox_operatingMode.Name = "comboBox_operatingMode";
            this.comboBox_operatingMode.Size = new System.Drawing.Size(102, 21);
            this.comboBox_operatingMode.TabIndex = 50;
            this.comboBox_operatingMode.DropDown += new System.EventHandler(this.comboBox_operatingMode_DropDown);
            this.comboBox_operatingMode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_operatingMode_SelectionChangeCommitted);
            this.comboBox_operatingMode.DropDownClosed += new System.EventHandler(this.comboBox_operatingMode_DropDownClosed);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 76);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 13);
            this.label4.TabIndex = 49;
            this.label4.Text = "Lane Count:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 50);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 13);
            this.label1.TabIndex = 48;
            this.label1.Text = "Vector:";
            this.label1.Visible = false;
            // 
            // vectorSelectionBox2
            // 
            this.vectorSelectionBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBox2.DataVectors = new DortaTor.Vector.Common.IDataVector[0];
            this.vectorSelectionBox2.FixedVector = false;
            this.vectorSelectionBox2.FixedVectorText = "";
            this.vectorSelectionBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBox2.Location = new System.Drawing.Point(53, 46);
            this.vectorSelectionBox2.Name = "vectorSelectionBox2";
            this.vectorSelectionBox2.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            this.vectorSelectionBox2.Resolution = 16;
            this.vectorSelectionBox2.SampleFrequency = 0D;
            this.vectorSelectionBox2.SampleFrequencyTolerance = 0D;
            nullVector1.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector1.Resolution = 2147483647;
            nullVector1.SampleRate = double.NaN;
            nullVector1.SubIndex = "";
            this.vectorSelectionBox2.SelectedVector = nullVector1;
            this.vectorSelectionBox2.Size = new System.Drawing.Size(649, 21);
            this.vectorSelectionBox2.TabIndex = 47;
            this.vectorSelectionBox2.VectorLengthDivisor = 128;
            this.vectorSelectionBox2.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBox2.VectorLengthMinimum = 128;
            this.vectorSelectionBox2.VectorLengthPaddUpTo = 0;
            this.vectorSelectionBox2.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 23);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 13);
            this.label2.TabIndex = 46;
            this.label2.Text = "Vector:";
            // 
            // vectorSelectionBox1
            // 
            this.vectorSelectionBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBox1.DataVectors = new DortaTor.Vector.Common.IDataVector[0];
            this.vectorSelectionBox1.FixedVector = false;
            this.vectorSelectionBox1.FixedVectorText = "";
            this.vectorSelectionBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBox1.Location = new System.Drawing.Point(53, 19);
            this.vectorSelectionBox1.Name = "vectorSelectionBox1";
            this.vectorSelectionBox1.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            this.vectorSelectionBox1.Resolution = 16;
            this.vectorSelectionBox1.SampleFrequency = 0D;
            this.vectorSelectionBox1.SampleFrequencyTolerance = 0D;
            nullVector2.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
            nullVector2.Resolution = 2147483647;
            nullVector2.SampleRate = double.NaN;
            nullVector2.SubIndex = "";
            this.vectorSelectionBox1.SelectedVector = nullVector2;
            this.vectorSelectionBox1.Size = new System.Drawing.Size(649, 21);
            this.vectorSelectionBox1.TabIndex = 45;
            this.vectorSelectionBox1.VectorLengthDivisor = 128;
            this.vectorSelectionBox1.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBox1.VectorLengthMinimum = 128;
            this.vectorSelectionBox1.VectorLengthPaddUpTo = 0;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(6, 106);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(56, 13);
            this.label13.TabIndex = 29;
            this.label13.Text = "Line Rate:";
            // 
            // textBox_dcoFreq
            // 
            this.textBox_dcoFreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_dcoFreq.Location = new System.Drawing.Point(75, 103);
            this.textBox_dcoFreq.Name = "textBox_dcoFreq";
            this.textBox_dcoFreq.ReadOnly = true;
            this.textBox_dcoFreq.Size = new System.Drawing.Size(119, 20);
            this.textBox_dcoFreq.TabIndex = 30;
            // 
            // button_play
            // 
            this.button_play.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_play.Enabled = false;
            this.button_play.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9162.Properties.Resources.playhs;
            this.button_play.Location = new System.Drawing.Point(575, 129);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 8;
            this.toolTip1.SetToolTip(this.button_play, "Enables the JESD204 Tx module on IXNEBEX.");
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            // 
            // button_stop
            // 
            this.button_stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_stop.Enabled = false;
            this.button_stop.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9162.Properties.Resources.stophs;
            this.button_stop.Location = new System.Drawing.Point(647, 129);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 10;
            this.toolTip1.SetToolTip(this.button_stop, "Disbales the Tx module on IXNEBEX. Tx must be enabled to establish link.");
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // panel_slaveStatus
            // 
            this.panel_slaveStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_slaveStatus.Controls.Add(this.label3);
            this.panel_slaveStatus.Controls.Add(this.pictureBox_slaveStatus);
            this.panel_slaveStatus.Location = new System.Drawing.Point(577, 129);
            this.panel_slaveStatus.Name = "panel_slaveStatus";
            this.panel_slaveStatus.Size = new System.Drawing.Size(102, 30);
            this.panel_slaveStatus.TabIndex = 26;
            this.panel_slaveStatus.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(-15, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 13);
            this.label3.TabIndex = 26;
            this.label3.Text = "Status:";
            // 
            // pictureBox_slaveStatus
            // 
            this.pictureBox_slaveStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox_slaveStatus.Location = new System.Drawing.Point(31, 0);
            this.pictureBox_slaveStatus.Name = "pictureBox_slaveStatus";
            this.pictureBox_slaveStatus.Size = new System.Drawing.Size(30, 30);
            this.pictureBox_slaveStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox_slaveStatus.TabIndex = 25;
            this.pictureBox_slaveStatus.TabStop = false;
            // 
            // progressBar_downloadProgress
            // 
            this.progressBar_downloadProgress.Cursor = System.Windows.Forms.Cursors.No;
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(75, 133);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 10;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 133);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(55, 26);
            this.label9.TabIndex = 9;
            this.label9.Text = "Download\r\nProgress:";
            // 
            // checkBox_AutoJiggle
            // 
            this.checkBox_AutoJiggle.AutoSize = true;
            this.checkBox_AutoJiggle.Location = new System.Drawing.Point(356, 110);
            this.checkBox_AutoJiggle.Name = "checkBox_AutoJiggle";
            this.checkBox_AutoJiggle.Size = new System.Drawing.Size(95, 17);
            this.checkBox_AutoJiggle.TabIndex = 62;
            this.checkBox_AutoJiggle.Text = "Auto Pll Select";
            this.toolTip1.SetToolTip(this.checkBox_AutoJiggle, "Automatically selects appropriate PLL based on JESD204 lane rate.\r\n(note: Uncheck when controlling IXNEBEX from external programs like Visual Analog or MATLAB)");
            this.checkBox_AutoJiggle.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox_dataPlayback);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(714, 180);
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
            // imageList_syncstatus
            // 
            this.imageList_syncstatus.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_syncstatus.ImageStream")));
            this.imageList_syncstatus.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList_syncstatus.Images.SetKeyName(0, "109_AllAnnotations_Default_24x24_72.png");
            this.imageList_syncstatus.Images.SetKeyName(1, "109_AllAnnotations_Error_24x24_72.png");
            this.imageList_syncstatus.Images.SetKeyName(2, "109_AllAnnotations_Warning_24x24_72.png");
            // 
            // toolTip2
            // 
            this.toolTip2.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Warning;
            // 
            // toolTip3
            // 
            this.toolTip3.AutoPopDelay = 10000;
            this.toolTip3.InitialDelay = 500;
            this.toolTip3.ReshowDelay = 100;
            // 
            // toolTip4
            // 
            this.toolTip4.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTip4.ToolTipTitle = "Vector or Configuration Chnage";
            // 
            // UserInterface
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.Controls.Add(this.panel1);
            this.Enabled = false;
            this.MinimumSize = new System.Drawing.Size(509, 0);
            this.Name = "UserInterface";
            this.Size = new System.Drawing.Size(714, 180);
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_syncStatus)).EndInit();
            this.panel_slaveStatus.ResumeLayout(false);
            this.panel_slaveStatus.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_slaveStatus)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
