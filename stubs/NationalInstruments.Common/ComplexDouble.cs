// Stand-in for NationalInstruments.ComplexDouble (Measurement Studio, NationalInstruments.Common):
// a complex number of two doubles, with the members that the parts call.
using System;

namespace NationalInstruments
{
    [Serializable]
    public struct ComplexDouble
    {
        public ComplexDouble(double real, double imaginary)
        {
            Real = real;
            Imaginary = imaginary;
        }

        public double Real { get; set; }

        public double Imaginary { get; set; }

        public double Magnitude
        {
            get { return Math.Sqrt(Real * Real + Imaginary * Imaginary); }
        }

        public ComplexDouble Subtract(ComplexDouble value)
        {
            return new ComplexDouble(Real - value.Real, Imaginary - value.Imaginary);
        }

        /// <summary>Pairs the real and imaginary parts element by element; both arrays must be as long.</summary>
        public static ComplexDouble[] ComposeArray(double[] realParts, double[] imaginaryParts)
        {
            if (realParts == null) throw new ArgumentNullException("realParts");
            if (imaginaryParts == null) throw new ArgumentNullException("imaginaryParts");
            if (realParts.Length != imaginaryParts.Length)
                throw new ArgumentException("The real and imaginary arrays must have the same length.");
            ComplexDouble[] result = new ComplexDouble[realParts.Length];
            for (int i = 0; i < result.Length; i++)
                result[i] = new ComplexDouble(realParts[i], imaginaryParts[i]);
            return result;
        }
    }
}
