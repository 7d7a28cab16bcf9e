using DortaTor.Csa.Analysis.Enumerations;

namespace DortaTor.Csa.Analysis
{
	public static class FundamentalFinder
	{
		/// <summary>
		/// Snaps a user's guessed fundamental (in the units samplingFreq uses) to the strongest
		/// group within ±binLeakage bins of the guess. Output is in MHz.
		/// </summary>
		public static void TransformFundamental(double userInputFund1, double[] fftData, double samplingFreq, int isComplex, int binLeakage, out double fund1)
		{
			fftData.AssertNotNull("fftData");
			fund1 = 0.0;
			// num_bg 0 means the single default entry is ignored. The array exists only so a
			// non-null one is passed.
			BinGroup[] bgIgnore = new BinGroup[1];
			int centerFund1 = RaldarenAnalysis.FrequencyToBin(isComplex, userInputFund1, fftData.Length, samplingFreq);
			int lo = centerFund1 - binLeakage;
			int hi = centerFund1 + binLeakage;

			// Get the fund with the highest power (bin) within the guesstimated area
			// we guess the fundamental with user inputs
			BinGroup findFund1 = RaldarenAnalysis.WorstOtherBins(fftData, fftData.Length, isComplex, binLeakage, samplingFreq, lo, hi, bgIgnore, 0);
			fund1 = findFund1.Frequency / Constants.Mega;
		}

		public static void TransformFundamentals(double userInputFund1, double userInputFund2, double[] fftData, double samplingFreq, int isComplex, int binLeakage, out double fund1, out double fund2)
		{
			fftData.AssertNotNull("fftData");
			fund1 = 0.0;
			fund2 = 0.0;
			BinGroup[] bgIgnore = new BinGroup[1];
			int centerFund1 = RaldarenAnalysis.FrequencyToBin(isComplex, userInputFund1, fftData.Length, samplingFreq);
			int lo = centerFund1 - binLeakage;
			int hi = centerFund1 + binLeakage;

			// Get the fund with the highest power (bin) within the guesstimated area
			// we guess the fundamental with user inputs
			BinGroup findFund1 = RaldarenAnalysis.WorstOtherBins(fftData, fftData.Length, isComplex, binLeakage, samplingFreq, lo, hi, bgIgnore, 0);
			fund1 = findFund1.Frequency / Constants.Mega;

			// f1 is excluded so that overlapping search windows cannot return the same tone as f2.
			bgIgnore[0] = findFund1;
			int centerFund2 = RaldarenAnalysis.FrequencyToBin(isComplex, userInputFund2, fftData.Length, samplingFreq);
			lo = centerFund2 - binLeakage;
			hi = centerFund2 + binLeakage;
			BinGroup findFund2 = RaldarenAnalysis.WorstOtherBins(fftData, fftData.Length, isComplex, binLeakage, samplingFreq, lo, hi, bgIgnore, 1);
			fund2 = findFund2.Frequency / Constants.Mega;
		}
	}
}
