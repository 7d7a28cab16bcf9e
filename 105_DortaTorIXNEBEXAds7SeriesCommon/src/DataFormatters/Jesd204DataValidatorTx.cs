using DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using System;
using System.Collections.Generic;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{
	public class Jesd204DataValidatorTx
	{
		private string msg;

		public Jesd204DataValidatorTx()
		{
			msg = "Not Validated";
		}

		/// <summary>
		/// Items run in order and stop at the first failure, so dimensions are confirmed before the
		/// multiple check reads row 0.
		/// </summary>
		public bool IsValid<T>(T[][] vector, Jesd204Params jesd204Params, int minSamplesPerDac = 64)
		{
			var validationItems = new List<IValidatonItem<T>>
			{
				new ValidationItemVectorDimensions<T>(),
				new ValidationItemMultiple<T>(minSamplesPerDac),
			};
						
			foreach( var validationItem in validationItems)
			{
				if( !validationItem.Validate(vector, jesd204Params) )
				{
					msg = validationItem.Message;
					return false;
				}
			}

			msg = "Valid!";
			return true;
		}

		public string Message
		{
			get { return msg; }
		}

		/// <summary>
		/// The product a * b is computed before dividing and can overflow int for large inputs.
		/// </summary>
		public static int lcm(int a, int b)
		{
			if (a == 0 || b == 0) { return 0; }
			return a * b / gcd(a, b);
		}

		public static int gcd(int a, int b)
		{
			// Zero or negative inputs throw here, but lcm returns 0 for a zero input before it
			// ever calls gcd.
			if (a < 1 || b < 1) { throw new ArgumentException("a or b is less than 1"); }
			while (true)
			{
				int r = a % b;
				a = b;
				b = r;
				if (b == 0)
				{
					break;
				}
			}
			return a;
		}

		/// <summary>
		/// Validate the given vector for the vector min length combination with the JEDE204 parameters.
		/// </summary>
		/// <param name="jesd204Params">The JESD204B encoding paramters.</param>
		/// <param name="sampleMultiple">If vector is not valid, the vector will need to be a multiple of this number.</param>
		/// <param name="minSamples">If vector is not valid, the vector will need to be greater than or equal this minimum number of samples.</param>
		public static bool GetRequiredSampleMultipile(IJesd204Params jesd204Params, out int sampleMultiple, out int minSamples)
		{
			return GetRequiredSampleMultiple(jesd204Params, 64, out sampleMultiple, out minSamples);
		}

		/// <summary>
		/// Validate the given vector for the vector min length combination with the JEDE204 parameters.
		/// </summary>
		/// <param name="jesd204Params">The JESD204B encoding paramters.</param>
		/// <param name="sampleMultiple">If vector is not valid, the vector will need to be a multiple of this number.</param>
		/// <param name="minSamples">If vector is not valid, the vector will need to be greater than or equal this minimum number of samples.</param>
		public static bool GetRequiredSampleMultiple(IJesd204Params jesd204Params, int minSamplesPerDac, out int sampleMultiple, out int minSamples)
		{
			// The step must give whole frames and whole 32-bit lane words together. Example: M =
			// 2, Np = 16, S = 1, L = 4, F = 4 give lcm(32, 128) = 128, then lcm(128, 32) = 128,
			// then 128 / 32 = 4, and lcm(4, 64) = 64.
			int deltaSamples = lcm(jesd204Params.M * jesd204Params.Np * jesd204Params.S, jesd204Params.L * 32);

			deltaSamples = lcm(deltaSamples, 8 * jesd204Params.F);

			sampleMultiple = lcm(deltaSamples / (jesd204Params.Np * jesd204Params.M), minSamplesPerDac);

			var lm = jesd204Params.M * jesd204Params.Np * sampleMultiple / 32;

			// Continuing the example, lm = 2 * 16 * 64 / 32 = 64, so Ceiling(16 / 64) = 1 and
			// minSamples = 64.
			minSamples = (int)Math.Ceiling(16d / lm) * sampleMultiple;


			return false;
		}
	}
}
