/*
 * Exposes a native analysis library through P/Invoke, together with a few managed wrappers. The
 * externs cover finding and removing FFT bin groups; noise, power, SNR, SFDR, THD and SINAD
 * figures; bin and frequency conversion and aliasing; code histograms with DNL and INL; complex
 * split and merge; magnitude, dB and phase; range reductions; averaging and peak hold;
 * interleaving; and number-format conversion. Array parameters are mostly paired with an explicit
 * length or count, and the caller allocates output arrays, as the wrappers at the end show. The
 * class holds no state, and every member is static.
 */
using System.Runtime.InteropServices;

namespace DortaTor.Csa.Analysis
{

	public sealed class RaldarenAnalysis
	{
		/// <summary>
		/// The EntryPoint string is what binds to the native export. Where it differs from the C#
		/// name, as for dB, Long_Interleave or ConvertToLong, renaming the method is harmless but
		/// changing the string is not.
		/// </summary>
		[DllImport("adianalysis.dll", EntryPoint = "Version")]
		public static extern string Version();
		/// <summary>
		/// bg_ignore and num_bg are passed separately, so the count, not the array length, tells
		/// how many groups are meant; FundamentalFinder passes a one-slot array with count 0.
		/// </summary>
		[DllImport("adianalysis.dll", EntryPoint = "FundamentalBins")]
		public static extern BinGroup FundamentalBins(double[] fft_data, int num_samples, int complex, int bin_leakage, double fs, BinGroup[] bg_ignore, int num_bg);

		[DllImport("adianalysis.dll", EntryPoint = "FrequencyBins")]
		public static extern BinGroup FrequencyBins(double[] fft_data, int num_samples, int complex, int bin_leakage, double fs, double f);

		/// <summary>
		/// BoundedTwoTonePreset passes LimitBin results as the start and stop bins, while
		/// FundamentalFinder passes binLeakage bins on either side of a guessed bin.
		/// </summary>
		[DllImport("adianalysis.dll", EntryPoint = "WorstOtherBins")]
		public static extern BinGroup WorstOtherBins(double[] fft_data, int num_samples, int complex, int bin_leakage, double fs, int start_bin, int stop_bin, BinGroup[] bg_ignore, int num_bg);

		/// <summary>
		/// bg is passed by reference, so any change the native side makes to it is visible to the
		/// caller.
		/// </summary>
		[DllImport("adianalysis.dll", EntryPoint = "RemoveBins")]
		public static extern int RemoveBins(double[] fft_data, int num_samples, int complex, ref BinGroup bg);
		/// <summary>
		/// The NoiseCalc returned here is what NcSNR and NcSINAD take by reference, together with
		/// the fundamental power.
		/// </summary>
		[DllImport("adianalysis.dll", EntryPoint = "CalculateNoise")]
		public static extern NoiseCalc CalculateNoise(double[] fft_data, int start_bin, int stop_bin, BinGroup[] bg_ignore, int num_bg);

		[DllImport("adianalysis.dll", EntryPoint = "Power")]
		public static extern double Power(double[] fft_data, ref BinGroup bg, double avg_bin_noise);

		[DllImport("adianalysis.dll", EntryPoint = "NcSNR")]
		public static extern double NcSNR(ref NoiseCalc nc, double fund_power);

		[DllImport("adianalysis.dll", EntryPoint = "SFDR")]
		public static extern double SFDR(double[] fft_data, int start_bin, int stop_bin, BinGroup[] bg_ignore, int num_bg, double fund_power, double avg_bin_noise, int bin_leakage);

		[DllImport("adianalysis.dll", EntryPoint = "THD")]
		public static extern double THD(BinGroup[] bg_harm, int num_bg);

		[DllImport("adianalysis.dll", EntryPoint = "NcSINAD")]
		public static extern double NcSINAD(ref NoiseCalc nc, double fund_power, double harm_power);

		[DllImport("adianalysis.dll", EntryPoint = "IsFrequencyInBand")]
		public static extern int IsFrequencyInBand(double f, double f_low, double f_high);
		[DllImport("adianalysis.dll", EntryPoint = "LimitBin")]
		public static extern int LimitBin(int complex, int bin, int num_samples);

		[DllImport("adianalysis.dll", EntryPoint = "BinToFrequency")]
		public static extern double BinToFrequency(int complex, int bin, int num_samples, double fs);

		/// <summary>
		/// FundamentalFinder centers its search window on the bin this returns for the
		/// user-supplied frequency.
		/// </summary>
		[DllImport("adianalysis.dll", EntryPoint = "FrequencyToBin")]
		public static extern int FrequencyToBin(int complex, double f, int num_samples, double fs);

		[DllImport("adianalysis.dll", EntryPoint = "AliasFrequency")]
		public static extern double AliasFrequency(int complex, double f, double fs);

		[DllImport("adianalysis.dll", EntryPoint = "Histogram")]
		public static extern void Histogram(int[] hist_data, int[] sample_data, int length, int bit_width, int reset);

		[DllImport("adianalysis.dll", EntryPoint = "HistFormat")]
		public static extern void HistFormat(int[] dest_hist_data, int[] source_hist_data, int source_length, int bit_res, int bit_align, int source_format);

		[DllImport("adianalysis.dll", EntryPoint = "GetDNL")]
		public static extern void GetDNL(double[] dnl_data, int[] hist_data, int length, int source_type, int pk_index_l, int pk_index_r);

		/// <summary>
		/// GetINL takes a dnl_data array, the same kind GetDNL writes, so DNL has to be computed
		/// before INL.
		/// </summary>
		[DllImport("adianalysis.dll", EntryPoint = "GetINL")]
		public static extern void GetINL(double[] inl_data, double[] dnl_data, int length, int use_fit);

		[DllImport("adianalysis.dll", EntryPoint = "GetBitForLA")]
		public static extern void GetBitForLA(double[] bit_data, int[] sample_data, int num_samples, int bit_width, int bit, double center, double span);

		[DllImport("adianalysis.dll", EntryPoint = "ComplexSplit")]
		public static extern void ComplexSplit(double[] complex_data, double[] re_data, double[] im_data, int split_length);

		[DllImport("adianalysis.dll", EntryPoint = "ComplexMerge")]
		public static extern void ComplexMerge(double[] complex_data, double[] re_data, double[] im_data, int split_length);

		[DllImport("adianalysis.dll", EntryPoint = "Mag")]
		public static extern void Mag(double[] mag_data, double[] re_data, double[] im_data, int length);

		/// <summary>
		/// DB, DB2 and DBInv2 write their first array from their second, which is the order the
		/// single-value wrappers below depend on.
		/// </summary>
		[DllImport("adianalysis.dll", EntryPoint = "dB")]
		public static extern void DB(double[] db_data, double[] mag_data, int length);
		[DllImport("adianalysis.dll", EntryPoint = "dB2")]
		public static extern void DB2(double[] db_data, double[] mag_data, int length);
		[DllImport("adianalysis.dll", EntryPoint = "dBInv2")]
		public static extern void DBInv2(double[] mag_data, double[] db_data, int length);
		[DllImport("adianalysis.dll", EntryPoint = "Phase")]
		public static extern void Phase(double[] phase_data, double[] re_data, double[] im_data, int length, short deg);
		[DllImport("adianalysis.dll", EntryPoint = "MaxIndex")]
		public static extern int MaxIndex(double[] data, int start_index, int stop_index);
		[DllImport("adianalysis.dll", EntryPoint = "MinIndex")]
		public static extern int MinIndex(double[] data, int start_index, int stop_index);
		[DllImport("adianalysis.dll", EntryPoint = "Sum")]
		public static extern double Sum(double[] data, int start_index, int stop_index);
		[DllImport("adianalysis.dll", EntryPoint = "GaussianNoise")]
		public static extern void GaussianNoise(double[] data, int length);

		/// <summary>
		/// cumuDepth is passed by value, so any updated depth can only come back through the int
		/// return value.
		/// </summary>
		[DllImport("adianalysis.dll", EntryPoint = "RunningAverage")]
		public static extern int RunningAverage(double[] cumulativeData, double[] instantData, int num_samples, int cumuDepth, int cumuMax, int complex, int mode, int sign);
		[DllImport("adianalysis.dll", EntryPoint = "PeakHold")]
		public static extern int PeakHold(double[] cumulativeData, double[] instantData, int num_samples, int cumuDepth, int cumuMax, int complex, int mode);

		[DllImport("adianalysis.dll", EntryPoint = "Long_Interleave")]
		public static extern void Interleave(int[] out_data, int out_length, int[] in_data, int in_length, int start_index, int step_value, int group_value);
		[DllImport("adianalysis.dll", EntryPoint = "Long_DeInterleave")]
		public static extern void DeInterleave(int[] out_data, int out_length, int[] in_data, int in_length, int start_index, int step_value, int group_value);
		[DllImport("adianalysis.dll", EntryPoint = "ConvertToDouble")]
		public static extern void ConvertToDouble(double[] dest, int[] source, int length);
		[DllImport("adianalysis.dll", EntryPoint = "ConvertToLong")]
		public static extern void ConvertToInteger(int[] dest, double[] source, int length);

		[DllImport("adianalysis.dll", EntryPoint = "ConvertToSigned")]
		public static extern void ConvertToSigned(double[] dest, double[] source, int length, int resolution, int bit_align, int source_format, ushort do_convert, ushort do_weight);
		[DllImport("adianalysis.dll", EntryPoint = "ConvertFromSigned")]
		public static extern void ConvertFromSigned(double[] dest, double[] source, int length, int resolution, int bit_align, int dest_format, ushort do_convert, ushort do_weight);
		[DllImport("adianalysis.dll", EntryPoint = "ConvertNumberFormat")]
		public static extern void ConvertNumberFormat(int[] dest, int[] source, int length, int bit_align, int source_format, int dest_format);

		/// <summary>
		/// Wraps the value in one-element arrays so the array-based native call can serve a single
		/// number; the array arguments select the extern overload.
		/// </summary>
		public static double DB2(double value)
		{
			double[] dataOut = new double[1], dataIn = new double[] { value };
			DB2(dataOut, dataIn, 1);
			return dataOut[0];
		}

		/// <summary>
		/// Uses the same one-element pattern as DB2; the class-qualified call reaches the same
		/// extern.
		/// </summary>
		public static double DBInv2(double value)
		{
			double[] dataOut = new double[1], dataIn = new double[] { value };
			RaldarenAnalysis.DBInv2(dataOut, dataIn, 1);
			return dataOut[0];
		}

		/// <summary>
		/// Null or empty input returns a new empty array without calling native code; otherwise the
		/// output is allocated to the input length, and that length is passed on.
		/// </summary>
		public static double[] ConvertToDouble(int[] source)
		{
			if (source != null && source.Length > 0)
			{
				double[] dest = new double[source.Length];
				ConvertToDouble(dest, source, source.Length);
				return dest;
			}
			else
				return new double[0];
		}

		/// <summary>
		/// Mirrors ConvertToDouble, binding to the ConvertToLong export.
		/// </summary>
		public static int[] ConvertToInteger(double[] source)
		{
			if (source != null && source.Length > 0)
			{
				int[] dest = new int[source.Length];
				ConvertToInteger(dest, source, source.Length);
				return dest;
			}
			else
				return new int[0];
		}
	}
}
