/*
 * Builds the spectra that the analysis tests feed to FftAnalysis and the presets. Tones sit on
 * whole bins of a 4096-point record at 100 MHz, with Gaussian noise from a fixed seed so every
 * call gives the same spectrum. MHz converts a bin index to megahertz and Db converts a power
 * ratio to decibels.
 */
using System;
using DortaTor.Analysis.Fft;

namespace DortaTor.Csa.Analysis.Tests
{
    /// <summary>
    /// Power spectra (FFTW) of sampled sines, coherent at whole bins, plus seeded white Gaussian noise.
    /// </summary>
    static class Spectra
    {
        public const int N = 4096;
        public const double Fs = 100.0e6;

        /// <summary>
        /// Bin 401 gives 401 * 100e6 / 4096 / 1e6, about 9.79 MHz.
        /// </summary>
        public static double MHz(double bin) => bin * Fs / N / 1.0e6;

        public static double[] Real(double noiseSigma, params (double amplitude, int bin)[] tones)
        {
            // The fixed seed repeats the noise exactly, so results and tolerances do not change
            // from run to run.
            var noise = new Random(7);
            var data = new double[N];
            for (int n = 0; n < N; n++)
            {
                foreach (var t in tones)
                    data[n] += t.amplitude * Math.Sin(2 * Math.PI * t.bin * n / N + 0.3);
                // Box-Muller: sqrt(-2 ln(1 - u1)) * cos(2π u2) is standard normal. Using 1 - u1
                // keeps the log argument above zero, because NextDouble is below 1.
                data[n] += noiseSigma * Math.Sqrt(-2 * Math.Log(1 - noise.NextDouble())) * Math.Cos(2 * Math.PI * noise.NextDouble());
            }
            return FourierTransforms.RealFFTW(data);
        }

        /// <summary>
        /// Complex tones (amplitude, bin from -N/2 to N/2), rotated as the analyzers do so that DC sits in bin N/2.
        /// </summary>
        public static double[] Complex(double noiseSigma, params (double amplitude, int bin)[] tones)
        {
            var noise = new Random(7);
            var data = new double[2 * N];
            for (int n = 0; n < N; n++)
            {
                foreach (var t in tones)
                {
                    data[2 * n] += t.amplitude * Math.Cos(2 * Math.PI * t.bin * n / N);
                    data[2 * n + 1] += t.amplitude * Math.Sin(2 * Math.PI * t.bin * n / N);
                }
                data[2 * n] += noiseSigma * Math.Sqrt(-2 * Math.Log(1 - noise.NextDouble())) * Math.Cos(2 * Math.PI * noise.NextDouble());
                // The imaginary part draws its own pair, so the two noise components are
                // independent.
                data[2 * n + 1] += noiseSigma * Math.Sqrt(-2 * Math.Log(1 - noise.NextDouble())) * Math.Cos(2 * Math.PI * noise.NextDouble());
            }
            var fft = FourierTransforms.ComplexFFTW(data);
            var rotated = new double[N];
            for (int k = 0; k < N; k++)
                rotated[k] = fft[(k + N / 2) % N];
            return rotated;
        }

        public static double Db(double ratio) => 10 * Math.Log10(ratio);
    }
}
