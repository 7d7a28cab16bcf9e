using System;
namespace DortaTor.Csa.Analysis.Enumerations
{
	/// <summary>
	/// Specifies the available window types that can be applied to data sets.
	/// </summary>
	public enum SignalWindowingMode
	{
		/// <summary>
		/// The window type is set to none.
		/// </summary>
		None,

		/// <summary>
		/// The window type is set to Blackman-Harris 4-Term.
		/// </summary>
		BH4,

		/// <summary>
		/// The window type is set to Hanning.
		/// </summary>
		Hann,

		/// <summary>
		/// The window type is set to Blackman-Harris 7-Term.
		/// </summary>
		BH7,

		/// <summary>
		/// Same as BH7 with coherent-gain scaling.
		/// </summary>
		[Obsolete("Use the IFFTSettings.UseScaledWindowing instead with BH7")]
		BH7CGScaled,

		/// <summary>
		/// The modes from here on have no coefficients of their own. GetWindowArray falls back to a
		/// rectangle window for them.
		/// </summary>
		Hamming,
		Blackman,
		ExactBlackman,
		BlackmanHarris,
		FlatTop,
		LowSidelobe
	}
}
