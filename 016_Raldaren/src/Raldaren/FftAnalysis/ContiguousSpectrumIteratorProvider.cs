using System.Collections.Generic;
using System.Linq;

namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// Defines the most common spectrum, and the default one on which all algorithms work:
    /// a single contiguous band in the spectrum.
    /// </summary>
    public class ContiguousSpectrumIteratorProvider<T> : ISpectrumIteratorProvider<T> where T : IFFTAnalysisWrapper
    {
        double left { get; set; }
        double right { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="leftBoundAsProportion">Left bound of desired contiguous spectrum, measured in units of spectrum.</param>
        /// <param name="rightBoundAsProportion">Right bound of desired contiguous spectrum, measured in units of spectrum.</param>
        public ContiguousSpectrumIteratorProvider(double leftBoundAsProportion = 0.0, double rightBoundAsProportion = 1.0)
        {
            left = leftBoundAsProportion;
            right = rightBoundAsProportion;
        }

        /// <summary>
        /// Provides the index iterator of the bins indicated by the parameters (and understands what this means
        /// for complex FFTs as well as the other flags)
        /// </summary>
        /// <param name="fftAnalysis">The object to work on</param>
        /// <remarks>This performs a calculation each time it is invoked. So if you just asked the same question
        /// two times, it will recalculate all its internal constants twice.</remarks>
        /// <returns>An adequately describable sequence of integers from the lowest requested bin to the highest requested bin, inclusive.</returns>
        public IEnumerable<int> GetSpectrumIterator(T fftAnalysis)
        {
            // a shorter, sweeter name
            int l = fftAnalysis.AmplitudeSpectrumLength;

            // calculate the left and right points            
            int parametricLeft = (int)(l * left / 2);
            // Proportions are taken of half the spectrum length, then truncated. Example: length
            // 1024, left 0 and right 0.25 give bins 0 to 128.
            int parametricRight = (int)(l * right / 2);

            IEnumerable<int> retValue;

            // In the complex case, each of the two ranges has right minus left bins, with the
            // right end exclusive. Example: length 1024 with bounds 0..128 gives 0..127 followed
            // by 896..1023.
            if (fftAnalysis.IsComplex)
            {
                // In the complex case, the sample data will always be symmteric about
                // the nyquist point, so you must take a portion of the first Nyquist band on the right, and the second
                // Nyquist band on the left, where, as in the other case, you always take left to right.
                if (Symmetries.SymmetricAboutNyquist == fftAnalysis.SpectrumSymmetry)
                    retValue = Enumerable.Concat(Enumerable.Range(parametricLeft, parametricRight - parametricLeft), Enumerable.Range(l - parametricRight, parametricRight - parametricLeft));
                else
                    retValue = Enumerable.Concat(Enumerable.Range(l / 2 + parametricLeft, parametricRight - parametricLeft), Enumerable.Range(l / 2 - parametricRight, parametricRight - parametricLeft));
            }
            else
            {
                // In the real case, the count is right minus left plus 1, so both ends are
                // included. The baseband-centred variant is offset by l/2 - 1.
                if (Symmetries.SymmetricAboutNyquist == fftAnalysis.SpectrumSymmetry)
                    retValue = Enumerable.Range(parametricLeft, parametricRight - parametricLeft + 1);
                else
                    retValue = Enumerable.Range(l / 2 + parametricLeft - 1, parametricRight - parametricLeft + 1);
            }

            return retValue;
        }

        /// <summary>
        /// Calculates the spectral length of the iterator provided by this spectrum provider.
        /// </summary>
        /// <param name="fftAnalysis">the object on which to perform the calculation</param>
        /// <returns>The spectral length in hertz</returns>
        public double GetSpectralLengthInHertz(T fftAnalysis)
        {
            // Example: real data, proportions 0 to 0.5, bin width 10 Hz and length 1024 give 0.5 *
            // 10 * 512 = 2560 Hz. Complex data doubles this.
            return (fftAnalysis.IsComplex ? 2 : 1) * (right - left) * fftAnalysis.BinWidth * fftAnalysis.AmplitudeSpectrumLength / 2.0;
        }
    }
}
