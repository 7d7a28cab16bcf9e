/*
 * Edits a multi-tone signal. ApplyParameters copies the panel's controls into the MultiTone,
 * resets the vector settings, refreshes the tone texts and shows a status line. Tones added from
 * the tone edits or from loaded Tone elements go through AddTone, and removed ones come from the
 * list box selection; both paths keep the list box and the MultiTone's tones in step, then call
 * ParameterChanged.
 */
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
    public class DataFileLoader_MultiTone : VectorGeneratorPanel
    {
        private readonly MultiTone multiTone;

        private NumericEdit numericEdit_overall;
        private NumericEdit numericEdit_offset;
        private NumericEdit numericEdit_frequency;
        private NumericEdit numericEdit_amplitude;
        private NumericEdit numericEdit_phase;
        private CheckBox checkBox_allowEven;
        private ListBox listBox_tones;
        private Button button_add;
        private Button button_remove;

        /// <summary>
        /// InitializeComponent must come before ApplyParameters, which reads the edits and check
        /// boxes it creates.
        /// </summary>
        public DataFileLoader_MultiTone(MultiTone multiTone, IVectorGeneratorParent parent)
            : base("Multi-Tone", "MultiTone", parent, new balloonPopup { IsBalloon = true, ToolTipTitle = "Tone refused" }, 160,
                  multiTone.GenerateI, multiTone.GenerateQ, () => multiTone.RecordLength)
        {
            this.multiTone = multiTone;
            InitializeComponent();
            ApplyParameters();
        }

        /// <summary>
        /// The remove button starts disabled, and a selection change enables it only while a tone
        /// is selected; the tone edits feed AddTone only when Add Tone is clicked.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AddSampling(new Point(0, 26), new Point(0, 52), new Point(1, 26), new Point(1, 52));
            numericEdit_overall = AddEdit("Amplitude", 0, 78, 0, NumericFormatMode.CreateGenericMode("0.0## 'dB'"));
            numericEdit_offset = AddEdit("Offset", 0, 104, 0, NumericFormatMode.CreateSimpleDoubleMode());
            checkBox_allowEven = AddCheck("Allow even cycles", "AllowEvenCycles", 1, 78);
            checkBox_complex = AddCheck("Complex (I/Q)", "Complex", 1, 104);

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
            ResumeLayout(false);
        }

        private NumericEdit AddToneEdit(string text, int y, double value, NumericFormatMode format)
        {
            Controls.Add(new Label { Text = text + ":", Location = new Point(710, y + 3), Size = new Size(70, 16) });
            var edit = new NumericEdit { Location = new Point(780, y), Size = new Size(105, 20), FormatMode = format, Value = value };
            Controls.Add(edit);
            return edit;
        }

        /// <summary>
        /// Adds a tone of the given frequency (Hz), amplitude (dB) and phase (degrees); a tone
        /// that cannot be made at the sample rate is reported.
        /// </summary>
        public void AddTone(double frequency, double amplitude, double phase)
        {
            // The MultiTone decides whether the tone can be made; the tone goes into the list box
            // even when refused, so its text still shows and it can be removed.
            OneTone tone = multiTone.AddTone(frequency, amplitude, phase);
            listBox_tones.Items.Add(tone);
            if (!tone.Valid)
                Refuse(tone.CalculatedDetailsString, listBox_tones);
            ParameterChanged();
        }

        private void RemoveSelectedTone()
        {
            // The selection is copied first, because removing an item changes SelectedItems while
            // it is being enumerated.
            foreach (OneTone tone in listBox_tones.SelectedItems.Cast<OneTone>().ToList())
            {
                multiTone.RemoveTone(tone);
                listBox_tones.Items.Remove(tone);
            }
            ParameterChanged();
        }

        protected override void ApplyParameters()
        {
            multiTone.DACResolution = (int)numericEdit_resolution.Value;
            multiTone.ClockFrequency = numericEdit_sampleRate.Value;
            multiTone.RecordLength = (int)numericEdit_samples.Value;
            multiTone.AllowEvenSignals = checkBox_allowEven.Checked;
            multiTone.OverallAmplitude = numericEdit_overall.Value;
            multiTone.Unsigned = checkBox_unsigned.Checked;
            multiTone.Offset = numericEdit_offset.Value;

            SetVectors(multiTone.ClockFrequency, multiTone.DACResolution);

            // The tone texts follow the shared settings.
            for (int i = 0; i < listBox_tones.Items.Count; i++)
                listBox_tones.Items[i] = listBox_tones.Items[i];

            // No tones gives "Add a tone"; otherwise the first tone that is refused or has no
            // positive cycle count is shown with its desired and calculated details; otherwise the
            // count, e.g. "3 tones". The flag is true in the first two cases.
            OneTone refused = multiTone.Tones.FirstOrDefault(t => !t.Valid || t.NumberOfCycles <= 0);
            ShowStatus(multiTone.Tones.Count == 0 ? "Add a tone"
                : refused != null ? refused.DesiredDetailsString + ": " + refused.CalculatedDetailsString
                : multiTone.Tones.Count + " tones", refused != null || multiTone.Tones.Count == 0);
        }

        protected override void SaveContent(XmlWriter xml)
        {
            foreach (OneTone tone in multiTone.Tones)
            {
                xml.WriteStartElement("Tone");
                Write(xml, "Frequency", tone.Frequency);
                Write(xml, "Amplitude", tone.Amplitude);
                Write(xml, "Phase", tone.Phase);
                xml.WriteEndElement();
            }
        }

        protected override void LoadContent(XmlReader xml)
        {
            // The shared settings are applied before the tones are read, so AddTone checks each
            // loaded tone against them.
            ApplyParameters();
            while (xml.Read())
            {
                // Each Tone element met from here on adds one tone; other nodes are passed over.
                if (xml.NodeType == XmlNodeType.Element && xml.Name == "Tone")
                    AddTone(Number(xml, "Frequency"), Number(xml, "Amplitude"), Number(xml, "Phase"));
            }
        }

        private static double Number(XmlReader xml, string name)
        {
            // A missing attribute reads as 0; the invariant culture reads a dot as the decimal
            // point on any locale, so "2.5E6" gives 2500000.
            string value = xml.GetAttribute(name);
            return value == null ? 0 : double.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
