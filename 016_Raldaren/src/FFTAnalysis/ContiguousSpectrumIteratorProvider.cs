/*
 * Yields the bin indices of a contiguous slice of the spectrum, and the width in hertz that the
 * slice covers. The slice is set by bounds given as proportions of half the spectrum length. For
 * complex data it yields the positive-frequency slice and then its mirrored negative-frequency
 * slice. Where those slices sit depends on whether the spectrum is symmetric about Nyquist or has
 * its halves swapped.
 */
using System.Collections.Generic;
using System.Linq;

namespace FFTAnalysis
{
    public class ContiguousSpectrumIteratorProvider<T> : ISpectrumIteratorProvider<T> where T : IFFTAnalysisWrapper
    {
        private double left { get; set; }
        private double right { get; set; }

        public ContiguousSpectrumIteratorProvider(double leftBoundAsProportion = 0.0, double rightBoundAsProportion = 1.0)
        {
            this.left = leftBoundAsProportion;
            this.right = rightBoundAsProportion;
        }

        public IEnumerable<int> GetSpectrumIterator(T fftAnalysis)
        {
            int n = fftAnalysis.AmplitudeSpectrumLength;
            // Both proportions scale half the spectrum length and are truncated: with n = 1024 and
            // bounds 0.1 and 0.5, left is 51 and right is 256.
            int left = (int)(n * this.left / 2.0);
            int right = (int)(n * this.right / 2.0);
            IEnumerable<int> temp;
            if (fftAnalysis.IsComplex)
            {
                if (Singletons.Symmetries.SymmetricAboutNyquist == fftAnalysis.SpectrumSymmetry)
                {
                    // positive frequencies
                    // negative frequencies
                    temp = Enumerable.Range(left, right - left)
                        .Concat(Enumerable.Range(n - right, right - left));
                }
                else
                {
                    // positive frequencies
                    // negative frequencies
                    temp = Enumerable.Range(n / 2 + left, right - left)
                        .Concat(Enumerable.Range(n / 2 - right, right - left));
                }
            }
            else
            {
                // Real data yields right - left + 1 bins, so the right bound is included: with n =
                // 1024 and bounds 0 and 1, bins 0 through 512 are yielded.
                if (Singletons.Symmetries.SymmetricAboutNyquist == fftAnalysis.SpectrumSymmetry)
                    temp = Enumerable.Range(left, right - left + 1);
                else
                    temp = Enumerable.Range(n / 2 + left - 1, right - left + 1);
            }
            return temp;
        }

        public double GetSpectralLengthInHertz(T fftAnalysis)
        {
            // Complex data counts both the positive and negative slices, hence the factor 2; the
            // proportion span times half the length gives a bin count, which the bin width turns
            // into hertz.
            return (fftAnalysis.IsComplex ? 2 : 1) *
                (right - left) * fftAnalysis.BinWidth * fftAnalysis.AmplitudeSpectrumLength / 2.0;
        }
    }
}
