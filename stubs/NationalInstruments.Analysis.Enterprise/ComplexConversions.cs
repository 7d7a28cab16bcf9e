// Part of the stand-in for Measurement Studio's analysis library (namespace
// NationalInstruments.Analysis.Math): conversions between ComplexDouble and the System.Numerics
// complex numbers that MathNet.Numerics works on.
using System.Numerics;

namespace NationalInstruments.Analysis.Math
{
    internal static class ComplexConversions
    {
        public static Complex[] ToComplex(ComplexDouble[] values)
        {
            Complex[] result = new Complex[values.Length];
            for (int i = 0; i < values.Length; i++)
                result[i] = new Complex(values[i].Real, values[i].Imaginary);
            return result;
        }

        public static ComplexDouble[] ToComplexDouble(Complex[] values)
        {
            ComplexDouble[] result = new ComplexDouble[values.Length];
            for (int i = 0; i < values.Length; i++)
                result[i] = new ComplexDouble(values[i].Real, values[i].Imaginary);
            return result;
        }
    }
}
