namespace DortaTor.Csa.Hardware.Infrastructure
{
	/// <summary>
	/// Indicates the intended use of attached hardware.
	/// </summary>
	public enum HardwareUsage
	{
		/// <summary>
		/// Indicates product evaluation.
		/// </summary>
		ProductEvaluation = 0,

		/// <summary>
		/// Indicates system demonstration.
		/// </summary>
		SystemDemonstration = 1,

		/// <summary>
		/// Indicates controller usage.
		/// </summary>
		Controller = 2,

		/// <summary>
		/// Indicates interposer usage.
		/// </summary>
		Interposer = 3,

		/// <summary>
		/// Indicates an unknown or unassigned state.
		/// </summary>
		Unknown = 4,
	}
}
