/*
 * A dialog that edits one LTE carrier object in place: the constructor copies the carrier's values
 * into the controls, and the handlers write each change straight back to the carrier. Selections
 * and check boxes are stored as soon as they change, while power level, center frequency and
 * interpolation are stored only when their control is validated. The resource map control is kept
 * in step with the bandwidth, cyclic prefix and enabled-slot settings. The receive-side controls
 * stay hidden unless the form was built with the flag that shows them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.LTE {
    public class LTEAdvancedProperties : Form {
        /// <summary>
        /// The carrier being edited. Handlers write to it directly and nothing here restores
        /// earlier values, so closing the form leaves every change applied.
        /// </summary>
        private LTECarrier carrier;
        /// <summary>
        /// Read in the Load handler to decide whether the receive group is revealed and the form
        /// made taller.
        /// </summary>
        private bool showRx;

        private IContainer components;
        private ResourceMap resourceMap1;
        private Label label4;
        private ComboBox comboBox_transmissionBW;
        private Label label3;
        private ComboBox comboBox_cp;
        private Timer timer_refresh;
        private NumericUpDown numericUpDown_L;
        private Label label6;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_Freq;
        private Label label7;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_PL;
        private Label label2;
        private TextBox textBox_carrierName;
        private Label label1;
        private GroupBox groupBox1;
        private Label label5;
        private ComboBox comboBox_tt;
        private Label label8;
        private NumericUpDown numericUpDown_slots;
        private CheckBox checkBox_SP;
        private Button button_close;
        private CheckBox checkBox_enableRx;
        private GroupBox groupBox_rx;
        private CheckBox checkBox_de;
        private TextBox textBox_RFn;
        private Label label11;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_tune;
        private Button button_RFn_browse;
        private Label label13;

        /// <summary>
        /// InitializeComponent must run first so the controls exist before they are filled.
        /// Assigning control values can raise their change events, which write the same values back
        /// to the carrier.
        /// </summary>
        public LTEAdvancedProperties(LTECarrier carrier, bool showRxGenerateControls) {
            this.carrier = carrier;
            showRx = showRxGenerateControls;

            InitializeComponent();
            textBox_carrierName.Text = carrier.CarrierName;
            numericEdit_PL.Value = carrier.PowerLevel;
            numericEdit_Freq.Value = carrier.CenterFrequency;
            numericUpDown_L.Value = carrier.Interpolation;
            resourceMap1.Payloads = carrier.Payloads;

            // The carrier's BW must exactly equal one of the six listed rates, because UpdateBW
            // next parses the selected item's text.
            if (this.carrier.BW == 1.4e6) {
                comboBox_transmissionBW.SelectedItem = "1.4 MHz / 6RB";
            }
            if (this.carrier.BW == 3.0e6) {
                comboBox_transmissionBW.SelectedItem = "3.0 MHz / 15RB";
            }
            if (this.carrier.BW == 5.0e6) {
                comboBox_transmissionBW.SelectedItem = "5.0 MHz / 25RB";
            }
            if (this.carrier.BW == 10.0e6) {
                comboBox_transmissionBW.SelectedItem = "10 MHz / 50RB";
            }
            if (this.carrier.BW == 15.0e6) {
                comboBox_transmissionBW.SelectedItem = "15 MHz / 75RB";
            }
            if (this.carrier.BW == 20.0e6) {
                comboBox_transmissionBW.SelectedItem = "20 MHz / 100RB";
            }
            // UpdateBW also recomputes carrier.Interpolation, so the value loaded into the
            // interpolation box above is replaced here.
            UpdateBW();

            if (carrier.CP == CyclicalPrefix.Normal) {
                comboBox_cp.SelectedIndex = 0;
            }
            else {
                comboBox_cp.SelectedIndex = 1;
            }
            UpdateCP();

            // Values are compared after rounding to 12 decimal places to allow for small
            // floating-point differences. Each of the four values is double the one before it,
            // matching what comboBox_tt_SelectionChangeCommitted stores.
            if (Math.Round(this.carrier.TT, 12) == Math.Round(1.0416666666666667e-6, 12)) {
                comboBox_tt.SelectedIndex = 0;
            }
            else if (Math.Round(this.carrier.TT, 12) == Math.Round(2.0833333333333334e-6, 12)) {
                comboBox_tt.SelectedIndex = 1;
            }
            else if (Math.Round(this.carrier.TT, 12) == Math.Round(4.1666666666666667e-6, 12)) {
                comboBox_tt.SelectedIndex = 2;
            }
            else if (Math.Round(this.carrier.TT, 12) == Math.Round(8.3333333333333334e-6, 12)) {
                comboBox_tt.SelectedIndex = 3;
            }

            checkBox_SP.Checked = this.carrier.SP;
            checkBox_de.Checked = this.carrier.demodulation_enable;
            numericEdit_tune.Value = this.carrier.rx_tune;
            textBox_RFn.Text = this.carrier.rx_rfn;
            // If this is true, the CheckedChanged handler enables the receive controls. If it is
            // false, no event fires and the designer's disabled state remains.
            checkBox_enableRx.Checked = this.carrier.generateRx;
            // With the default of 20 no ValueChanged event fires, and the map keeps DisabledSlots
            // = 0, which agrees with 20 - 20. Any other value outside 1..20 makes NumericUpDown
            // throw.
            numericUpDown_slots.Value = this.carrier.FilledSlotCount;

            this.Invalidate();
        }

        private void comboBox_transmissionBW_SelectionChangeCommitted(object sender, EventArgs e) {
            UpdateBW();
        }

        /// <summary>
        /// Parses the item text. For example, "10 MHz / 50RB" splits on '/'; " 50RB" trimmed of
        /// spaces, R and B gives 50 resource blocks, and "10 MHz " trimmed gives 10, times 1e6,
        /// which is 1.0e7. InvariantCulture makes "1.4" parse with a dot in any locale.
        /// </summary>
        private void UpdateBW() {
            string txt = comboBox_transmissionBW.SelectedItem.ToString();
            int resourceBlocks = Convert.ToInt16(txt.Split('/')[1].Trim(' ', 'R', 'B'));
            resourceMap1.ResourceBlocks = resourceBlocks;
            double BW = Convert.ToDouble(txt.Split('/')[0].TrimEnd(' ', 'M', 'H', 'z', 'k', 'G'), CultureInfo.InvariantCulture) * 1e6;
            carrier.BW = BW;

            // The cast truncates the ratio toward zero. It runs after BW is stored and overrides
            // any interpolation the user typed earlier.
            carrier.Interpolation = (int)(carrier.SampleFrequency / carrier.FS);
            numericUpDown_L.Value = carrier.Interpolation;
        }

        private void comboBox_cp_SelectionChangeCommitted(object sender, EventArgs e) {
            UpdateCP();
        }

        /// <summary>
        /// Normal prefix gives 7 symbols with reference symbol 3, and Extended gives 6 with
        /// reference symbol 2. The downlink check must come after this branch because it overrides
        /// the reference symbol with -1 for either prefix.
        /// </summary>
        private void UpdateCP() {
            if (comboBox_cp.SelectedIndex == 0) {
                resourceMap1.Symbols = 7;
                resourceMap1.ReferenceSymbol = 3;
                carrier.CP = CyclicalPrefix.Normal;
            }
            else {
                resourceMap1.Symbols = 6;
                resourceMap1.ReferenceSymbol = 2; 
                carrier.CP = CyclicalPrefix.Extended;
            }
            if (carrier.Direction == Direction.Downlink) {
                resourceMap1.ReferenceSymbol = -1;
            }
        }

        private void LTEAdvancedProperties_Load(object sender, EventArgs e) {
            resourceMap1.Refresh();

            // The designer hides these controls. The height is raised so the group, placed below
            // the payload map, fits on the form.
            if (showRx) {
                groupBox_rx.Visible = true;
                checkBox_enableRx.Visible = true;
                this.Height = 481;
            }
        }

        private void LTEAdvancedProperties_VisibleChanged(object sender, EventArgs e) {
            if (Visible) {
                resourceMap1.Invalidate();
            }
        }

        /// <summary>
        /// The timer starts enabled with a 10 ms interval and disables itself on the first tick, so
        /// it gives one delayed repaint of the map after the form appears.
        /// </summary>
        private void timer_refresh_Tick(object sender, EventArgs e) {
            timer_refresh.Enabled = false;
            resourceMap1.Invalidate();
        }

        private void numericEdit_PL_ValueChanged(object sender, EventArgs e) {
        }

        private void numericEdit_Freq_ValueChanged(object sender, EventArgs e) {
        }

        private void numericUpDown_L_ValueChanged(object sender, EventArgs e) {
        }

        private void LTEAdvancedProperties_ResizeBegin(object sender, EventArgs e) {
        }

        private void LTEAdvancedProperties_Resize(object sender, EventArgs e) {
        }

        private void LTEAdvancedProperties_ResizeEnd(object sender, EventArgs e) {
        }

        private void LTEAdvancedProperties_SizeChanged(object sender, EventArgs e) {
            resourceMap1.Invalidate();
        }

        /// <summary>
        /// The combo box is a drop-down list, so a committed selection is one of these four
        /// indices.
        /// </summary>
        private void comboBox_tt_SelectionChangeCommitted(object sender, EventArgs e) {
            if (comboBox_tt.SelectedIndex == 0) {
                carrier.TT = 1.0416666666666667e-6;
            }
            if (comboBox_tt.SelectedIndex == 1) {
                carrier.TT = 2.0833333333333334e-6;
            }
            if (comboBox_tt.SelectedIndex == 2) {
                carrier.TT = 4.1666666666666667e-6;
            }
            if (comboBox_tt.SelectedIndex == 3) {
                carrier.TT = 8.3333333333333334e-6;
            }
        }

        private void checkBox_SP_CheckedChanged(object sender, EventArgs e) {
            carrier.SP = checkBox_SP.Checked;
        }

        /// <summary>
        /// The map always has 20 slots, so the remainder is drawn as disabled. For example, 15
        /// enabled slots gives 5 disabled.
        /// </summary>
        private void numericUpDown_slots_ValueChanged(object sender, EventArgs e) {
            carrier.FilledSlotCount = (int)numericUpDown_slots.Value;
            resourceMap1.DisabledSlots = (int)(20 - numericUpDown_slots.Value);
        }

        /// <summary>
        /// Close raises FormClosing, which may cancel it.
        /// </summary>
        private void button_close_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void numericEdit_PL_Leave(object sender, EventArgs e) {
        }

        private void numericEdit_PL_Validating(object sender, CancelEventArgs e) {
        }

        /// <summary>
        /// Validate() validates the focused control, firing Validated handlers such as the ones
        /// below. An edit still in the power, frequency or interpolation box is therefore stored
        /// before the form closes, and a failed validation keeps the form open.
        /// </summary>
        private void LTEAdvancedProperties_FormClosing(object sender, FormClosingEventArgs e) {
            e.Cancel = !Validate();
        }

        /// <summary>
        /// The control coerces values into the range from negative infinity to 0 in steps of 0.1
        /// before this handler copies them.
        /// </summary>
        private void numericEdit_PL_Validated(object sender, EventArgs e) {
            carrier.PowerLevel = numericEdit_PL.Value;
        }

        private void numericEdit_Freq_Validated(object sender, EventArgs e) {
            carrier.CenterFrequency = numericEdit_Freq.Value;
        }

        /// <summary>
        /// This manual value lasts only until the next bandwidth change, which recomputes it in
        /// UpdateBW.
        /// </summary>
        private void numericUpDown_L_Validated(object sender, EventArgs e) {
            carrier.Interpolation = (int)numericUpDown_L.Value;
        }

        private void comboBox_transmissionBW_Validated(object sender, EventArgs e) {
        }

        private void comboBox_cp_Validated(object sender, EventArgs e) {
        }

        private void comboBox_tt_Validated(object sender, EventArgs e) {
        }

        private void numericUpDown_slots_Validated(object sender, EventArgs e) {
        }

        /// <summary>
        /// The receive-side controls and carrier.generateRx are switched together, so the enabled
        /// state always matches the flag.
        /// </summary>
        private void checkBox_enableRx_CheckedChanged(object sender, EventArgs e) {
            if (checkBox_enableRx.Checked) {
                textBox_RFn.Enabled = true;
                button_RFn_browse.Enabled = true;
                label11.Enabled = true;
                label13.Enabled = true;
                numericEdit_tune.Enabled = true;
                checkBox_de.Enabled = true;
                carrier.generateRx = true;
            }
            else {
                textBox_RFn.Enabled = false;
                button_RFn_browse.Enabled = false;
                label11.Enabled = false;
                label13.Enabled = false;
                numericEdit_tune.Enabled = false;
                checkBox_de.Enabled = false;
                carrier.generateRx = false;
            }
        }

        private void checkBox_de_CheckedChanged(object sender, EventArgs e) {
            carrier.demodulation_enable = checkBox_de.Checked;
        }

        private void numericEdit_tune_ValueChanged(object sender, EventArgs e) {
            carrier.rx_tune = numericEdit_tune.Value;
        }

        /// <summary>
        /// The path box is read-only, so this dialog is the only way to set it. The chosen name
        /// reaches the carrier through textBox_RFn_TextChanged. Cancelling the dialog leaves the
        /// path unchanged.
        /// </summary>
        private void button_RFn_browse_Click(object sender, EventArgs e) {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.CheckPathExists = true;
            dlg.CreatePrompt = false;
            dlg.Filter = "All Files|*.*";
            dlg.OverwritePrompt = true;
            dlg.SupportMultiDottedExtensions = true;
            dlg.ValidateNames = true;

            if (dlg.ShowDialog(this) == DialogResult.OK) {
                textBox_RFn.Text = dlg.FileName;
            }
        }

        private void textBox_RFn_TextChanged(object sender, EventArgs e) {
            carrier.rx_rfn = textBox_RFn.Text;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Layout built by the designer. The receive controls start disabled and hidden, the slot
        /// spinner covers 1 to 20 with a default of 20, and the map starts with 25 blocks, 7
        /// symbols, reference symbol 3 and 20 slots. These defaults are replaced by the
        /// constructor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBox_transmissionBW = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBox_cp = new System.Windows.Forms.ComboBox();
            this.timer_refresh = new System.Windows.Forms.Timer(this.components);
            this.numericUpDown_L = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.numericEdit_Freq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label7 = new System.Windows.Forms.Label();
            this.numericEdit_PL = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_carrierName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBox_tt = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.numericUpDown_slots = new System.Windows.Forms.NumericUpDown();
            this.checkBox_SP = new System.Windows.Forms.CheckBox();
            this.button_close = new System.Windows.Forms.Button();
            this.checkBox_enableRx = new System.Windows.Forms.CheckBox();
            this.groupBox_rx = new System.Windows.Forms.GroupBox();
            this.checkBox_de = new System.Windows.Forms.CheckBox();
            this.textBox_RFn = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.numericEdit_tune = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.button_RFn_browse = new System.Windows.Forms.Button();
            this.label13 = new System.Windows.Forms.Label();
            this.resourceMap1 = new DortaTor.Vector.AdvancedVectorGenerator.WIFR.LTE.ResourceMap();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_L)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_Freq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_PL)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_slots)).BeginInit();
            this.groupBox_rx.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_tune)).BeginInit();
            this.SuspendLayout();
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 41);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(124, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Transmission Bandwidth:";
            // 
            // comboBox_transmissionBW
            // 
            this.comboBox_transmissionBW.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_transmissionBW.FormattingEnabled = true;
            this.comboBox_transmissionBW.Items.AddRange(new object[] {
            "1.4 MHz / 6RB",
            "3.0 MHz / 15RB",
            "5.0 MHz / 25RB",
            "10 MHz / 50RB",
            "15 MHz / 75RB",
            "20 MHz / 100RB"});
            this.comboBox_transmissionBW.Location = new System.Drawing.Point(142, 38);
            this.comboBox_transmissionBW.Name = "comboBox_transmissionBW";
            this.comboBox_transmissionBW.Size = new System.Drawing.Size(121, 21);
            this.comboBox_transmissionBW.TabIndex = 8;
            this.comboBox_transmissionBW.SelectionChangeCommitted += new System.EventHandler(this.comboBox_transmissionBW_SelectionChangeCommitted);
            this.comboBox_transmissionBW.Validated += new System.EventHandler(this.comboBox_transmissionBW_Validated);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(269, 41);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(75, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Cyclical Prefix:";
            // 
            // comboBox_cp
            // 
            this.comboBox_cp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_cp.FormattingEnabled = true;
            this.comboBox_cp.Items.AddRange(new object[] {
            "Normal",
            "Extended"});
            this.comboBox_cp.Location = new System.Drawing.Point(350, 38);
            this.comboBox_cp.Name = "comboBox_cp";
            this.comboBox_cp.Size = new System.Drawing.Size(121, 21);
            this.comboBox_cp.TabIndex = 10;
            this.comboBox_cp.SelectionChangeCommitted += new System.EventHandler(this.comboBox_cp_SelectionChangeCommitted);
            this.comboBox_cp.Validated += new System.EventHandler(this.comboBox_cp_Validated);
            // 
            // timer_refresh
            // 
            this.timer_refresh.Enabled = true;
            this.timer_refresh.Interval = 10;
            this.timer_refresh.Tick += new System.EventHandler(this.timer_refresh_Tick);
            // 
            // numericUpDown_L
            // 
            this.numericUpDown_L.Location = new System.Drawing.Point(618, 12);
            this.numericUpDown_L.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numericUpDown_L.Name = "numericUpDown_L";
            this.numericUpDown_L.Size = new System.Drawing.Size(55, 20);
            this.numericUpDown_L.TabIndex = 29;
            this.numericUpDown_L.ValueChanged += new System.EventHandler(this.numericUpDown_L_ValueChanged);
            this.numericUpDown_L.Validated += new System.EventHandler(this.numericUpDown_L_Validated);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(544, 15);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(68, 13);
            this.label6.TabIndex = 28;
            this.label6.Text = "Interpolation:";
            // 
            // numericEdit_Freq
            // 
            this.numericEdit_Freq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S6\'Hz\'", true);
            this.numericEdit_Freq.Location = new System.Drawing.Point(425, 12);
            this.numericEdit_Freq.Name = "numericEdit_Freq";
            this.numericEdit_Freq.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceValue;
            this.numericEdit_Freq.Size = new System.Drawing.Size(113, 20);
            this.numericEdit_Freq.TabIndex = 27;
            this.numericEdit_Freq.ValueChanged += new System.EventHandler(this.numericEdit_Freq_ValueChanged);
            this.numericEdit_Freq.Validated += new System.EventHandler(this.numericEdit_Freq_Validated);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(325, 15);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(94, 13);
            this.label7.TabIndex = 26;
            this.label7.Text = "Center Frequency:";
            // 
            // numericEdit_PL
            // 
            this.numericEdit_PL.CoercionInterval = 0.1D;
            this.numericEdit_PL.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateGenericMode("0.00 \'dB\'");
            this.numericEdit_PL.Location = new System.Drawing.Point(255, 12);
            this.numericEdit_PL.Name = "numericEdit_PL";
            this.numericEdit_PL.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceValue;
            this.numericEdit_PL.Range = new NationalInstruments.UI.Range(double.NegativeInfinity, 0D);
            this.numericEdit_PL.Size = new System.Drawing.Size(64, 20);
            this.numericEdit_PL.TabIndex = 25;
            this.numericEdit_PL.ValueChanged += new System.EventHandler(this.numericEdit_PL_ValueChanged);
            this.numericEdit_PL.Leave += new System.EventHandler(this.numericEdit_PL_Leave);
            this.numericEdit_PL.Validating += new System.ComponentModel.CancelEventHandler(this.numericEdit_PL_Validating);
            this.numericEdit_PL.Validated += new System.EventHandler(this.numericEdit_PL_Validated);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(180, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 13);
            this.label2.TabIndex = 24;
            this.label2.Text = "Power Level:";
            // 
            // textBox_carrierName
            // 
            this.textBox_carrierName.Location = new System.Drawing.Point(56, 12);
            this.textBox_carrierName.Name = "textBox_carrierName";
            this.textBox_carrierName.ReadOnly = true;
            this.textBox_carrierName.Size = new System.Drawing.Size(118, 20);
            this.textBox_carrierName.TabIndex = 23;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 22;
            this.label1.Text = "Name:";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.resourceMap1);
            this.groupBox1.Location = new System.Drawing.Point(12, 91);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(662, 248);
            this.groupBox1.TabIndex = 30;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Payloads";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(477, 41);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(38, 13);
            this.label5.TabIndex = 31;
            this.label5.Text = "ACLR:";
            // 
            // comboBox_tt
            // 
            this.comboBox_tt.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_tt.FormattingEnabled = true;
            this.comboBox_tt.Items.AddRange(new object[] {
            "Worst",
            "Good",
            "Recommended",
            "Best"});
            this.comboBox_tt.Location = new System.Drawing.Point(521, 38);
            this.comboBox_tt.Name = "comboBox_tt";
            this.comboBox_tt.Size = new System.Drawing.Size(152, 21);
            this.comboBox_tt.TabIndex = 32;
            this.comboBox_tt.SelectionChangeCommitted += new System.EventHandler(this.comboBox_tt_SelectionChangeCommitted);
            this.comboBox_tt.Validated += new System.EventHandler(this.comboBox_tt_Validated);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(12, 67);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(75, 13);
            this.label8.TabIndex = 33;
            this.label8.Text = "Enabled Slots:";
            // 
            // numericUpDown_slots
            // 
            this.numericUpDown_slots.Location = new System.Drawing.Point(93, 65);
            this.numericUpDown_slots.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numericUpDown_slots.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_slots.Name = "numericUpDown_slots";
            this.numericUpDown_slots.Size = new System.Drawing.Size(52, 20);
            this.numericUpDown_slots.TabIndex = 34;
            this.numericUpDown_slots.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numericUpDown_slots.ValueChanged += new System.EventHandler(this.numericUpDown_slots_ValueChanged);
            this.numericUpDown_slots.Validated += new System.EventHandler(this.numericUpDown_slots_Validated);
            // 
            // checkBox_SP
            // 
            this.checkBox_SP.AutoSize = true;
            this.checkBox_SP.Location = new System.Drawing.Point(566, 66);
            this.checkBox_SP.Name = "checkBox_SP";
            this.checkBox_SP.Size = new System.Drawing.Size(107, 17);
            this.checkBox_SP.TabIndex = 36;
            this.checkBox_SP.Text = "Spectral Padding";
            this.checkBox_SP.UseVisualStyleBackColor = true;
            this.checkBox_SP.CheckedChanged += new System.EventHandler(this.checkBox_SP_CheckedChanged);
            // 
            // button_close
            // 
            this.button_close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_close.Location = new System.Drawing.Point(598, 344);
            this.button_close.Name = "button_close";
            this.button_close.Size = new System.Drawing.Size(75, 23);
            this.button_close.TabIndex = 37;
            this.button_close.Text = "Close";
            this.button_close.UseVisualStyleBackColor = true;
            this.button_close.Click += new System.EventHandler(this.button_close_Click);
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
            this.groupBox_rx.Controls.Add(this.button_RFn_browse);
            this.groupBox_rx.Controls.Add(this.label13);
            this.groupBox_rx.Controls.Add(this.checkBox_enableRx);
            this.groupBox_rx.Location = new System.Drawing.Point(12, 345);
            this.groupBox_rx.Name = "groupBox_rx";
            this.groupBox_rx.Size = new System.Drawing.Size(661, 70);
            this.groupBox_rx.TabIndex = 43;
            this.groupBox_rx.TabStop = false;
            this.groupBox_rx.Visible = false;
            // 
            // checkBox_de
            // 
            this.checkBox_de.AutoSize = true;
            this.checkBox_de.Enabled = false;
            this.checkBox_de.Location = new System.Drawing.Point(9, 49);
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
            this.label11.Location = new System.Drawing.Point(256, 26);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(35, 13);
            this.label11.TabIndex = 14;
            this.label11.Text = "Tune:";
            // 
            // numericEdit_tune
            // 
            this.numericEdit_tune.Enabled = false;
            this.numericEdit_tune.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S6\'Hz\'", true);
            this.numericEdit_tune.Location = new System.Drawing.Point(297, 23);
            this.numericEdit_tune.Name = "numericEdit_tune";
            this.numericEdit_tune.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceValue;
            this.numericEdit_tune.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
            this.numericEdit_tune.Size = new System.Drawing.Size(113, 20);
            this.numericEdit_tune.TabIndex = 13;
            this.numericEdit_tune.ValueChanged += new System.EventHandler(this.numericEdit_tune_ValueChanged);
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
            this.button_RFn_browse.Click += new System.EventHandler(this.button_RFn_browse_Click);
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
            // resourceMap1
            // 
            this.resourceMap1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resourceMap1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.resourceMap1.DisabledSlots = 0;
            this.resourceMap1.Location = new System.Drawing.Point(6, 19);
            this.resourceMap1.Name = "resourceMap1";
            this.resourceMap1.ReferenceSymbol = 3;
            this.resourceMap1.ResourceBlocks = 25;
            this.resourceMap1.Size = new System.Drawing.Size(650, 223);
            this.resourceMap1.Slots = 20;
            this.resourceMap1.Symbols = 7;
            this.resourceMap1.TabIndex = 0;
            // 
            // LTEAdvancedProperties
            // 
            this.AcceptButton = this.button_close;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(686, 379);
            this.Controls.Add(this.button_close);
            this.Controls.Add(this.groupBox_rx);
            this.Controls.Add(this.checkBox_SP);
            this.Controls.Add(this.numericUpDown_slots);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.comboBox_tt);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.numericUpDown_L);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.numericEdit_Freq);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.numericEdit_PL);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_carrierName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox_cp);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.comboBox_transmissionBW);
            this.Controls.Add(this.label4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LTEAdvancedProperties";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Carrier Properties";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LTEAdvancedProperties_FormClosing);
            this.Load += new System.EventHandler(this.LTEAdvancedProperties_Load);
            this.ResizeBegin += new System.EventHandler(this.LTEAdvancedProperties_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.LTEAdvancedProperties_ResizeEnd);
            this.SizeChanged += new System.EventHandler(this.LTEAdvancedProperties_SizeChanged);
            this.VisibleChanged += new System.EventHandler(this.LTEAdvancedProperties_VisibleChanged);
            this.Resize += new System.EventHandler(this.LTEAdvancedProperties_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_L)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_Freq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_PL)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_slots)).EndInit();
            this.groupBox_rx.ResumeLayout(false);
            this.groupBox_rx.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_tune)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
