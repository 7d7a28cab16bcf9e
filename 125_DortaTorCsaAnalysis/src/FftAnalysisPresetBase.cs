namespace DortaTor.Csa.Analysis
{
	/// <summary>
	/// Provides an abstract base class for preset configuration of supported FFT-based analysis plugins.
	/// A preset provider class would calculate the fundamental frequency and power, and user-selectable harmonics and IMDSs
	/// based on the number of tones specified.
	/// </summary>
	public abstract class FftAnalysisPresetBase
	{
		/// <summary>
		/// Returns the preset to analyze the spectrum for a specific quantity of tones.
		/// </summary>
		public abstract FrequencyBandList Preset(double[] sampleData, double samplingFreq, int isComplex, int binLeakage, double fund1, double fund2);
	}
}
