// Stand-in for NationalInstruments.Analysis.SignalGeneration.PatternGeneration (Measurement Studio
// analysis): a linear chirp whose frequency runs from startFrequency to endFrequency, both given
// in cycles per sample (fractions of the sample rate), over numberOfSamples samples.
using System;

namespace NationalInstruments.Analysis.SignalGeneration
{
    public static class PatternGeneration
    {
        public static double[] Chirp(int numberOfSamples, double amplitude, double startFrequency, double endFrequency)
        {
            if (numberOfSamples < 0) throw new ArgumentOutOfRangeException("numberOfSamples");
            double[] samples = new double[numberOfSamples];
            double sweep = numberOfSamples > 0 ? (endFrequency - startFrequency) / numberOfSamples : 0.0;
            for (int i = 0; i < samples.Length; i++)
                samples[i] = amplitude * System.Math.Sin(2.0 * System.Math.PI * (startFrequency * i + sweep * i * i / 2.0));
            return samples;
        }
    }
}
