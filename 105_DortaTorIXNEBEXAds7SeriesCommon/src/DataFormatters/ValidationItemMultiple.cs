/*
 * Checks that the DAC count equals M, then that the per-DAC sample count is both a multiple of,
 * and at least, the values from Jesd204DataValidatorTx.GetRequiredSampleMultiple, and sets Message
 * to the rule that failed.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{
	/// <summary>
	/// Validation that the number of samples per Dac are a multiple for given Jesd204Params.
	/// </summary>
	public class ValidationItemMultiple<TData> : IValidatonItem<TData>
	{
		int minSamplesPerDac;

		public ValidationItemMultiple(int minSamplesPerDac)
		{
			this.Name = "Valid sample size multiple";
			this.minSamplesPerDac = minSamplesPerDac;
		}

		public string Name { get; }

		public bool Validate(TData[][] vector, IJesd204Params jesd204Params)
		{
			// Validate number of vector sizes
			int numberOfDacs = vector.GetLength(0);
			// Only the first row is measured; IsValid runs the dimensions check first, so all rows
			// match by this point.
			int samplesPerDac = numberOfDacs > 0 ? vector[0].Length : 0;

			if (numberOfDacs != jesd204Params.M)
			{
				this.Message = "JESD204 M parameter must equal the number of DACs in input vector";
				return false;
			}

			int sampleMultiple, minSamples;
			// Example: M=2, Np=16, S=1, L=4 and F=4 give sampleMultiple 64 and minSamples 64, so
			// 100 samples fail here and 128 pass.
			Jesd204DataValidatorTx.GetRequiredSampleMultiple(jesd204Params, minSamplesPerDac, out sampleMultiple, out minSamples);
			if (samplesPerDac % sampleMultiple != 0)
			{
				this.Message = "Number of samples/dac is not a valid multiple for given JESD204 parameters.\n" +
					"Number of samples should be a multiple of " + sampleMultiple +
					" and minimum of " + minSamples + ".";
				return false;
			}

			if (samplesPerDac < minSamples)
			{
				Message = "Minimum number of samples/dac in vector is " + minSamples + " and must be multiple of " + sampleMultiple + ".";
				return false;
			}

			Message = "OK";
			return true;
		}

		public string Message { get; private set; }
	}
}
