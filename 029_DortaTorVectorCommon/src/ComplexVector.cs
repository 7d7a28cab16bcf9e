/*
 * Wraps a complex sample array as a vector and derives statistics from it: the average of the real
 * parts, and FFT amplitude spectra scaled by the sample count, either as is or after removing the
 * real-part mean.
 */
using System.Linq;
using System.Windows.Media.TextFormatting;
using DortaTor.Csa.Numerics;
using NationalInstruments;
using NationalInstruments.Analysis.Dsp;
using NationalInstruments.Analysis.Math;

namespace DortaTor.Vector.Common
{
    internal class ComplexVector : Vector
    {
        /// <summary>
        /// Public, unguarded sample storage; every method reads it directly, so it must be assigned
        /// before any call.
        /// </summary>
        public ComplexDouble[] data;

        public override double GetAverage()
        {
            // Only the real parts are averaged; an empty array makes Average throw.
            return data.Average(d => d.Real);
        }

        public override double[] GetSpectrumAmplitudes()
        {
            var fft = Transforms.Fft(data, true);
            // Each bin's magnitude is divided by the sample count, so a bin magnitude of 8 from 4
            // samples is reported as 2.
            return fft.Select(c => c.Magnitude / data.Length).ToArray(fft.Length);
        }
        public override double[] GetACSpectrumAmplitudes()
        {
            var avg = data.Average(d => d.Real);
            // The real-part mean is subtracted from the real parts only before the
            // transform; an empty array throws at the average.
            var fft = Transforms.Fft(data.Select(d => d.Subtract(new ComplexDouble(avg, 0))).ToArray(data.Length), true);
            // Scaled the same way as the plain spectrum, so the two results can be compared bin
            // for bin.
            return fft.Select(c => c.Magnitude / data.Length).ToArray(fft.Length);
        }
    }
}
