using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Vector.Generator.Tones
{
    /// <summary>
    /// A multi-tone: the sum of OneTone sines that share the clock frequency, record length, DAC
    /// resolution and overall amplitude. Each tone's amplitude is divided by the number of tones,
    /// so tones at 0 dB together stay within full scale.
    /// </summary>
    public class MultiTone
    {
        private readonly List<OneTone> tones = new List<OneTone>();
        private double clockFrequency;
        private int recordLength;
        private int dacResolution = 16;
        private double overallAmplitude;
        private bool allowEvenSignals;

        /// <summary>
        /// The tones, in the order they were added.
        /// </summary>
        public IList<OneTone> Tones => tones.AsReadOnly();

        public double ClockFrequency
        {
            get { return clockFrequency; }
            set { clockFrequency = value; tones.ForEach(t => t.ClockFrequency = value); }
        }

        public int RecordLength
        {
            get { return recordLength; }
            set { recordLength = value; tones.ForEach(t => t.RecordLength = value); }
        }

        public int DACResolution
        {
            get { return dacResolution; }
            set
            {
                dacResolution = value;
                // Assigning Amplitude to itself runs the tone's Amplitude setter again, this time
                // with the new resolution already in place.
                tones.ForEach(t => { t.DACResolution = value; t.Amplitude = t.Amplitude; });
            }
        }

        public double OverallAmplitude
        {
            get { return overallAmplitude; }
            set { overallAmplitude = value; tones.ForEach(t => t.OverallAmplitude = value); }
        }

        public bool AllowEvenSignals
        {
            get { return allowEvenSignals; }
            set { allowEvenSignals = value; tones.ForEach(t => t.AllowEvenSignals = value); }
        }

        /// <summary>
        /// Unsigned data is centred at mid-code.
        /// </summary>
        public bool Unsigned { get; set; }

        public double Offset { get; set; }

        /// <summary>
        /// True when every tone can be made at the clock frequency.
        /// </summary>
        public bool Valid => tones.Count > 0 && tones.All(t => t.Valid && t.NumberOfCycles > 0);

        public OneTone AddTone(double frequency, double amplitude, double phase)
        {
            var tone = new OneTone
            {
                DACResolution = dacResolution,
                ClockFrequency = clockFrequency,
                RecordLength = recordLength,
                AllowEvenSignals = allowEvenSignals,
                Frequency = frequency,
            };
            // Phase, OverallAmplitude and Amplitude are set after the initializer, with Amplitude
            // last, so its setter runs once resolution, clock, record length and overall amplitude
            // are all set.
            tone.Phase = phase;
            tone.OverallAmplitude = overallAmplitude;
            tone.Amplitude = amplitude;
            tones.Add(tone);
            // Every tone gets the new count as its divider, not only the new one: with three
            // tones, each is divided by 3.
            RefreshDividers();
            return tone;
        }

        public void RemoveTone(OneTone tone)
        {
            tones.Remove(tone);
            RefreshDividers();
        }

        public double[] GenerateI()
        {
            return Sum(tones.Select(t => t.SignalI));
        }

        public double[] GenerateQ()
        {
            return Sum(tones.Select(t => t.SignalQ));
        }

        private double[] Sum(IEnumerable<NationalInstruments.Analysis.SignalGeneration.ISignal> signals)
        {
            double[] sum = new double[recordLength];
            // For unsigned data, mid-code is added to Offset: at 16 bits that is (65536 − 1) / 2 =
            // 32767.5. A resolution of 0 or less adds nothing.
            double offset = Offset + (Unsigned && dacResolution > 0 ? (Math.Pow(2, dacResolution) - 1) / 2.0 : 0);
            for (int i = 0; i < sum.Length; i++)
                sum[i] = offset;
            foreach (var signal in signals)
            {
                // Each signal is generated at the shared clock frequency for recordLength samples
                // and added point by point.
                double[] samples = signal.Generate(clockFrequency, recordLength);
                for (int i = 0; i < sum.Length; i++)
                    sum[i] += samples[i];
            }
            return sum;
        }

        private void RefreshDividers()
        {
            tones.ForEach(t => t.AmplitudeDivider = tones.Count);
        }
    }
}
