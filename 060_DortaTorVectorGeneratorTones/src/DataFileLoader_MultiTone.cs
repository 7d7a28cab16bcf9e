using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DortaTor.Vector.Common;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

namespace DortaTor.Vector.Generator.Tones
{
    /// <summary>
    /// Panel of a multi-tone in the DataFileLoader: the shared clock, record length, resolution and
    /// amplitude, the list of tones (each with its desired and actual frequency), and the summed
    /// vector (I, or I and Q when complex). Saved as a MultiTone element with one Tone per tone.
    /// </summary>
    public class DataFileLoader_MultiTone : VectorGeneratorControl
    {
        private readonly MultiTone multiTone;
        private readonly IVectorGeneratorParent parent;
        private readonly DataGenerated vectorI = new DataGenerated { DisplayName = "Multi-Tone" };
        private readonly DataGenerated vectorQ = new DataGenerated { DisplayName = "Multi-Tone" };
        private readonly balloonPopup popup = new balloonPopup { IsBalloon = true, ToolTipTitle = "Tone refused" };
        private bool loading;

        private Label label_displayIndex;
        private Label label_resolution;
        private Label label_status;
        private NumericEdit numericEdit_sampleRate;
        private NumericEdit numericEdit_samples;
        private NumericEdit numericEdit_resolution;
        private NumericEdit numericEdit_overall;
        private NumericEdit numericEdit_offset;
        private NumericEdit numericEdit_frequency;
        private NumericEdit numericEdit_amplitude;
        private NumericEdit numericEdit_phase;
        private CheckBox checkBox_unsigned;
        private CheckBox checkBox_allowEven;
        private CheckBox checkBox_complex;
        private ListBox listBox_tones;
        private Button button_add;
        private Button button_remove;

        public DataFileLoader_MultiTone(MultiTone multiTone, IVectorGeneratorParent parent)
        {
            this.multiTone = multiTone;
            this.parent = parent;
            InitializeComponent();

            vectorI.DataNeeded += multiTone.GenerateI;
            vectorQ.DataNeeded += multiTone.GenerateQ;
            foreach (DataGenerated v in new[] { vectorI, vectorQ })
            {
                v.CountUpdateRequested += s => ((DataGenerated)s).SetCount(multiTone.RecordLength);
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
            Size = new Size(900, 160);

            label_displayIndex = new Label { Location = new Point(3, 3), AutoSize = true, Font = new Font(Font, FontStyle.Bold), Cursor = Cursors.Hand };
            label_displayIndex.MouseClick += (s, e) => parent?.ControlClicked(this, ModifierKeys);
            var label_name = new Label { Location = new Point(40, 3), AutoSize = true, Text = "Multi-Tone" };
            label_name.MouseClick += (s, e) => parent?.ControlClicked(this, ModifierKeys);
            Controls.Add(label_displayIndex);
            Controls.Add(label_name);

            numericEdit_sampleRate = AddEdit("Sample Rate", 0, 26, 100e6, NumericFormatMode.CreateEngineeringMode("S6'Hz'", true));
            numericEdit_samples = AddEdit("Samples", 0, 52, 4096, NumericFormatMode.CreateGenericMode("F0"));
            numericEdit_overall = AddEdit("Amplitude", 0, 78, 0, NumericFormatMode.CreateGenericMode("0.0## 'dB'"));
            numericEdit_offset = AddEdit("Offset", 0, 104, 0, NumericFormatMode.CreateSimpleDoubleMode());
            numericEdit_resolution = AddEdit("Resolution", 1, 26, 16, NumericFormatMode.CreateGenericMode("0 'bits'"));
            label_resolution = (Label)Controls[Controls.Count - 2];
            numericEdit_sampleRate.Range = new Range(double.Epsilon, double.MaxValue);
            numericEdit_samples.Range = new Range(1, int.MaxValue);
            numericEdit_resolution.Range = new Range(0, 32);
            ShowResolutionControl = false;
            checkBox_unsigned = AddCheck("Unsigned", 1, 52);
            checkBox_allowEven = AddCheck("Allow even cycles", 1, 78);
            checkBox_complex = AddCheck("Complex (I/Q)", 1, 104);

            listBox_tones = new ListBox { Location = new Point(370, 26), Size = new Size(330, 100), HorizontalScrollbar = true };
            listBox_tones.SelectedIndexChanged += (s, e) => button_remove.Enabled = listBox_tones.SelectedIndex >= 0;
            Controls.Add(listBox_tones);
            numericEdit_frequency = AddToneEdit("Frequency", 26, 10e6, NumericFormatMode.CreateEngineeringMode("S6'Hz'", true));
            numericEdit_amplitude = AddToneEdit("Amplitude", 52, 0, NumericFormatMode.CreateGenericMode("0.0## 'dB'"));
            numericEdit_phase = AddToneEdit("Phase", 78, 0, NumericFormatMode.CreateGenericMode("0.0 '°'"));
            button_add = new Button { Text = "Add Tone", Location = new Point(710, 104), Size = new Size(85, 23) };
            button_add.Click += (s, e) => AddTone(numericEdit_frequency.Value, numericEdit_amplitude.Value, numericEdit_phase.Value);
            button_remove = new Button { Text = "Remove", Location = new Point(800, 104), Size = new Size(85, 23), Enabled = false };
            button_remove.Click += (s, e) => RemoveSelectedTone();
            Controls.Add(button_add);
            Controls.Add(button_remove);

            label_status = new Label { Location = new Point(6, 134), AutoSize = true };
            Controls.Add(label_status);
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

        private NumericEdit AddToneEdit(string text, int y, double value, NumericFormatMode format)
        {
            Controls.Add(new Label { Text = text + ":", Location = new Point(710, y + 3), Size = new Size(70, 16) });
            var edit = new NumericEdit { Location = new Point(780, y), Size = new Size(105, 20), FormatMode = format, Value = value };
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

        /// <summary>
        /// Adds a tone of the given frequency (Hz), amplitude (dB) and phase (degrees); a tone
        /// that cannot be made at the sample rate is reported.
        /// </summary>
        public void AddTone(double frequency, double amplitude, double phase)
        {
            OneTone tone = multiTone.AddTone(frequency, amplitude, phase);
            listBox_tones.Items.Add(tone);
            if (!tone.Valid && IsHandleCreated)
                popup.Show(tone.CalculatedDetailsString, listBox_tones, 0, listBox_tones.Height, 3000);
            ParameterChanged();
        }

        private void RemoveSelectedTone()
        {
            foreach (OneTone tone in listBox_tones.SelectedItems.Cast<OneTone>().ToList())
            {
                multiTone.RemoveTone(tone);
                listBox_tones.Items.Remove(tone);
            }
            ParameterChanged();
        }

        private void ParameterChanged()
        {
            if (loading)
                return;
            ApplyParameters();
            parent?.RefreshLoadedFiles();
        }

        private void ApplyParameters()
        {
            multiTone.DACResolution = (int)numericEdit_resolution.Value;
            multiTone.ClockFrequency = numericEdit_sampleRate.Value;
            multiTone.RecordLength = (int)numericEdit_samples.Value;
            multiTone.AllowEvenSignals = checkBox_allowEven.Checked;
            multiTone.OverallAmplitude = numericEdit_overall.Value;
            multiTone.Unsigned = checkBox_unsigned.Checked;
            multiTone.Offset = numericEdit_offset.Value;

            foreach (DataGenerated v in new[] { vectorI, vectorQ })
            {
                v.SampleRate = multiTone.ClockFrequency;
                v.Resolution = multiTone.DACResolution;
            }
            vectorI.SubIndex = checkBox_complex.Checked ? "I" : string.Empty;
            vectorQ.SubIndex = "Q";

            // The tone texts follow the shared settings.
            for (int i = 0; i < listBox_tones.Items.Count; i++)
                listBox_tones.Items[i] = listBox_tones.Items[i];

            OneTone refused = multiTone.Tones.FirstOrDefault(t => !t.Valid || t.NumberOfCycles <= 0);
            label_status.ForeColor = refused == null && multiTone.Tones.Count > 0 ? SystemColors.ControlText : Color.Red;
            label_status.Text = multiTone.Tones.Count == 0 ? "Add a tone"
                : refused != null ? refused.DesiredDetailsString + ": " + refused.CalculatedDetailsString
                : multiTone.Tones.Count + " tones";
        }

        /// <summary>
        /// The status line: the number of tones, or the first tone that cannot be made and why.
        /// </summary>
        public string Status => label_status.Text;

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
            xml.WriteStartElement("MultiTone");
            Write(xml, "SampleRate", numericEdit_sampleRate.Value);
            Write(xml, "Samples", numericEdit_samples.Value);
            Write(xml, "Resolution", numericEdit_resolution.Value);
            Write(xml, "Amplitude", numericEdit_overall.Value);
            Write(xml, "Offset", numericEdit_offset.Value);
            xml.WriteAttributeString("Unsigned", XmlConvert.ToString(checkBox_unsigned.Checked));
            xml.WriteAttributeString("AllowEvenCycles", XmlConvert.ToString(checkBox_allowEven.Checked));
            xml.WriteAttributeString("Complex", XmlConvert.ToString(checkBox_complex.Checked));
            foreach (OneTone tone in multiTone.Tones)
            {
                xml.WriteStartElement("Tone");
                Write(xml, "Frequency", tone.Frequency);
                Write(xml, "Amplitude", tone.Amplitude);
                Write(xml, "Phase", tone.Phase);
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
        }

        public override void LoadXMLConfig(XmlReader xml)
        {
            xml.MoveToContent();
            loading = true;
            try
            {
                Read(xml, "SampleRate", numericEdit_sampleRate);
                Read(xml, "Samples", numericEdit_samples);
                Read(xml, "Resolution", numericEdit_resolution);
                Read(xml, "Amplitude", numericEdit_overall);
                Read(xml, "Offset", numericEdit_offset);
                checkBox_unsigned.Checked = xml.GetAttribute("Unsigned") == "true";
                checkBox_allowEven.Checked = xml.GetAttribute("AllowEvenCycles") == "true";
                checkBox_complex.Checked = xml.GetAttribute("Complex") == "true";
                ApplyParameters();
                while (xml.Read())
                {
                    if (xml.NodeType == XmlNodeType.Element && xml.Name == "Tone")
                        AddTone(Number(xml, "Frequency"), Number(xml, "Amplitude"), Number(xml, "Phase"));
                }
            }
            finally
            {
                loading = false;
            }
            ParameterChanged();
        }

        private static double Number(XmlReader xml, string name)
        {
            string value = xml.GetAttribute(name);
            return value == null ? 0 : double.Parse(value, CultureInfo.InvariantCulture);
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
