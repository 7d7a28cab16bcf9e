using System.Collections.Generic;

namespace DortaTor.Csa.Analysis
{
	/// <summary>
	/// The bands of one FFT analysis, in the order they are evaluated.
	/// </summary>
	public class FrequencyBandList : List<FrequencyBand>
	{
	}
}
