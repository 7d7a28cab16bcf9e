using System;

namespace DortaTor.Analysis.Fft.Tests
{
    /// <summary>
    /// Sampled test signals: sums of sines (amplitude, bin) plus seeded white Gaussian noise.
    /// </summary>
    static class Signals
    {
        public const int N = 4096;
        public const double Fs = 1.0e6;

        public static double Freq(double bin) => bin * Fs / N;

        public static double[] Real(double noiseSigma, int seed, params (double amplitude, double bin)[] tones)
        {
            var noise = new Random(seed);
            var data = new double[N];
            for (int n = 0; n < N; n++)
            {
                foreach (var t in tones)
                    data[n] += t.amplitude * Math.Sin(2 * Math.PI * t.bin * n / N + 0.3);
                data[n] += noiseSigma * Gauss(noise);
            }
            return data;
        }

        static double Gauss(Random r) => Math.Sqrt(-2 * Math.Log(1 - r.NextDouble())) * Math.Cos(2 * Math.PI * r.NextDouble());

        /// <summary>Expected SNR of a sine of amplitude a in white noise of deviation sigma.</summary>
        public static double Snr(double a, double sigma) => 10 * Math.Log10(a * a / 2 / (sigma * sigma));
    }
}
