/*
 * Passes only when the number of rows equals M and every row has the first row's length; otherwise
 * it stores the reason in Message and returns false.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{
	/// <summary>
	/// Validation that the vector dimensions are valid for the given Jesd204Patams.
	/// </summary>
	public class ValidationItemVectorDimensions<TData> : IValidatonItem<TData>
	{
		public ValidationItemVectorDimensions()
		{
			Name = "Checks for valid vector dimensions.";
		}

		public string Name { get; }

		public bool Validate(TData[][] vector, IJesd204Params jesd204Params)
		{
			// Validate number of vector sizes
			var numberOfDacs = vector.GetLength(0);
			// An empty vector passes this check only when M is zero, and then the length loop is
			// skipped.
			if (numberOfDacs != jesd204Params.M)
			{
				this.Message = "JESD204 M parameter must equal the number of DACs in input vector.";
				return false;
			}
			int numDataPoints = 0;
			for (var dac = 0; dac < numberOfDacs; dac++)
			{
				// The first row sets the reference length that later rows are compared with.
				if (dac == 0)
				{
					numDataPoints = vector[dac].Length;
				}
				else if (numDataPoints != vector[dac].Length)
				{
					Message = "The vector length of all DAC must be the same.";
					return false;
				}
			}

			Message = "OK";
			return true;
		}

		public string Message { get; private set; }
	}
}
