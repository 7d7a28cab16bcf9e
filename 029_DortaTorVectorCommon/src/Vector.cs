/*
 * An abstract signal with display and scaling properties, plus the mean and FFT amplitude spectra
 * that each concrete vector computes from its own samples.
 */
using NationalInstruments.Analysis.Dsp;
using System.Drawing;

namespace DortaTor.Vector.Common
{
    internal abstract class Vector
    {
        public bool IsAbsolute { get; set; }
        public string Title { get; set; }
        public double Fullscale { get; set; }
        public double Samplerate { get; set; }
        public Color LineColor { get; set; }
        public bool IsComplex { get; set; }

        public abstract double GetAverage();
        public abstract double[] GetSpectrumAmplitudes();
        public abstract double[] GetACSpectrumAmplitudes();
    }
}
