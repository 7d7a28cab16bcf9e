using System;
using System.Drawing;
using System.Windows.Forms;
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
    public class DataFileLoader_SingleTone : VectorGeneratorPanel
    {
        private readonly IBasicFunctionGenerator generator;

        private NumericEdit numericEdit_frequency;
        private NumericEdit numericEdit_amplitude;
        private NumericEdit numericEdit_phase;
        private NumericEdit numericEdit_offset;
        private CheckBox checkBox_allowEven;

        internal DataFileLoader_SingleTone(IBasicFunctionGenerator generator, IVectorGeneratorParent parent)
            : base(generator.Name, generator.Name.Replace(" ", string.Empty), parent, new balloonPopup { IsBalloon = true, ToolTipTitle = "Value refused" }, 104,
                  generator.GenerateI, generator.GenerateQ, () => generator.NumberOfSamples)
        {
            this.generator = generator;
            InitializeComponent();
            ApplyParameters();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            numericEdit_frequency = AddEdit("Frequency", 0, 26, 1e6, NumericFormatMode.CreateEngineeringMode("S6'Hz'", true));
            numericEdit_amplitude = AddEdit("Amplitude", 1, 26, 0, NumericFormatMode.CreateGenericMode("0.0## 'dB'"));
            numericEdit_phase = AddEdit("Phase", 2, 26, 0, NumericFormatMode.CreateGenericMode("0.0 '°'"));
            numericEdit_offset = AddEdit("Offset", 3, 26, 0, NumericFormatMode.CreateSimpleDoubleMode());
            AddSampling(new Point(0, 52), new Point(1, 52), new Point(2, 52), new Point(3, 52));
            checkBox_allowEven = AddCheck("Allow even cycles", "AllowEvenCycles", 4, 26);
            checkBox_complex = AddCheck("Complex (I/Q)", "Complex", 4, 52);
            ResumeLayout(false);
        }

        /// <summary>
        /// Hands the values of the panel to the generator and shows the frequency it makes; a
        /// frequency above half the sample rate is refused and reported.
        /// </summary>
        protected override void ApplyParameters()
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
            SetVectors(generator.SampleRate, generator.Resolution);

            var hz = new FormatString(FormatStringMode.Engineering, "S'Hz'");
            if (Math.Abs(generator.DesiredFrequency) > generator.SampleRate / 2.0)
            {
                ShowStatus("Sample Rate should be ≥ " + hz.FormatDouble(Math.Abs(generator.DesiredFrequency) * 2.0), true);
                Refuse(Status, numericEdit_frequency);
            }
            else
            {
                ShowStatus("Actual: " + hz.FormatDouble(generator.Frequency) + ", " + generator.NumberOfCycles + " cycles", false);
            }
        }
    }
}
