namespace DortaTor.Csa.Analysis.Enumerations
{
	/// <summary>
	/// Defines the Y axis units in dB
	/// </summary>
	public enum FFTYAxisUnits
	{
		/// <summary>
		/// dB Units
		/// </summary>
		dB,

		/// <summary>
		/// dB full scale units
		/// </summary>
		dBFullScale,

		/// <summary>
		/// dBm Units
		/// </summary>
		dBm,

		/// <summary>
		/// dBW Units
		/// </summary>
		dBW
	}
}
