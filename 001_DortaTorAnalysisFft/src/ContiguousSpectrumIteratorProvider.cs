/*
 * Lists the amplitude-spectrum bin indices that lie between two bounds, given as fractions of half
 * the spectrum length, and the width in hertz of that span. Complex spectra produce two runs of
 * indices, one from each half; real spectra produce one run. Where the runs start depends on
 * whether the spectrum is symmetric about Nyquist or centred.
 */
namespace DortaTor.Analysis.Fft {
	using System.Collections.Generic;
	using System.Linq;

	public class ContiguousSpectrumIteratorProvider<T> : ISpectrumIteratorProvider<T> where T : IFFTAnalysisWrapper {

		private double left {
			get; set;
		}

		private double right {
			get; set;
		}

		public ContiguousSpectrumIteratorProvider(double leftBoundAsProportion = 0, double rightBoundAsProportion = 1) {
			this.left = leftBoundAsProportion;
			this.right = rightBoundAsProportion;
		}

		public IEnumerable<int> GetSpectrumIterator(T fftAnalysis){
			var ampSpecLength = fftAnalysis.AmplitudeSpectrumLength;

			// Example: length 1024 with bounds 0 and 0.5 gives leftBin 0 and rightBin 256.
			var leftBin = (int)(ampSpecLength * this.left / 2);
			var rightBin = (int)(ampSpecLength * this.right / 2);

			if (fftAnalysis.IsComplex) {
				if (Symmetries.SymmetricAboutNyquist == fftAnalysis.SpectrumSymmetry) {
					// Produces the run [leftBin, rightBin) and the mirrored run from the top end;
					// with length 1024 and bounds 0 to 1 these are 0–511 and 512–1023.
					return Enumerable.Range(leftBin, rightBin - leftBin).Concat(Enumerable.Range(ampSpecLength - rightBin, rightBin - leftBin));
				} else {
					// For a centred spectrum the runs start at the midpoint plus leftBin and at
					// the midpoint minus rightBin.
					return Enumerable.Range(ampSpecLength / 2 + leftBin, rightBin - leftBin).Concat(Enumerable.Range(ampSpecLength / 2 - rightBin, rightBin - leftBin));
				}
			} else {
				if (Symmetries.SymmetricAboutNyquist == fftAnalysis.SpectrumSymmetry) {
					// The real case has one more index, including rightBin: length 1024 with
					// bounds 0 to 1 gives bins 0 to 512.
					return Enumerable.Range(leftBin, rightBin - leftBin + 1);
				} else {
					return Enumerable.Range(ampSpecLength / 2 + leftBin - 1, rightBin - leftBin + 1);
				}
			}
		}

		public double GetSpectralLengthInHertz(T fftAnalysis){
			var dim = fftAnalysis.IsComplex ? 2 : 1;
			// Example: real, bounds 0 to 1, BinWidth 10 and length 1024 give 1 × 1 × 10 × 512 =
			// 5120 Hz; complex data doubles the result to cover both halves.
			return dim * (this.right - this.left) * fftAnalysis.BinWidth * fftAnalysis.AmplitudeSpectrumLength / 2;
		}
	}
}
