/*
 * Holds real samples in a public array and computes their mean and their FFT magnitude spectra,
 * with each bin's magnitude divided by the sample count.
 */
using NationalInstruments.Analysis.Dsp;
using NationalInstruments;
using System.Linq;
using DortaTor.Csa.Numerics;

namespace DortaTor.Vector.Common
{
    internal class RealVector : Vector
    {
        public double[] data;

        public override double GetAverage()
        {
            return data.Average();
        }

        public override double[] GetSpectrumAmplitudes()
        {
            var spectrum = Transforms.RealFft(data, true);
            return spectrum.Select(c=> c.Magnitude/data.Length).ToArray(spectrum.Length);
        }

        public override double[] GetACSpectrumAmplitudes()
        {
            var average = data.Average();
            // The mean is subtracted before the transform, so the inputs sum to zero and bin 0
            // comes out at zero apart from rounding.
            var spectrum = Transforms.RealFft(data.Select(d => d - average).ToArray(data.Length), true);
            return spectrum.Select(c => c.Magnitude / data.Length).ToArray(spectrum.Length);
        }
    }
}
