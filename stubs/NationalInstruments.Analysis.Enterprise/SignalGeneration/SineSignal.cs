// Stand-in for NationalInstruments.Analysis.SignalGeneration.SineSignal and ISignal (Measurement
// Studio analysis): the description of a sine tone (amplitude, frequency in Hz, phase in
// degrees) that can be sampled.
using System;

namespace NationalInstruments.Analysis.SignalGeneration
{
    public interface ISignal
    {
        double[] Generate(double samplingRate, int numberOfSamples);
    }

    public class SineSignal : ISignal
    {
        public SineSignal()
        {
            Amplitude = 1.0;
            Frequency = 10.0;
        }

        public double Amplitude { get; set; }

        public double Frequency { get; set; }

        public double Phase { get; set; }

        public double[] Generate(double samplingRate, int numberOfSamples)
        {
            if (!(samplingRate > 0.0)) throw new ArgumentOutOfRangeException("samplingRate", "The sampling rate must be positive.");
            double[] samples = new double[numberOfSamples];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = Amplitude * System.Math.Sin(2.0 * System.Math.PI * (Frequency * i / samplingRate + Phase / 360.0));
            return samples;
        }
    }
}
