using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using DortaTor.Vector.Common;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

namespace DortaTor.Vector.Generator.Tones
{
    /// <summary>
    /// Panel of one basic function generator (single tone, square, sawtooth or triangle) in the
    /// DataFileLoader: its parameters, the frequency it actually makes, and its vector (I, or I and
    /// Q when complex). The configuration element is the generator's name without spaces.
    /// </summary>
    public class DataFileLoader_SingleTone : VectorGeneratorControl
    {
        private readonly IBasicFunctionGenerator generator;
        private readonly IVectorGeneratorParent parent;
        private readonly DataGenerated vectorI = new DataGenerated();
        private readonly DataGenerated vectorQ = new DataGenerated();
        private readonly balloonPopup popup = new balloonPopup { IsBalloon = true, ToolTipTitle = "Value refused" };
        private bool loading;

        private Label label_displayIndex;
        private Label label_name;
        private Label label_actual;
        private Label label_resolution;
        private NumericEdit numericEdit_frequency;
        private NumericEdit numericEdit_amplitude;
        private NumericEdit numericEdit_phase;
        private NumericEdit numericEdit_offset;
        private NumericEdit numericEdit_sampleRate;
        private NumericEdit numericEdit_samples;
        private NumericEdit numericEdit_resolution;
        private CheckBox checkBox_unsigned;
        private CheckBox checkBox_allowEven;
        private CheckBox checkBox_complex;

        internal DataFileLoader_SingleTone(IBasicFunctionGenerator generator, IVectorGeneratorParent parent)
        {
            this.generator = generator;
            this.parent = parent;
            InitializeComponent();

            vectorI.DataNeeded += generator.GenerateI;
            vectorQ.DataNeeded += generator.GenerateQ;
            foreach (DataGenerated v in new[] { vectorI, vectorQ })
            {
                v.DisplayName = generator.Name;
                v.CountUpdateRequested += s => ((DataGenerated)s).SetCount(generator.NumberOfSamples);
                // A board that needs another number format or resolution sets it on the vector.
                v.NumberFormatChanged += s => checkBox_unsigned.Checked = s.NumberFormat == DataVectorNumberFormat.Unsigned;
                v.ResolutionChanged += s => { if (numericEdit_resolution.Value != s.Resolution) numericEdit_resolution.Value = s.Resolution; };
            }
            ApplyParameters();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            BackColor = SystemColors.Window;
            BorderStyle = BorderStyle.FixedSingle;
            Size = new Size(900, 104);

            label_displayIndex = new Label { Location = new Point(3, 3), AutoSize = true, Font = new Font(Font, FontStyle.Bold), Cursor = Cursors.Hand };
            label_displayIndex.MouseClick += (s, e) => parent?.ControlClicked(this, ModifierKeys);
            label_name = new Label { Location = new Point(40, 3), AutoSize = true, Text = generator.Name };
            label_name.MouseClick += (s, e) => parent?.ControlClicked(this, ModifierKeys);
            Controls.Add(label_displayIndex);
            Controls.Add(label_name);

            numericEdit_frequency = AddEdit("Frequency", 0, 26, 1e6, NumericFormatMode.CreateEngineeringMode("S6'Hz'", true));
            numericEdit_amplitude = AddEdit("Amplitude", 1, 26, 0, NumericFormatMode.CreateGenericMode("0.0## 'dB'"));
            numericEdit_phase = AddEdit("Phase", 2, 26, 0, NumericFormatMode.CreateGenericMode("0.0 '°'"));
            numericEdit_offset = AddEdit("Offset", 3, 26, 0, NumericFormatMode.CreateSimpleDoubleMode());
            numericEdit_sampleRate = AddEdit("Sample Rate", 0, 52, 100e6, NumericFormatMode.CreateEngineeringMode("S6'Hz'", true));
            numericEdit_samples = AddEdit("Samples", 1, 52, 4096, NumericFormatMode.CreateGenericMode("F0"));
            numericEdit_resolution = AddEdit("Resolution", 2, 52, 16, NumericFormatMode.CreateGenericMode("0 'bits'"));
            label_resolution = (Label)Controls[Controls.Count - 2];
            numericEdit_sampleRate.Range = new Range(double.Epsilon, double.MaxValue);
            numericEdit_samples.Range = new Range(1, int.MaxValue);
            numericEdit_resolution.Range = new Range(1, 32);
            ShowResolutionControl = false;

            checkBox_unsigned = AddCheck("Unsigned", 3, 52);
            checkBox_allowEven = AddCheck("Allow even cycles", 4, 26);
            checkBox_complex = AddCheck("Complex (I/Q)", 4, 52);

            label_actual = new Label { Location = new Point(6, 80), AutoSize = true };
            Controls.Add(label_actual);
            ResumeLayout(false);
        }

        private NumericEdit AddEdit(string text, int column, int y, double value, NumericFormatMode format)
        {
            Controls.Add(new Label { Text = text + ":", Location = new Point(6 + column * 180, y + 3), Size = new Size(78, 16) });
            var edit = new NumericEdit { Location = new Point(84 + column * 180, y), Size = new Size(92, 20), FormatMode = format, Value = value };
            edit.AfterChangeValue += (s, e) => ParameterChanged();
            Controls.Add(edit);
            return edit;
        }

        private CheckBox AddCheck(string text, int column, int y)
        {
            var check = new CheckBox { Text = text, Location = new Point(6 + column * 180, y), AutoSize = true };
            check.CheckedChanged += (s, e) => ParameterChanged();
            Controls.Add(check);
            return check;
        }

        private void ParameterChanged()
        {
            if (loading || generator == null)
                return;
            ApplyParameters();
            parent?.RefreshLoadedFiles();
        }

        /// <summary>
        /// Hands the values of the panel to the generator and shows the frequency it makes; a
        /// frequency above half the sample rate is refused and reported.
        /// </summary>
        private void ApplyParameters()
        {
            generator.ScalingMode = ScalingMode.Resolution;
            generator.Resolution = (int)numericEdit_resolution.Value;
            generator.Unsigned = checkBox_unsigned.Checked;
            generator.SampleRate = numericEdit_sampleRate.Value;
            generator.NumberOfSamples = (int)numericEdit_samples.Value;
            generator.AllowEvenNumberOfCycles = checkBox_allowEven.Checked;
            generator.DesiredFrequency = numericEdit_frequency.Value;
            generator.Amplitude = numericEdit_amplitude.Value;
            generator.RelativePhase = numericEdit_phase.Value;
            generator.Offset = numericEdit_offset.Value;

            foreach (DataGenerated v in new[] { vectorI, vectorQ })
            {
                v.SampleRate = generator.SampleRate;
                v.Resolution = generator.Resolution;
            }
            vectorI.SubIndex = checkBox_complex.Checked ? "I" : string.Empty;
            vectorQ.SubIndex = "Q";

            var hz = new FormatString(FormatStringMode.Engineering, "S'Hz'");
            if (Math.Abs(generator.DesiredFrequency) > generator.SampleRate / 2.0)
            {
                label_actual.ForeColor = Color.Red;
                label_actual.Text = "Sample Rate should be ≥ " + hz.FormatDouble(Math.Abs(generator.DesiredFrequency) * 2.0);
                if (IsHandleCreated)
                    popup.Show(label_actual.Text, numericEdit_frequency, 0, numericEdit_frequency.Height, 3000);
            }
            else
            {
                label_actual.ForeColor = SystemColors.ControlText;
                label_actual.Text = "Actual: " + hz.FormatDouble(generator.Frequency) + ", " + generator.NumberOfCycles + " cycles";
            }
        }

        /// <summary>
        /// The status line: the frequency made, or why the values are refused.
        /// </summary>
        public string Status => label_actual.Text;

        public override IDataVector[] Vectors =>
            checkBox_complex.Checked ? new IDataVector[] { vectorI, vectorQ } : new IDataVector[] { vectorI };

        public override int DisplayIndex
        {
            get { return vectorI.DisplayIndex; }
            set
            {
                vectorI.DisplayIndex = value;
                vectorQ.DisplayIndex = value;
                label_displayIndex.Text = value.ToString();
            }
        }

        public override bool Selected
        {
            get { return BackColor.ToKnownColor() == KnownColor.ActiveCaption; }
            set { BackColor = Color.FromKnownColor(value ? KnownColor.ActiveCaption : KnownColor.Window); }
        }

        public override bool ShowResolutionControl
        {
            get { return numericEdit_resolution.Visible; }
            set { numericEdit_resolution.Visible = value; label_resolution.Visible = value; }
        }

        public override void SaveXMLConfig(XmlWriter xml)
        {
            xml.WriteStartElement(generator.Name.Replace(" ", string.Empty));
            Write(xml, "Frequency", numericEdit_frequency.Value);
            Write(xml, "Amplitude", numericEdit_amplitude.Value);
            Write(xml, "Phase", numericEdit_phase.Value);
            Write(xml, "Offset", numericEdit_offset.Value);
            Write(xml, "SampleRate", numericEdit_sampleRate.Value);
            Write(xml, "Samples", numericEdit_samples.Value);
            Write(xml, "Resolution", numericEdit_resolution.Value);
            xml.WriteAttributeString("Unsigned", XmlConvert.ToString(checkBox_unsigned.Checked));
            xml.WriteAttributeString("AllowEvenCycles", XmlConvert.ToString(checkBox_allowEven.Checked));
            xml.WriteAttributeString("Complex", XmlConvert.ToString(checkBox_complex.Checked));
            xml.WriteEndElement();
        }

        public override void LoadXMLConfig(XmlReader xml)
        {
            xml.MoveToContent();
            loading = true;
            try
            {
                Read(xml, "Frequency", numericEdit_frequency);
                Read(xml, "Amplitude", numericEdit_amplitude);
                Read(xml, "Phase", numericEdit_phase);
                Read(xml, "Offset", numericEdit_offset);
                Read(xml, "SampleRate", numericEdit_sampleRate);
                Read(xml, "Samples", numericEdit_samples);
                Read(xml, "Resolution", numericEdit_resolution);
                checkBox_unsigned.Checked = xml.GetAttribute("Unsigned") == "true";
                checkBox_allowEven.Checked = xml.GetAttribute("AllowEvenCycles") == "true";
                checkBox_complex.Checked = xml.GetAttribute("Complex") == "true";
            }
            finally
            {
                loading = false;
            }
            ParameterChanged();
        }

        private static void Write(XmlWriter xml, string name, double value)
        {
            xml.WriteAttributeString(name, value.ToString("R", CultureInfo.InvariantCulture));
        }

        private static void Read(XmlReader xml, string name, NumericEdit edit)
        {
            string value = xml.GetAttribute(name);
            if (value != null)
                edit.Value = double.Parse(value, CultureInfo.InvariantCulture);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                popup.Dispose();
            base.Dispose(disposing);
        }
    }
}
