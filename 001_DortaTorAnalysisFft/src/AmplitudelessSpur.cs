/*
 * Holds a spur's frequency, center bin, edge bins, label and type, with no amplitude. The first
 * two constructors start from a frequency or from a bin, derive the other through the analysis,
 * then ask it for the amplitude cone. The third copies every value from another spur without
 * consulting any analysis.
 */
namespace DortaTor.Analysis.Fft {
	public class AmplitudelessSpur : ISpur{
		public double Frequency {get;}
		public int CenterBin { get; }
		public int LeftBin { get; }
		public int RightBin { get; }
		public string Label { get; }
		public SpurTypes Type { get; }

		public AmplitudelessSpur(IFFTAnalysisWrapper fftAnalysis, double frequency, string label, SpurTypes type) {
			Frequency = frequency;
			CenterBin = fftAnalysis.FrequencyToBinLocation(frequency);
			Label = label;
			Type = type;
			int leftBin;
			int rightBin;
			// Frequency and CenterBin are set before this call, so the half-built object passed in
			// already carries them.
			fftAnalysis.CalculateSpurAmplitudeCone(this, out leftBin, out rightBin);
			LeftBin = leftBin;
			RightBin = rightBin;
		}

		public AmplitudelessSpur(IFFTAnalysisWrapper fftAnalysis, int centerBin, string label, SpurTypes type) {
			Frequency = fftAnalysis.BinLocationToFrequency(centerBin);
			CenterBin = centerBin;
			Label = label;
			Type = type;
			int leftBin;
			int rightBin;
			fftAnalysis.CalculateSpurAmplitudeCone(this, out leftBin, out rightBin);
			LeftBin = leftBin;
			RightBin = rightBin;
		}

		public AmplitudelessSpur(ISpur previous) {
			Frequency = previous.Frequency;
			CenterBin = previous.CenterBin;
			LeftBin = previous.LeftBin;
			RightBin = previous.RightBin;
			Label = previous.Label;
			Type = previous.Type;
		}
	}
}
