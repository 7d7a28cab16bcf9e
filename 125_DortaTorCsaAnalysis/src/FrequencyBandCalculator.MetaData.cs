using DortaTor.Csa.Evaluation.Data.Interfaces;

namespace DortaTor.Csa.Analysis
{
	public partial class FrequencyBandCalculator
	{
		/// <summary>
		/// Takes the calculator's settings from the capture's metadata; here there are none.
		/// </summary>
		public virtual void SetParametersFromMetaData(IDataMetaInformation dmi)
		{
		}
	}
}
