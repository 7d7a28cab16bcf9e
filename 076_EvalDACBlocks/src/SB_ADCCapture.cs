/*
 * Reads two interleaved ADC channels from the first attached DPGI/O device and outputs them as two
 * real waveforms. The constructor builds the controls, reads feature flags from the ini component
 * list, then calls RefreshUSB. RefreshUSB binds the device, loads the FPGA image that matches the
 * IO voltage choice, and copies the device's receive settings into the controls. Change handlers
 * write data rate, sample count and clock delay back to the device whenever one is bound, and a
 * one-second timer polls the data clock. ProcessData captures, splits and scales the samples,
 * stamps them with _fs, and stores them for the index-based output accessors.
 */
namespace EvalDAC.Blocks
{
    using DortaTor.IXNEBEX.Hardware.DPGIO;
    using DortaTor.IXNEBEX.Interfaces;
    using RALDAREN;
    using RALDAREN.App;
    using RALDAREN.Forms;
    using RALDAREN.Scripting;
    using RALDAREN.Signal;
    using RALDAREN.Signal.Capture;
    using BaseBlockControls;
    using CustomDrawing;
    using CustomForms;
    using DotNETRoutines;
    using Microsoft.Win32;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Xml;
    using WireDataTypes;

    [DisplayInfo("DPGI/O Data Capture", "Captures data from an MxFE evaluation board by interfacing with a AD-DPGIOZ board.", "Board Interfaces")]
    public class SB_ADCCapture : SourceBlock, IScriptableProvider
    {
        private int _adc_index;
        private string _adc_label;
        /// <summary>
        /// Feature flags read from the component_list ini section in the constructor. Each keeps
        /// its default unless the ini, the section and the feature are all present.
        /// </summary>
        private bool _allow_control_option;
        private bool _allow_op_modes;
        private bool _allow_ram;
        private int _board_index;
        private ComboBox comboBox_dataRate;
        private ComboBox comboBox_iovoltage;
        private IContainer components;
        /// <summary>
        /// Holds the first attached device, or null when the last refresh found none. Every handler
        /// that touches hardware checks it for null first.
        /// </summary>
        private DPGIODevice device;
        private int _fill_delay;
        private int _fill_mode;
        private string _fpga_file;
        private bool _fpga_control;
        /// <summary>
        /// Sample frequency in Hz. It is written by the clock-frequency control, the
        /// SampleFrequency setter and the auto branch of ProcessData, and both outputs are stamped
        /// with it.
        /// </summary>
        private double _fs;
        private Histogram _hist;
        private frmADCCapture _frm_settings;
        /// <summary>
        /// Becomes true only at the end of a successful constructor, so OnNodeAdd re-applies output
        /// enables only after construction.
        /// </summary>
        private bool _loaded;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private CheckBox checkBox_clockFreqAuto;
        private NumericUpDown numericUpDown_clockFreq;
        private NumericUpDown numericUpDown_RxClockDelay;
        private NumericUpDown numericUpDown_numSamples;
        internal LED ledUSB;
        internal FlatBar fbTop;
        private int _poll_time;
        internal ToolTip ttComp;
        private Button button_refresh;
        private Timer timer_clockFreq;
        private bool _use_ram;
        /// <summary>
        /// Empty before any capture and after a failed one. Holds exactly two waveforms after a
        /// successful capture.
        /// </summary>
        private WireData[] _output_samples;

        public SB_ADCCapture()
        {
            try
            {
                this.InitializeComponent();
                this._output_samples = new WireData[0];
                // Math.Pow(2, 20) gives 1,048,576.
                this._hist = new Histogram(Convert.ToInt32(Math.Pow(2.0, 20.0)), 0x8000);
                this._fs = 100 * Convert.ToInt32(Constants.FreqUnits.MHz);
                this._fill_mode = 0;
                // 0x1e is 30 and 0x3e8 is 1000.
                this._fill_delay = 0x1e;
                this._poll_time = 0x3e8;
                this._fpga_file = string.Empty;
                this._fpga_control = true;
                this._allow_ram = false;
                this._use_ram = false;
                // Each level of the ini lookup is null-checked, so a missing section or feature
                // leaves the defaults set above.
                if (App.Ini.Loaded)
                {
                    IniObjectList list = App.Ini.Config.ConfigObjectList("component_list");
                    if (list != null)
                    {
                        IniObject componentObject = list.ConfigObject("DPGI/O Data Capture");
                        if (componentObject != null)
                        {
                            IniFeature feature = componentObject.ConfigFeature("op_modes");
                            if (feature != null)
                            {
                                this._allow_op_modes = feature.Enabled;
                            }
                            feature = componentObject.ConfigFeature("fpga_control");
                            if (feature != null)
                            {
                                this._allow_control_option = feature.Enabled;
                            }
                            feature = componentObject.ConfigFeature("ram_capture");
                            if (feature != null)
                            {
                                this._allow_ram = feature.Enabled;
                            }
                        }
                    }
                }
                // The controls already exist at this point, so the values RefreshUSB assigns raise
                // their change handlers, which write the device's own settings back to it.
                this.RefreshUSB();
                this._loaded = true;
                this._SetOutputEnables();
            }
            catch (Exception exception)
            {
                // An exception here leaves _loaded false, so later node additions skip
                // _SetOutputEnables.
                MessageBox.Show("Error loading DPGI/O Rx Interface:\n\n" + exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the sample count range to 256..65536 (default 8192) and the clock delay range to
        /// 0..63. The clock frequency field allows 0..5000 MHz with nine decimals; its decimal
        /// flags 0x10000 give scale 1, so the step is 0.1. The output panel is fixed at two nodes,
        /// and the poll timer starts enabled at 1000 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.ledUSB = new LED();
            this.fbTop = new FlatBar();
            this.ttComp = new ToolTip(this.components);
            this.button_refresh = new Button();
            this.comboBox_dataRate = new ComboBox();
            this.label1 = new Label();
            this.numericUpDown_numSamples = new NumericUpDown();
            this.label2 = new Label();
            this.numericUpDown_RxClockDelay = new NumericUpDown();
            this.label3 = new Label();
            this.label4 = new Label();
            this.comboBox_iovoltage = new ComboBox();
            this.label5 = new Label();
            this.checkBox_clockFreqAuto = new CheckBox();
            this.numericUpDown_clockFreq = new NumericUpDown();
            this.label6 = new Label();
            this.timer_clockFreq = new Timer(this.components);
            base.pnlClient.SuspendLayout();
            base.pnlOutline.SuspendLayout();
            ((ISupportInitialize) this.numericUpDown_numSamples).BeginInit();
            ((ISupportInitialize) this.numericUpDown_RxClockDelay).BeginInit();
            ((ISupportInitialize) this.numericUpDown_clockFreq).BeginInit();
            base.SuspendLayout();
            base.pnlOutput.Location = new Point(174, 15);
            base.pnlOutput.NodeCount = 2;
            base.pnlOutput.NodeMaxCount = 2;
            base.pnlOutput.NodeMinCount = 2;
            base.pnlOutput.Size = new Size(17, 183);
            base.pnlHeader.Caption = "DPGI/O Data Capture";
            base.pnlHeader.Location = new Point(-1, -1);
            base.pnlHeader.Size = new Size(192, 17);
            base.pnlHeader.Paint += new PaintEventHandler(this.pnlHeader_Paint);
            base.pnlClient.Controls.Add(this.label6);
            base.pnlClient.Controls.Add(this.numericUpDown_clockFreq);
            base.pnlClient.Controls.Add(this.checkBox_clockFreqAuto);
            base.pnlClient.Controls.Add(this.label5);
            base.pnlClient.Controls.Add(this.comboBox_iovoltage);
            base.pnlClient.Controls.Add(this.label4);
            base.pnlClient.Controls.Add(this.label3);
            base.pnlClient.Controls.Add(this.numericUpDown_RxClockDelay);
            base.pnlClient.Controls.Add(this.button_refresh);
            base.pnlClient.Controls.Add(this.label2);
            base.pnlClient.Controls.Add(this.numericUpDown_numSamples);
            base.pnlClient.Controls.Add(this.label1);
            base.pnlClient.Controls.Add(this.comboBox_dataRate);
            base.pnlClient.Controls.Add(this.ledUSB);
            base.pnlClient.Controls.Add(this.fbTop);
            base.pnlClient.Location = new Point(-1, 15);
            base.pnlClient.Padding = new Padding(8);
            base.pnlClient.Size = new Size(176, 183);
            base.pnlResizer.Location = new Point(-1, 167);
            base.pnlResizer.MinBlockHeight = 64;
            base.pnlResizer.MinBlockWidth = 192;
            base.pnlResizer.Size = new Size(176, 9);
            base.pnlOutline.Size = new Size(192, 199);
            this.ledUSB.FalseColor = Color.FromArgb(255, 64, 64);
            this.ledUSB.ImageAlign = ContentAlignment.MiddleLeft;
            this.ledUSB.ImageFill = false;
            this.ledUSB.ImageSize = new Size(16, 16);
            this.ledUSB.Location = new Point(144, 14);
            this.ledUSB.Name = "ledUSB";
            this.ledUSB.Size = new Size(16, 16);
            this.ledUSB.TabIndex = 3;
            this.ledUSB.TextAlign = ContentAlignment.MiddleLeft;
            this.ledUSB.TrueColor = Color.FromArgb(64, 255, 64);
            this.ledUSB.Value = false;
            this.fbTop.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.fbTop.Location = new Point(8, 8);
            this.fbTop.Name = "fbTop";
            this.fbTop.ShowToolTips = true;
            this.fbTop.ShowTopBorder = false;
            this.fbTop.Size = new Size(160, 164);
            this.fbTop.TabIndex = 2;
            this.fbTop.Paint += new PaintEventHandler(this.fbTop_Paint);
            this.button_refresh.FlatStyle = FlatStyle.Flat;
            this.button_refresh.ForeColor = Color.Black;
            this.button_refresh.Image = Properties.Resources.RepeatHS;
            this.button_refresh.Location = new Point(142, 41);
            this.button_refresh.Name = "button_refresh";
            this.button_refresh.Size = new Size(21, 17);
            this.button_refresh.TabIndex = 8;
            this.ttComp.SetToolTip(this.button_refresh, "Refresh USB");
            this.button_refresh.UseVisualStyleBackColor = true;
            this.button_refresh.Click += new EventHandler(this.button_refresh_Click);
            this.comboBox_dataRate.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_dataRate.FormattingEnabled = true;
            this.comboBox_dataRate.Items.AddRange(new object[] { "SDR", "DDR" });
            this.comboBox_dataRate.Location = new Point(76, 67);
            this.comboBox_dataRate.Name = "comboBox_dataRate";
            this.comboBox_dataRate.Size = new Size(62, 21);
            this.comboBox_dataRate.TabIndex = 4;
            this.comboBox_dataRate.SelectedIndexChanged += new EventHandler(this.comboBox_dataRate_SelectedIndexChanged);
            this.label1.AutoSize = true;
            this.label1.ForeColor = Color.Black;
            this.label1.Location = new Point(11, 70);
            this.label1.Name = "label1";
            this.label1.Size = new Size(59, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Data Rate:";
            this.numericUpDown_numSamples.Location = new Point(76, 41);
            this.numericUpDown_numSamples.Maximum = new decimal(new int[] { 0x10000, 0, 0, 0 });
            this.numericUpDown_numSamples.Minimum = new decimal(new int[] { 0x100, 0, 0, 0 });
            this.numericUpDown_numSamples.Name = "numericUpDown_numSamples";
            this.numericUpDown_numSamples.Size = new Size(62, 20);
            this.numericUpDown_numSamples.TabIndex = 6;
            this.numericUpDown_numSamples.Value = new decimal(new int[] { 0x2000, 0, 0, 0 });
            this.numericUpDown_numSamples.ValueChanged += new EventHandler(this.numericUpDown_bufferSize_ValueChanged);
            this.label2.AutoSize = true;
            this.label2.ForeColor = Color.Black;
            this.label2.Location = new Point(11, 44);
            this.label2.Name = "label2";
            this.label2.Size = new Size(50, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Samples:";
            this.numericUpDown_RxClockDelay.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.numericUpDown_RxClockDelay.Location = new Point(84, 95);
            this.numericUpDown_RxClockDelay.Maximum = new decimal(new int[] { 63, 0, 0, 0 });
            this.numericUpDown_RxClockDelay.Name = "numericUpDown_RxClockDelay";
            this.numericUpDown_RxClockDelay.Size = new Size(79, 20);
            this.numericUpDown_RxClockDelay.TabIndex = 9;
            this.numericUpDown_RxClockDelay.ValueChanged += new EventHandler(this.numericUpDown_RxClockDelay_ValueChanged);
            this.label3.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label3.AutoSize = true;
            this.label3.ForeColor = Color.Black;
            this.label3.Location = new Point(11, 97);
            this.label3.Name = "label3";
            this.label3.Size = new Size(67, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Clock Delay:";
            this.label4.AutoSize = true;
            this.label4.ForeColor = Color.Black;
            this.label4.Location = new Point(11, 17);
            this.label4.Name = "label4";
            this.label4.Size = new Size(60, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "IO Voltage:";
            this.comboBox_iovoltage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_iovoltage.FormattingEnabled = true;
            this.comboBox_iovoltage.Items.AddRange(new object[] { "3.3V", "2.5V", "1.8V" });
            this.comboBox_iovoltage.Location = new Point(77, 14);
            this.comboBox_iovoltage.Name = "comboBox_iovoltage";
            this.comboBox_iovoltage.Size = new Size(61, 21);
            this.comboBox_iovoltage.TabIndex = 12;
            this.comboBox_iovoltage.SelectedIndexChanged += new EventHandler(this.comboBox_iovoltage_SelectedIndexChanged);
            this.comboBox_iovoltage.SelectionChangeCommitted += new EventHandler(this.comboBox_iovoltage_SelectionChangeCommitted);
            this.label5.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label5.AutoSize = true;
            this.label5.ForeColor = Color.Black;
            this.label5.Location = new Point(11, 122);
            this.label5.Name = "label5";
            this.label5.Size = new Size(90, 13);
            this.label5.TabIndex = 13;
            this.label5.Text = "Clock Frequency:";
            this.checkBox_clockFreqAuto.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.checkBox_clockFreqAuto.AutoSize = true;
            this.checkBox_clockFreqAuto.Checked = true;
            this.checkBox_clockFreqAuto.CheckState = CheckState.Checked;
            this.checkBox_clockFreqAuto.ForeColor = Color.Black;
            this.checkBox_clockFreqAuto.Location = new Point(115, 121);
            this.checkBox_clockFreqAuto.Name = "checkBox_clockFreqAuto";
            this.checkBox_clockFreqAuto.Size = new Size(48, 17);
            this.checkBox_clockFreqAuto.TabIndex = 14;
            this.checkBox_clockFreqAuto.Text = "Auto";
            this.checkBox_clockFreqAuto.UseVisualStyleBackColor = true;
            this.checkBox_clockFreqAuto.CheckedChanged += new EventHandler(this.checkBox_clockFreqAuto_CheckedChanged);
            this.numericUpDown_clockFreq.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.numericUpDown_clockFreq.DecimalPlaces = 9;
            this.numericUpDown_clockFreq.Increment = new decimal(new int[] { 1, 0, 0, 0x10000 });
            this.numericUpDown_clockFreq.Location = new Point(14, 144);
            this.numericUpDown_clockFreq.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
            this.numericUpDown_clockFreq.Name = "numericUpDown_clockFreq";
            this.numericUpDown_clockFreq.ReadOnly = true;
            this.numericUpDown_clockFreq.Size = new Size(114, 20);
            this.numericUpDown_clockFreq.TabIndex = 15;
            this.numericUpDown_clockFreq.ThousandsSeparator = true;
            this.numericUpDown_clockFreq.Value = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericUpDown_clockFreq.ValueChanged += new EventHandler(this.numericUpDown_clockFreq_ValueChanged);
            this.numericUpDown_clockFreq.Leave += new EventHandler(this.numericUpDown_clockFreq_Leave);
            this.label6.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label6.AutoSize = true;
            this.label6.ForeColor = Color.Black;
            this.label6.Location = new Point(134, 146);
            this.label6.Name = "label6";
            this.label6.Size = new Size(29, 13);
            this.label6.TabIndex = 16;
            this.label6.Text = "MHz";
            this.timer_clockFreq.Enabled = true;
            this.timer_clockFreq.Interval = 1000;
            this.timer_clockFreq.Tick += new EventHandler(this.timer_clockFreq_Tick);
            base.Name = "SB_ADCCapture";
            base.Size = new Size(192, 199);
            base.Load += new EventHandler(this.SB_ADCCapture_Load);
            base.pnlClient.ResumeLayout(false);
            base.pnlClient.PerformLayout();
            base.pnlOutline.ResumeLayout(false);
            ((ISupportInitialize) this.numericUpDown_numSamples).EndInit();
            ((ISupportInitialize) this.numericUpDown_RxClockDelay).EndInit();
            ((ISupportInitialize) this.numericUpDown_clockFreq).EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Uses the first attached device, and the cast throws if that device is not a DPGIODevice.
        /// The IO voltage is read from the device only when nothing is selected yet. It must equal
        /// 3.3, 2.5 or 1.8 exactly; any other value leaves the selection at -1, and no image is
        /// downloaded.
        /// </summary>
        private void RefreshUSB()
        {
            IXNEBEX ixnebex = new IXNEBEX();
            IHardwareDevice[] devices = ixnebex.AttachedDevices;
            if (devices.Length > 0)
            {
                this.device = (DPGIODevice) devices[0];
                if (this.comboBox_iovoltage.SelectedIndex == -1)
                {
                    if (this.device.IOVoltage == 3.3)
                    {
                        this.comboBox_iovoltage.SelectedIndex = 0;
                    }
                    else if (this.device.IOVoltage == 2.5)
                    {
                        this.comboBox_iovoltage.SelectedIndex = 1;
                    }
                    else if (this.device.IOVoltage == 1.8)
                    {
                        this.comboBox_iovoltage.SelectedIndex = 2;
                    }
                }
                // The FPGA image folder comes from the IXNEBEX install path in the registry; if the
                // value is absent the empty default makes the path relative to the working
                // directory.
                string path = (string) Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DortaTor\\IXNEBEX\\", "Path", "");
                // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so only
                // this no-reload download runs during a refresh.
                if (this.comboBox_iovoltage.SelectedIndex == 0)
                {
                    this.device.DownloadConfigurationNoReload(path + "\\FPGA Configurations\\evalc_ad9963_33.bin");
                }
                else if (this.comboBox_iovoltage.SelectedIndex == 1)
                {
                    this.device.DownloadConfigurationNoReload(path + "\\FPGA Configurations\\evalc_ad9963_25.bin");
                }
                else if (this.comboBox_iovoltage.SelectedIndex == 2)
                {
                    this.device.DownloadConfigurationNoReload(path + "\\FPGA Configurations\\evalc_ad9963_18.bin");
                }
                // The data rate index doubles as the device value: 0 is SDR and 1 is DDR.
                this.comboBox_dataRate.SelectedIndex = this.device.Rx.ReceiveDataRate;
                // NumericUpDown throws if the device reports a count outside 256..65536. In the
                // constructor that lands in its catch, but from the refresh button nothing catches
                // it.
                this.numericUpDown_numSamples.Value = (decimal) this.device.Rx.NumberOfSamples;
                this.numericUpDown_RxClockDelay.Value = (decimal) this.device.Rx.ReceiveClockDelay;
                this.ledUSB.Value = true;
            }
            else
            {
                // Without a device the LED shows its false color, and the handlers stop writing to
                // hardware.
                this.device = null;
                this.ledUSB.Value = false;
            }
        }

        /// <summary>
        /// An index at or past the number of outputs returns a fresh WireData instead of throwing.
        /// </summary>
        public override WireData GetOutputData(int Index)
        {
            if (Index < this._output_samples.Length)
            {
                return this._output_samples[Index];
            }
            return new WireData();
        }

        /// <summary>
        /// Clears the outputs first, so a failed capture leaves none. With no device it returns
        /// false without setting a status message.
        /// </summary>
        public override bool ProcessData()
        {
            bool success = false;
            try
            {
                this._output_samples = new WireData[0];
                if (this.device != null)
                {
                    StatusMessage previous = base.StatusNotify.SetMessage(new StatusMessage("Capturing DPGI/O data...", StatusConstants.Busy));
                    int[] raw = this.device.Rx.Receive();
                    // Samples arrive interleaved as A,B,A,B; each output gets half the raw length.
                    // For an odd length the integer division drops one slot, so the loop reads
                    // raw[i + 1] past the end on the last pair and the catch-all reports the
                    // error.
                    double[] channelA = new double[raw.Length / 2];
                    double[] channelB = new double[raw.Length / 2];
                    // Even indexes go to A and odd ones to B. For example, 8 raw values give 4
                    // samples per channel: raw[0], raw[2], raw[4] and raw[6] go to A.
                    for (int i = 0; i < raw.Length; i += 2)
                    {
                        // The ushort cast keeps the low 16 bits before ShiftBits drops the bottom
                        // four.
                        channelA[i / 2] = this.ShiftBits((ushort) raw[i]);
                        channelB[i / 2] = this.ShiftBits((ushort) raw[i + 1]);
                    }
                    WD_Samples outputA = new WD_WaveformReal();
                    WD_Samples outputB = new WD_WaveformReal();
                    outputA.InitData(channelA);
                    outputB.InitData(channelB);
                    // In auto mode SDR halves the data clock and DDR uses it directly. For
                    // example, a 200 MHz clock in SDR gives _fs = 100e6.
                    if (this.checkBox_clockFreqAuto.Checked)
                    {
                        if (object.Equals(this.comboBox_dataRate.SelectedItem, "SDR"))
                        {
                            this._fs = this.device.Rx.DataClockFrequency / 2.0;
                        }
                        else
                        {
                            this._fs = this.device.Rx.DataClockFrequency;
                        }
                    }
                    outputA.set_SampleFreq(Constants.FreqUnits.Hz, this.SampleFrequency);
                    outputB.set_SampleFreq(Constants.FreqUnits.Hz, this.SampleFrequency);
                    this._output_samples = new WireData[] { outputA, outputB };
                    // The previous status is restored only on success; after an exception the error
                    // message stays up.
                    base.StatusNotify.SetMessage(previous);
                    success = true;
                }
            }
            catch (SignalException exception)
            {
                base.StatusNotify.SetMessage(new StatusMessage("DPGI/O Data Capture: " + exception.Message, StatusConstants.Error));
            }
            catch (Exception exception)
            {
                base.StatusNotify.SetMessage(new StatusMessage("DPGI/O Data Capture: " + exception.Message, StatusConstants.Error));
            }
            return success;
        }

        /// <summary>
        /// WHEN_ALARM passes the given WireData through. Other modes copy frequency and data into a
        /// new histogram, complex or real container, chosen by mode and signal format. Both paths
        /// suppress the data-changed event and mark the data ready.
        /// </summary>
        private WireData _GetNewData(OperationModeID mode, object signal_data)
        {
            if (mode == OperationModeID.WHEN_ALARM)
            {
                WireData data = (WireData)signal_data;
                data.ThrowDataChangedEvent = false;
                data.SetDataReady(true);
                return data;
            }
            WD_Samples samples = null;
            ISignalData signal = (ISignalData)signal_data;
            if (mode == OperationModeID.HISTOGRAM)
            {
                samples = new WD_Histogram();
            }
            else if (signal.Format == SignalFormat.COMPLEX_BB)
            {
                samples = new WD_WaveformComplex();
            }
            else
            {
                samples = new WD_WaveformReal();
            }
            samples.set_SampleFreq(Constants.FreqUnits.Hz, signal.SampleFrequency);
            samples.InitData(signal.Data);
            samples.ThrowDataChangedEvent = false;
            samples.SetDataReady(true);
            return samples;
        }

        /// <summary>
        /// Enables nodes 0 and 1 and disables any beyond them. With the node count fixed at two,
        /// both are enabled, and Refresh then repaints the block.
        /// </summary>
        private void _SetOutputEnables()
        {
            for (int i = 0; i <= (base.pnlOutput.NodeCount - 1); i++)
            {
                base.pnlOutput.Node(i).Enabled = i < 2;
            }
            base.Refresh();
        }

        /// <summary>
        /// Drops the low four bits of each raw word. For example, 0xFFF0 becomes 0x0FFF (4095), so
        /// results range from 0 to 4095.
        /// </summary>
        private ushort ShiftBits(ushort data)
        {
            int shifted = data >> 4;
            return (ushort) shifted;
        }

        /// <summary>
        /// Position 1 matches _ToolButtons.USB_Refresh. The cast throws if the sender is not a
        /// FlatBarButton.
        /// </summary>
        private void ToolButton_Click(object sender, EventArgs e)
        {
            if (this.fbTop.Items.IndexOf((FlatBarButton)sender) == 1)
            {
                this.RefreshUSB();
            }
        }

        /// <summary>
        /// The rectangle is one pixel smaller than the client area so the right and bottom edges of
        /// the 4-pixel rounded border stay visible. The path is disposed after drawing.
        /// </summary>
        private void fbTop_Paint(object sender, PaintEventArgs e)
        {
            GraphicsPath path = CustomDrawing.Routines.GetRoundedRectangle(new Rectangle(0, 0, this.fbTop.ClientSize.Width - 1, this.fbTop.ClientSize.Height - 1), 4);
            e.Graphics.CompositingQuality = CompositingQuality.HighQuality;
            e.Graphics.DrawPath(Pens.DarkGray, path);
            path.Dispose();
        }

        /// <summary>
        /// Disposes the settings form and clears the reference.
        /// </summary>
        private void _frm_settings_Closed(object sender, EventArgs e)
        {
            this._frm_settings.Dispose();
            this._frm_settings = null;
        }

        /// <summary>
        /// Forwards a settings change as a data change so downstream blocks are notified.
        /// </summary>
        private void _op_mode_SettingsChanged(object sender, EventArgs e)
        {
            base.NotifyDataChange();
        }

        /// <summary>
        /// Adds nothing to the base handling, so control values such as the sample count are not
        /// saved or loaded here.
        /// </summary>
        protected override bool OnLoadConfig(XmlDocument xmlConfig, XmlElement xmlElem)
        {
            return base.OnLoadConfig(xmlConfig, xmlElem);
        }

        protected override bool OnSaveConfig(XmlDocument xmlConfig, XmlElement xmlElem)
        {
            return base.OnSaveConfig(xmlConfig, xmlElem);
        }

        protected override void NotifyRemove()
        {
        }

        protected override void OnNodeAdd(object Sender, NodeEventArgs e)
        {
            if (this._loaded && (Sender == base.pnlOutput))
            {
                this._SetOutputEnables();
            }
            base.OnNodeAdd(Sender, e);
        }

        private void SB_ADCCapture_Load(object sender, EventArgs e)
        {
        }

        private void comboBox_dataRate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.device != null)
            {
                // Also runs during RefreshUSB, writing the value just read back to the device.
                this.device.Rx.ReceiveDataRate = this.comboBox_dataRate.SelectedIndex;
            }
        }

        private void numericUpDown_bufferSize_ValueChanged(object sender, EventArgs e)
        {
            if (this.device != null)
            {
                // The control has no decimal places, so the cast to int is exact.
                this.device.Rx.NumberOfSamples = (int) this.numericUpDown_numSamples.Value;
            }
        }

        private void button_refresh_Click(object sender, EventArgs e)
        {
            this.RefreshUSB();
        }

        private void numericUpDown_RxClockDelay_ValueChanged(object sender, EventArgs e)
        {
            if (this.device != null)
            {
                this.device.Rx.ReceiveClockDelay = (int) this.numericUpDown_RxClockDelay.Value;
            }
        }

        private void pnlHeader_Paint(object sender, PaintEventArgs e)
        {
        }

        private void comboBox_iovoltage_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Fires only on a user selection, and uses the full DownloadConfiguration rather than the
        /// no-reload variant used in RefreshUSB. The image path is built the same way.
        /// </summary>
        private void comboBox_iovoltage_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (this.device == null)
            {
                return;
            }
            string path = (string) Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DortaTor\\IXNEBEX\\", "Path", "");
            if (this.comboBox_iovoltage.SelectedIndex == 0)
            {
                this.device.DownloadConfiguration(path + "\\FPGA Configurations\\evalc_ad9963_33.bin");
            }
            else if (this.comboBox_iovoltage.SelectedIndex == 1)
            {
                this.device.DownloadConfiguration(path + "\\FPGA Configurations\\evalc_ad9963_25.bin");
            }
            else if (this.comboBox_iovoltage.SelectedIndex == 2)
            {
                this.device.DownloadConfiguration(path + "\\FPGA Configurations\\evalc_ad9963_18.bin");
            }
        }

        /// <summary>
        /// Shows the data clock in MHz once a second while auto is on. SDR divides by 2e6 and DDR
        /// by 1e6, matching the halving in ProcessData; for example, 250e6 in DDR shows 250. Any
        /// exception, such as a value above the 5000 maximum, is swallowed.
        /// </summary>
        private void timer_clockFreq_Tick(object sender, EventArgs e)
        {
            try
            {
                if ((this.device != null) && this.checkBox_clockFreqAuto.Checked)
                {
                    if (object.Equals(this.comboBox_dataRate.SelectedItem, "SDR"))
                    {
                        // Setting Value raises ValueChanged, so _fs follows each polled clock
                        // reading.
                        this.numericUpDown_clockFreq.Value = ((decimal) this.device.Rx.DataClockFrequency) / 2000000M;
                    }
                    else
                    {
                        this.numericUpDown_clockFreq.Value = ((decimal) this.device.Rx.DataClockFrequency) / 1000000M;
                    }
                }
            }
            catch
            {
            }
        }

        private void checkBox_clockFreqAuto_CheckedChanged(object sender, EventArgs e)
        {
            // Manual entry is possible only while auto is off.
            this.numericUpDown_clockFreq.ReadOnly = this.checkBox_clockFreqAuto.Checked;
        }

        private void numericUpDown_clockFreq_ValueChanged(object sender, EventArgs e)
        {
            // Converts MHz to Hz: 100 becomes 1e8. Timer updates reach this as well.
            this._fs = ((double) this.numericUpDown_clockFreq.Value) * 1000000.0;
        }

        private void numericUpDown_clockFreq_Leave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// ToolButton_Click compares against the literal position 1 rather than this enum.
        /// </summary>
        private enum _ToolButtons
        {
            Settings,
            USB_Refresh
        }

        public bool AutoFPGAControl
        {
            [Scriptable(Description="Gets whether the HSC-ADC-EVALC FPGA is auto-controlled", Name="AutoFPGAControl")]
            get
            {
                return this._fpga_control;
            }
            [Scriptable(Description="Sets whether the HSC-ADC-EVALC FPGA is auto-controlled")]
            set
            {
                this._fpga_control = value;
            }
        }

        public int HistBufferSize
        {
            [Scriptable(Name="GetHistBufferSize", Description="Gets the histogram buffer size.")]
            get
            {
                return this._hist.BufferSize;
            }
            [Scriptable(Name="SetHistBufferSize", Description="Sets the histogram buffer size.")]
            set
            {
                // Delegates to the histogram object; the same holds for HistSize below.
                this._hist.BufferSize = value;
            }
        }

        public int HistSize
        {
            [Scriptable(Name="GetHistSize", Description="Gets the histogram size.")]
            get
            {
                return this._hist.HistogramSize;
            }
            [Scriptable(Name="SetHistSize", Description="Sets the histogram size.")]
            set
            {
                this._hist.HistogramSize = value;
            }
        }

        public IScriptable[] ScriptItems
        {
            get
            {
                // Returns a new empty array on each call, so the block exposes no child
                // scriptables.
                return new IScriptable[0];
            }
        }

        public double SampleFrequency
        {
            [Scriptable(Description="Gets the ADC sampling frequency (Hz)", Name="SampleFrequency")]
            get
            {
                return this._fs;
            }
            // Converts to MHz and updates the control only when the value differs, avoiding a
            // redundant ValueChanged. That event then recomputes _fs from the decimal. Values
            // above 5000 MHz or below zero make the control throw.
            [Scriptable(Description="Sets the ADC sampling frequency (Hz)")]
            set
            {
                this._fs = value;
                if (this.numericUpDown_clockFreq.Value != ((decimal) (this._fs / 1000000.0)))
                {
                    this.numericUpDown_clockFreq.Value = (decimal) (this._fs / 1000000.0);
                }
            }
        }

        public override Color GetOutputDataColor(int Index)
        {
            // This and the two accessors below go through GetOutputData, so an out-of-range index
            // reports the values of a default WireData.
            return this.GetOutputData(Index).WireColor;
        }

        public override bool GetOutputDataReady(int Index)
        {
            return this.GetOutputData(Index).DataReady;
        }

        public override Type GetOutputDataType(int Index)
        {
            return this.GetOutputData(Index).GetType();
        }

        [CLSCompliant(false)]
        protected override ISettingsProvider GetOutputSettingsProvider(int Index)
        {
            // Returns null for every output, so no per-output settings are offered.
            return null;
        }

    }
}
