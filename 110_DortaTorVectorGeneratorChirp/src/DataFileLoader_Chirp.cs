/*
 * Builds the chirp panel's edits and writes their values into the Chirp generator it is given. The
 * base panel receives the generator's GenerateI and GenerateQ and a live read of its sample count,
 * so the vectors it produces always reflect the generator as ApplyParameters last left it. The
 * constructor fills the generator once from the panel's default values. ApplyParameters then
 * pushes every value in a fixed order, sets the vectors, and reports in the status line whether
 * the sweep fits under half the sample rate.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DortaTor.Vector.Common;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

namespace DortaTor.Vector.Generator.Chirp
{
    /// <summary>
    /// Panel of a chirp in the DataFileLoader: its start and stop frequencies and the other
    /// parameters, and its vector (I, or I and Q when complex). Saved as a Chirp element.
    /// </summary>
    public class DataFileLoader_Chirp : VectorGeneratorPanel
    {
        /// <summary>
        /// The same object whose GenerateI and GenerateQ the base panel holds, so writing
        /// parameters here changes what those delegates produce.
        /// </summary>
        private readonly Chirp generator;

        private NumericEdit numericEdit_startFrequency;
        private NumericEdit numericEdit_stopFrequency;
        private NumericEdit numericEdit_amplitude;
        private NumericEdit numericEdit_phase;
        private NumericEdit numericEdit_offset;
        private CheckBox checkBox_allowEven;

        public DataFileLoader_Chirp(Chirp generator, IVectorGeneratorParent parent)
            : base("Chirp", "Chirp", parent, new balloonPopup { IsBalloon = true, ToolTipTitle = "Value refused" }, 104,
                  generator.GenerateI, generator.GenerateQ, () => generator.NumberOfSamples)
        {
            this.generator = generator;
            InitializeComponent();
            // This runs after InitializeComponent because ApplyParameters reads every edit and
            // check box, and those only exist once they have been added.
            ApplyParameters();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            numericEdit_startFrequency = AddEdit("Start", 0, 26, 1e6, NumericFormatMode.CreateEngineeringMode("S6'Hz'", true), "StartFrequency");
            numericEdit_stopFrequency = AddEdit("Stop", 1, 26, 10e6, NumericFormatMode.CreateEngineeringMode("S6'Hz'", true), "StopFrequency");
            numericEdit_amplitude = AddEdit("Amplitude", 2, 26, 0, NumericFormatMode.CreateGenericMode("0.0## 'dB'"));
            numericEdit_offset = AddEdit("Offset", 3, 26, 0, NumericFormatMode.CreateSimpleDoubleMode());
            numericEdit_phase = AddEdit("Phase", 4, 26, 0, NumericFormatMode.CreateGenericMode("0.0 '°'"));
            AddSampling(new Point(0, 52), new Point(1, 52), new Point(2, 52), new Point(3, 52));
            checkBox_allowEven = AddCheck("Allow even cycles", "AllowEvenCycles", 4, 52);
            checkBox_complex = AddCheck("Complex (I/Q)", "Complex", 3, 78);
            ResumeLayout(false);
        }

        /// <summary>
        /// Hands the values of the panel to the generator; a start or stop frequency above half the
        /// sample rate is refused and reported.
        /// </summary>
        protected override void ApplyParameters()
        {
            // Resolution scaling is set first, ahead of the resolution, rate and count it uses.
            generator.ScalingMode = Chirp.ScalingModes.Resolution;
            generator.Resolution = (int)numericEdit_resolution.Value;
            generator.SampleRate = numericEdit_sampleRate.Value;
            generator.NumberOfSamples = (int)numericEdit_samples.Value;
            generator.AllowEvenNumberOfCycles = checkBox_allowEven.Checked;
            generator.StartFrequency = numericEdit_startFrequency.Value;
            generator.EndFrequency = numericEdit_stopFrequency.Value;
            generator.Amplitude = numericEdit_amplitude.Value;
            generator.RelativePhase = numericEdit_phase.Value;
            // The offset of unsigned data takes the amplitude of the moment, so it comes after it.
            generator.Unsigned = checkBox_unsigned.Checked;
            generator.Offset = numericEdit_offset.Value;
            // The vectors are set from the rate and resolution just written, before the frequency
            // check below runs.
            SetVectors(generator.SampleRate, generator.Resolution);

            var hz = new FormatString(FormatStringMode.Engineering, "S'Hz'");
            // Absolute values let a negative start or stop frequency be checked like a positive
            // one; the larger magnitude decides.
            double highest = Math.Max(Math.Abs(generator.StartFrequency), Math.Abs(generator.EndFrequency));
            // For example, a start of 1 MHz and a stop of 10 MHz give highest = 10e6, and a sample
            // rate of 15e6 has half 7.5e6 < 10e6, so the status asks for a sample rate of at least
            // 20 MHz.
            if (highest > generator.SampleRate / 2.0)
            {
                ShowStatus("Sample Rate should be ≥ " + hz.FormatDouble(highest * 2.0), true);
                // The refusal is shown on the stop frequency edit even when the start frequency is
                // the larger one.
                Refuse(Status, numericEdit_stopFrequency);
            }
            else
            {
                ShowStatus("Sweep: " + hz.FormatDouble(generator.StartFrequency) + " to " + hz.FormatDouble(generator.EndFrequency)
                    + " in " + generator.NumberOfSamples + " samples", false);
            }
        }
    }
}
