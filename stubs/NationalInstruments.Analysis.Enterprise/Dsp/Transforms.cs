// Stand-in for NationalInstruments.Analysis.Dsp.Transforms (Measurement Studio analysis): the
// forward discrete Fourier transform, unscaled (bin 0 of a constant c over N samples is N*c),
// any length. With shift set, the zero-frequency bin is moved to the middle, so the result runs
// from -fs/2 upwards. The transform itself is MathNet.Numerics' Fourier.Forward.
using System;
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;
using NationalInstruments.Analysis.Math;

namespace NationalInstruments.Analysis.Dsp
{
    public static class Transforms
    {
        public static ComplexDouble[] Fft(ComplexDouble[] x, bool shift)
        {
            if (x == null) throw new ArgumentNullException("x");
            Complex[] data = ComplexConversions.ToComplex(x);
            if (data.Length > 0)
                Fourier.Forward(data, FourierOptions.Matlab);
            return ComplexConversions.ToComplexDouble(shift ? Shift(data) : data);
        }

        public static ComplexDouble[] RealFft(double[] x, bool shift)
        {
            if (x == null) throw new ArgumentNullException("x");
            Complex[] data = new Complex[x.Length];
            for (int i = 0; i < x.Length; i++)
                data[i] = new Complex(x[i], 0.0);
            if (data.Length > 0)
                Fourier.Forward(data, FourierOptions.Matlab);
            return ComplexConversions.ToComplexDouble(shift ? Shift(data) : data);
        }

        private static Complex[] Shift(Complex[] spectrum)
        {
            int n = spectrum.Length;
            int half = n / 2;
            Complex[] shifted = new Complex[n];
            for (int i = 0; i < n; i++)
                shifted[(i + half) % n] = spectrum[i];
            return shifted;
        }
    }
}
