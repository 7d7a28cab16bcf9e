/*
 * Edits one DOCSIS30Channel in place through a fixed-size tool window. DOCSIS30Properties_Load
 * copies the channel's fields into the controls. Each control's change handler writes its value
 * straight back into that same object, so edits take effect at once and there is no cancel step.
 * The designer hides the Rx group, and Load reveals it; the enable checkbox then turns the Rx
 * controls on or off as a block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.Common;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

namespace DortaTor.Vector.AdvancedVectorGenerator.CIFR
{
    public class DOCSIS30Properties : System.Windows.Forms.Form
    {
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_Nsym;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Shared with the caller; every handler below mutates it directly, so the caller sees
        /// changes through its own reference.
        /// </summary>
        private DOCSIS30Channel channel;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private Label label2;
        private Label label4;
        private TextBox textBox_name;
        private Label label5;
        private NumericEdit numericEdit_Freq;
        private Label label6;
        private NumericEdit numericEdit_L;
        private Label label7;
        private NumericEdit numericEdit_PL;
        private Label label8;
        private NumericEdit numericEdit_alpha;
        private ComboBox comboBox_mt;
        private Label label9;
        private Label label10;
        private ComboBox comboBox_source;
        private CheckBox checkBox_enableRx;
        private GroupBox groupBox_rx;
        private CheckBox checkBox_de;
        private TextBox textBox_RFn;
        private Label label11;
        private NumericEdit numericEdit_tune;
        private NumericUpDown numericUpDown_users;
        private Label label12;
        private Button button_RFn_browse;
        private Label label13;
        private Button button_close;
        /// <summary>
        /// Indicator mode makes this display-only, and it has no handler, so the baud value shown
        /// is never written back.
        /// </summary>
        private NumericEdit numericEdit_baud;

        /// <summary>
        /// The channel must be stored before the form is shown, because Load reads it and does not
        /// check it for null.
        /// </summary>
        public DOCSIS30Properties(DOCSIS30Channel channel)
        {
            this.channel = channel;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
			this.label1 = new System.Windows.Forms.Label();
			this.numericEdit_Nsym = new NationalInstruments.UI.WindowsForms.NumericEdit();
			this.label2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.textBox_name = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.numericEdit_Freq = new NationalInstruments.UI.WindowsForms.NumericEdit();
			this.label6 = new System.Windows.Forms.Label();
			this.numericEdit_L = new NationalInstruments.UI.WindowsForms.NumericEdit();
			this.label7 = new System.Windows.Forms.Label();
			this.numericEdit_PL = new NationalInstruments.UI.WindowsForms.NumericEdit();
			this.label8 = new System.Windows.Forms.Label();
			this.numericEdit_alpha = new NationalInstruments.UI.WindowsForms.NumericEdit();
			this.comboBox_mt = new System.Windows.Forms.ComboBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.comboBox_source = new System.Windows.Forms.ComboBox();
			this.checkBox_enableRx = new System.Windows.Forms.CheckBox();
			this.groupBox_rx = new System.Windows.Forms.GroupBox();
			this.checkBox_de = new System.Windows.Forms.CheckBox();
			this.textBox_RFn = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.numericEdit_tune = new NationalInstruments.UI.WindowsForms.NumericEdit();
			this.numericUpDown_users = new System.Windows.Forms.NumericUpDown();
			this.label12 = new System.Windows.Forms.Label();
			this.button_RFn_browse = new System.Windows.Forms.Button();
			this.label13 = new System.Windows.Forms.Label();
			this.button_close = new System.Windows.Forms.Button();
			this.numericEdit_baud = new NationalInstruments.UI.WindowsForms.NumericEdit();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_Nsym)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_Freq)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_L)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_PL)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_alpha)).BeginInit();
			this.groupBox_rx.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_tune)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_users)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_baud)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(125, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(101, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Number of Symbols:";
			// 
			// numericEdit_Nsym
			// 
			this.numericEdit_Nsym.Enabled = false;
			this.numericEdit_Nsym.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateGenericMode("F0");
			this.numericEdit_Nsym.Location = new System.Drawing.Point(232, 12);
			this.numericEdit_Nsym.Name = "numericEdit_Nsym";
			this.numericEdit_Nsym.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
			this.numericEdit_Nsym.Range = new NationalInstruments.UI.Range(1D, double.PositiveInfinity);
			this.numericEdit_Nsym.Size = new System.Drawing.Size(50, 20);
			this.numericEdit_Nsym.TabIndex = 1;
			this.numericEdit_Nsym.Value = 1D;
			this.numericEdit_Nsym.ValueChanged += new System.EventHandler(this.numericEdit_Nsym_ValueChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(297, 15);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "Modulation Rate:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 15);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(38, 13);
			this.label4.TabIndex = 6;
			this.label4.Text = "Name:";
			// 
			// textBox_name
			// 
			this.textBox_name.Location = new System.Drawing.Point(56, 12);
			this.textBox_name.Name = "textBox_name";
			this.textBox_name.ReadOnly = true;
			this.textBox_name.Size = new System.Drawing.Size(53, 20);
			this.textBox_name.TabIndex = 7;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(12, 41);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(94, 13);
			this.label5.TabIndex = 8;
			this.label5.Text = "Center Frequency:";
			// 
			// numericEdit_Freq
			// 
			this.numericEdit_Freq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S6\'Hz\'", true);
			this.numericEdit_Freq.Location = new System.Drawing.Point(112, 39);
			this.numericEdit_Freq.Name = "numericEdit_Freq";
			this.numericEdit_Freq.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
			this.numericEdit_Freq.Size = new System.Drawing.Size(114, 20);
			this.numericEdit_Freq.TabIndex = 9;
			this.numericEdit_Freq.ValueChanged += new System.EventHandler(this.numericEdit_Freq_ValueChanged);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(241, 41);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(68, 13);
			this.label6.TabIndex = 10;
			this.label6.Text = "Interpolation:";
			// 
			// numericEdit_L
			// 
			this.numericEdit_L.Enabled = false;
			this.numericEdit_L.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateGenericMode("F0");
			this.numericEdit_L.Location = new System.Drawing.Point(315, 39);
			this.numericEdit_L.Name = "numericEdit_L";
			this.numericEdit_L.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
			this.numericEdit_L.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
			this.numericEdit_L.Size = new System.Drawing.Size(60, 20);
			this.numericEdit_L.TabIndex = 11;
			this.numericEdit_L.ValueChanged += new System.EventHandler(this.numericEdit_L_ValueChanged);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(388, 41);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(69, 13);
			this.label7.TabIndex = 12;
			this.label7.Text = "Power Level:";
			// 
			// numericEdit_PL
			// 
			this.numericEdit_PL.Location = new System.Drawing.Point(463, 39);
			this.numericEdit_PL.Name = "numericEdit_PL";
			this.numericEdit_PL.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
			this.numericEdit_PL.Range = new NationalInstruments.UI.Range(double.NegativeInfinity, 0D);
			this.numericEdit_PL.Size = new System.Drawing.Size(58, 20);
			this.numericEdit_PL.TabIndex = 13;
			this.numericEdit_PL.ValueChanged += new System.EventHandler(this.numericEdit_PL_ValueChanged);
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(537, 41);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(37, 13);
			this.label8.TabIndex = 14;
			this.label8.Text = "Alpha:";
			// 
			// numericEdit_alpha
			// 
			this.numericEdit_alpha.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateSimpleDoubleMode(2);
			this.numericEdit_alpha.Location = new System.Drawing.Point(580, 39);
			this.numericEdit_alpha.Name = "numericEdit_alpha";
			this.numericEdit_alpha.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
			this.numericEdit_alpha.Range = new NationalInstruments.UI.Range(0D, 1D);
			this.numericEdit_alpha.Size = new System.Drawing.Size(57, 20);
			this.numericEdit_alpha.TabIndex = 15;
			this.numericEdit_alpha.ValueChanged += new System.EventHandler(this.numericEdit_alpha_ValueChanged);
			// 
			// comboBox_mt
			// 
			this.comboBox_mt.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_mt.FormattingEnabled = true;
			this.comboBox_mt.Items.AddRange(new object[] {
            "16QAM",
            "32QAM",
            "64QAM",
            "128QAM",
            "256QAM"});
			this.comboBox_mt.Location = new System.Drawing.Point(80, 65);
			this.comboBox_mt.Name = "comboBox_mt";
			this.comboBox_mt.Size = new System.Drawing.Size(102, 21);
			this.comboBox_mt.TabIndex = 16;
			this.comboBox_mt.SelectionChangeCommitted += new System.EventHandler(this.comboBox_mt_SelectionChangeCommitted);
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(12, 68);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(62, 13);
			this.label9.TabIndex = 17;
			this.label9.Text = "Modulation:";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(197, 68);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(44, 13);
			this.label10.TabIndex = 18;
			this.label10.Text = "Source:";
			// 
			// comboBox_source
			// 
			this.comboBox_source.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_source.FormattingEnabled = true;
			this.comboBox_source.Location = new System.Drawing.Point(247, 65);
			this.comboBox_source.Name = "comboBox_source";
			this.comboBox_source.Size = new System.Drawing.Size(436, 21);
			this.comboBox_source.TabIndex = 19;
			this.comboBox_source.SelectionChangeCommitted += new System.EventHandler(this.comboBox_source_SelectionChangeCommitted);
			// 
			// checkBox_enableRx
			// 
			this.checkBox_enableRx.AutoSize = true;
			this.checkBox_enableRx.Location = new System.Drawing.Point(6, -1);
			this.checkBox_enableRx.Name = "checkBox_enableRx";
			this.checkBox_enableRx.Size = new System.Drawing.Size(202, 17);
			this.checkBox_enableRx.TabIndex = 0;
			this.checkBox_enableRx.Text = "Enable Rx Reference File Generation";
			this.checkBox_enableRx.UseVisualStyleBackColor = true;
			this.checkBox_enableRx.Visible = false;
			this.checkBox_enableRx.CheckedChanged += new System.EventHandler(this.checkBox_enableRx_CheckedChanged);
			// 
			// groupBox_rx
			// 
			this.groupBox_rx.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox_rx.Controls.Add(this.checkBox_de);
			this.groupBox_rx.Controls.Add(this.textBox_RFn);
			this.groupBox_rx.Controls.Add(this.label11);
			this.groupBox_rx.Controls.Add(this.numericEdit_tune);
			this.groupBox_rx.Controls.Add(this.numericUpDown_users);
			this.groupBox_rx.Controls.Add(this.label12);
			this.groupBox_rx.Controls.Add(this.button_RFn_browse);
			this.groupBox_rx.Controls.Add(this.label13);
			this.groupBox_rx.Controls.Add(this.checkBox_enableRx);
			this.groupBox_rx.Location = new System.Drawing.Point(12, 92);
			this.groupBox_rx.Name = "groupBox_rx";
			this.groupBox_rx.Size = new System.Drawing.Size(671, 54);
			this.groupBox_rx.TabIndex = 22;
			this.groupBox_rx.TabStop = false;
			this.groupBox_rx.Visible = false;
			// 
			// checkBox_de
			// 
			this.checkBox_de.AutoSize = true;
			this.checkBox_de.Enabled = false;
			this.checkBox_de.Location = new System.Drawing.Point(518, 24);
			this.checkBox_de.Name = "checkBox_de";
			this.checkBox_de.Size = new System.Drawing.Size(127, 17);
			this.checkBox_de.TabIndex = 16;
			this.checkBox_de.Text = "Enable Demodulation";
			this.checkBox_de.UseVisualStyleBackColor = true;
			this.checkBox_de.CheckedChanged += new System.EventHandler(this.checkBox_de_CheckedChanged);
			// 
			// textBox_RFn
			// 
			this.textBox_RFn.Enabled = false;
			this.textBox_RFn.Location = new System.Drawing.Point(41, 23);
			this.textBox_RFn.Name = "textBox_RFn";
			this.textBox_RFn.ReadOnly = true;
			this.textBox_RFn.Size = new System.Drawing.Size(172, 20);
			this.textBox_RFn.TabIndex = 15;
			this.textBox_RFn.TextChanged += new System.EventHandler(this.textBox_RFn_TextChanged);
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Enabled = false;
			this.label11.Location = new System.Drawing.Point(353, 26);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(35, 13);
			this.label11.TabIndex = 14;
			this.label11.Text = "Tune:";
			// 
			// numericEdit_tune
			// 
			this.numericEdit_tune.Enabled = false;
			this.numericEdit_tune.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S6\'Hz\'", true);
			this.numericEdit_tune.Location = new System.Drawing.Point(394, 23);
			this.numericEdit_tune.Name = "numericEdit_tune";
			this.numericEdit_tune.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
			this.numericEdit_tune.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
			this.numericEdit_tune.Size = new System.Drawing.Size(113, 20);
			this.numericEdit_tune.TabIndex = 13;
			this.numericEdit_tune.ValueChanged += new System.EventHandler(this.numericEdit_tune_ValueChanged);
			// 
			// numericUpDown_users
			// 
			this.numericUpDown_users.Enabled = false;
			this.numericUpDown_users.Location = new System.Drawing.Point(292, 23);
			this.numericUpDown_users.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.numericUpDown_users.Name = "numericUpDown_users";
			this.numericUpDown_users.Size = new System.Drawing.Size(55, 20);
			this.numericUpDown_users.TabIndex = 12;
			this.numericUpDown_users.ValueChanged += new System.EventHandler(this.numericUpDown_users_ValueChanged);
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Enabled = false;
			this.label12.Location = new System.Drawing.Point(249, 25);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(37, 13);
			this.label12.TabIndex = 4;
			this.label12.Text = "Users:";
			// 
			// button_RFn_browse
			// 
			this.button_RFn_browse.Enabled = false;
			this.button_RFn_browse.Location = new System.Drawing.Point(219, 21);
			this.button_RFn_browse.Name = "button_RFn_browse";
			this.button_RFn_browse.Size = new System.Drawing.Size(24, 21);
			this.button_RFn_browse.TabIndex = 3;
			this.button_RFn_browse.Text = "...";
			this.button_RFn_browse.UseVisualStyleBackColor = true;
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Enabled = false;
			this.label13.Location = new System.Drawing.Point(6, 25);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(30, 13);
			this.label13.TabIndex = 1;
			this.label13.Text = "RFn:";
			// 
			// button_close
			// 
			this.button_close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_close.Location = new System.Drawing.Point(608, 151);
			this.button_close.Name = "button_close";
			this.button_close.Size = new System.Drawing.Size(75, 23);
			this.button_close.TabIndex = 23;
			this.button_close.Text = "Close";
			this.button_close.UseVisualStyleBackColor = true;
			this.button_close.Click += new System.EventHandler(this.button_close_Click);
			// 
			// numericEdit_baud
			// 
			this.numericEdit_baud.BackColor = System.Drawing.SystemColors.Control;
			this.numericEdit_baud.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S9\'Hz\'", true);
			this.numericEdit_baud.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.Indicator;
			this.numericEdit_baud.Location = new System.Drawing.Point(391, 12);
			this.numericEdit_baud.Name = "numericEdit_baud";
			this.numericEdit_baud.Size = new System.Drawing.Size(128, 20);
			this.numericEdit_baud.TabIndex = 24;
			// 
			// helpProvider1
			// 
			this.helpProvider1.HelpNamespace = "Advanced_Vector_Generator.chm";
			// 
			// DOCSIS30Properties
			// 
			this.AcceptButton = this.button_close;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(695, 186);
			this.Controls.Add(this.numericEdit_baud);
			this.Controls.Add(this.button_close);
			this.Controls.Add(this.groupBox_rx);
			this.Controls.Add(this.comboBox_source);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.comboBox_mt);
			this.Controls.Add(this.numericEdit_alpha);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.numericEdit_PL);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.numericEdit_L);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.numericEdit_Freq);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.textBox_name);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.numericEdit_Nsym);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.helpProvider1.SetHelpKeyword(this, "Advanced_Vector_Generator\\DOCSIS_3.0.htm");
			this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DOCSIS30Properties";
			this.helpProvider1.SetShowHelp(this, true);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Channel Properties";
			this.Load += new System.EventHandler(this.DOCSIS30Properties_Load);
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_Nsym)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_Freq)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_L)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_PL)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_alpha)).EndInit();
			this.groupBox_rx.ResumeLayout(false);
			this.groupBox_rx.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_tune)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_users)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericEdit_baud)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        private void button_close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void DOCSIS30Properties_Load(object sender, EventArgs e)
        {
            // Assigning Value, Text or Checked here can raise the change handlers below, which
            // write the same value back into the channel; for example, center_freq read here goes
            // back out through CenterFrequency.
            textBox_name.Text = this.channel.CarrierName;
            numericEdit_Nsym.Value = this.channel.nsym;
            numericEdit_baud.Value = this.channel.baud;
            numericEdit_Freq.Value = this.channel.center_freq;
            numericEdit_L.Value = this.channel.tx_l;
            numericEdit_PL.Value = this.channel.PowerLevel;
            numericEdit_alpha.Value = this.channel.tx_alpha;
            textBox_RFn.Text = this.channel.rx_rfn;
            // NumericUpDown throws ArgumentOutOfRangeException if rx_users is outside 0..1000, the
            // default Minimum and the Maximum set above.
            numericUpDown_users.Value = this.channel.rx_users;
            numericEdit_tune.Value = this.channel.rx_tune;
            checkBox_de.Checked = this.channel.demodulation_enable;
            comboBox_mt.SelectedItem = this.channel.mt;

            // source/seed combobox
            comboBox_source.Items.Add("Random");
            comboBox_source.Items.Add("Random (fixed seed)");
            // Maps the stored pair to an index: source "Rand" in any case with seed "0" gives 0,
            // with seed "1" gives 1, and anything else, such as seed "7", falls back to 0. Setting
            // SelectedIndex does not raise SelectionChangeCommitted, so the channel keeps its
            // stored pair until the user picks an item.
            if ((this.channel.source.ToLowerInvariant() == "rand") && (this.channel.seed == "0"))
                comboBox_source.SelectedIndex = 0;
            else if ((this.channel.source.ToLowerInvariant() == "rand") && (this.channel.seed == "1"))
                comboBox_source.SelectedIndex = 1;
            else
                comboBox_source.SelectedIndex = 0;

            // Added after the selection is set, so Load never selects it and indexes 0 and 1 keep
            // their meaning.
            comboBox_source.Items.Add("Browse...");

            groupBox_rx.Visible = true;
            checkBox_enableRx.Visible = true;
            // Height is the outer window size, including title and border, unlike the designer's
            // ClientSize of 186.
            this.Height = 214;
        }

        private void checkBox_enableRx_CheckedChanged(object sender, EventArgs e)
        {
            // Only the controls' Enabled flags change; the checkbox state is not stored in the
            // channel, so each new form starts with them disabled.
            if (checkBox_enableRx.Checked)
            {
                label13.Enabled = true;
                textBox_RFn.Enabled = true;
                button_RFn_browse.Enabled = true;
                label12.Enabled = true;
                numericUpDown_users.Enabled = true;
                label11.Enabled = true;
                numericEdit_tune.Enabled = true;
                checkBox_de.Enabled = true;
            }
            else
            {
                label13.Enabled = false;
                textBox_RFn.Enabled = false;
                button_RFn_browse.Enabled = false;
                label12.Enabled = false;
                numericUpDown_users.Enabled = false;
                label11.Enabled = false;
                numericEdit_tune.Enabled = false;
                checkBox_de.Enabled = false;
            }
        }

        private void numericEdit_Nsym_ValueChanged(object sender, EventArgs e)
        {
            // The cast drops any fraction, so 2.7 becomes 2.
            this.channel.nsym = (int)numericEdit_Nsym.Value;
        }

        private void numericEdit_Freq_ValueChanged(object sender, EventArgs e)
        {
            this.channel.CenterFrequency = numericEdit_Freq.Value;
        }

        private void numericEdit_L_ValueChanged(object sender, EventArgs e)
        {
            this.channel.tx_l = (int)numericEdit_L.Value;
        }

        private void numericEdit_PL_ValueChanged(object sender, EventArgs e)
        {
            this.channel.PowerLevel = numericEdit_PL.Value;
        }

        private void numericEdit_alpha_ValueChanged(object sender, EventArgs e)
        {
            this.channel.tx_alpha = numericEdit_alpha.Value;
        }

        private void comboBox_mt_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // DropDownList blocks typed text, so this is always one of the five QAM strings.
            this.channel.mt = comboBox_mt.SelectedItem.ToString();
        }

        private void comboBox_source_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (comboBox_source.SelectedIndex == 0)
            {
                this.channel.source = "Rand";
                this.channel.seed = "0";
            }
            else if (comboBox_source.SelectedIndex == 1)
            {
                this.channel.source = "Rand";
                this.channel.seed = "1";
            }
            else
            {
                // Reached for index 2, "Browse...", which stores the same Rand/0 pair as index 0.
                this.channel.source = "Rand";
                this.channel.seed = "0";
            }
        }

        private void textBox_RFn_TextChanged(object sender, EventArgs e)
        {
            // The box is read-only, so this runs when Load assigns rx_rfn, not when the user
            // types.
            this.channel.rx_rfn = textBox_RFn.Text;
        }

        private void numericUpDown_users_ValueChanged(object sender, EventArgs e)
        {
            this.channel.rx_users = (int)numericUpDown_users.Value;
        }

        private void numericEdit_tune_ValueChanged(object sender, EventArgs e)
        {
            this.channel.rx_tune = numericEdit_tune.Value;
        }

        private void checkBox_de_CheckedChanged(object sender, EventArgs e)
        {
            this.channel.demodulation_enable = checkBox_de.Checked;
        }
    }
}
