// Stand-in for NationalInstruments.Analysis.SpectralMeasurements.Measurements (Measurement
// Studio analysis): the one-sided amplitude and phase spectrum of a real signal sampled every dt.
// Amplitudes are RMS (the DC bin |X0|/N, the others sqrt(2)|Xk|/N), phases in radians, bins
// 0..N/2, spaced df = 1/(N*dt). The FFT is MathNet.Numerics' Fourier.Forward.
using System;
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace NationalInstruments.Analysis.SpectralMeasurements
{
    public static class Measurements
    {
        public static void AmplitudePhaseSpectrum(double[] timeDomain, bool unwrapPhase, double dt,
            out double[] amplitudeSpectrum, out double[] phaseSpectrum, out double df)
        {
            if (timeDomain == null) throw new ArgumentNullException("timeDomain");
            int n = timeDomain.Length;
            if (n == 0) throw new ArgumentException("The signal holds no samples.", "timeDomain");
            if (!(dt > 0.0)) throw new ArgumentOutOfRangeException("dt", "The sample interval must be positive.");

            Complex[] data = new Complex[n];
            for (int i = 0; i < n; i++)
                data[i] = new Complex(timeDomain[i], 0.0);
            Fourier.Forward(data, FourierOptions.Matlab);

            int bins = n / 2 + 1;
            amplitudeSpectrum = new double[bins];
            phaseSpectrum = new double[bins];
            for (int k = 0; k < bins; k++)
            {
                double scale = (k == 0 || (n % 2 == 0 && k == n / 2)) ? 1.0 / n : System.Math.Sqrt(2.0) / n;
                amplitudeSpectrum[k] = data[k].Magnitude * scale;
                phaseSpectrum[k] = data[k].Phase;
            }
            if (unwrapPhase)
            {
                for (int k = 1; k < bins; k++)
                {
                    double step = phaseSpectrum[k] - phaseSpectrum[k - 1];
                    phaseSpectrum[k] -= 2.0 * System.Math.PI * System.Math.Round(step / (2.0 * System.Math.PI));
                }
            }
            df = 1.0 / (n * dt);
        }
    }
}
