// Stand-in for NationalInstruments.Analysis.SignalGeneration.BasicFunctionGenerator (Measurement
// Studio analysis): a sine, square, triangle or sawtooth of given amplitude, frequency (Hz), phase
// (degrees) and offset, sampled NumberOfSamples times at SamplingRate. Successive Generate calls
// continue the waveform; Reset starts it again at the set phase.
using System;

namespace NationalInstruments.Analysis.SignalGeneration
{
    public enum BasicFunctionGeneratorSignal
    {
        Sine,
        SquareWave,
        TriangleWave,
        SawToothWave,
    }

    public class BasicFunctionGenerator
    {
        private readonly BasicFunctionGeneratorSignal signalType;
        private long generatedSamples;

        public BasicFunctionGenerator(BasicFunctionGeneratorSignal signalType)
        {
            this.signalType = signalType;
            Amplitude = 1.0;
            Frequency = 10.0;
            SamplingRate = 1000.0;
            NumberOfSamples = 1000;
        }

        public double Amplitude { get; set; }

        public double Frequency { get; set; }

        public double Phase { get; set; }

        public double Offset { get; set; }

        public double SamplingRate { get; set; }

        public int NumberOfSamples { get; set; }

        public void Reset()
        {
            generatedSamples = 0;
        }

        public double[] Generate()
        {
            if (NumberOfSamples < 0) throw new ArgumentOutOfRangeException("NumberOfSamples");
            if (!(SamplingRate > 0.0)) throw new ArgumentOutOfRangeException("SamplingRate", "The sampling rate must be positive.");
            double[] samples = new double[NumberOfSamples];
            double cyclesPerSample = Frequency / SamplingRate;
            for (int i = 0; i < samples.Length; i++)
            {
                double cycle = (generatedSamples + i) * cyclesPerSample + Phase / 360.0;
                samples[i] = Offset + Amplitude * Shape(cycle - System.Math.Floor(cycle));
            }
            generatedSamples += samples.Length;
            return samples;
        }

        /// <summary>One period of the waveform, p in [0, 1), starting at the rising zero crossing.</summary>
        private double Shape(double p)
        {
            switch (signalType)
            {
                case BasicFunctionGeneratorSignal.SquareWave:
                    return p < 0.5 ? 1.0 : -1.0;
                case BasicFunctionGeneratorSignal.TriangleWave:
                    if (p < 0.25) return 4.0 * p;
                    if (p < 0.75) return 2.0 - 4.0 * p;
                    return 4.0 * p - 4.0;
                case BasicFunctionGeneratorSignal.SawToothWave:
                    return p < 0.5 ? 2.0 * p : 2.0 * p - 2.0;
                default:
                    return System.Math.Sin(2.0 * System.Math.PI * p);
            }
        }
    }
}
