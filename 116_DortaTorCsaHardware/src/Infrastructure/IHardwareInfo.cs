namespace DortaTor.Csa.Hardware.Infrastructure
{
	/// <summary>
	/// For distribution only - Provides information about the attached hardware device.
	/// </summary>
	public interface IHardwareInfo
	{
		/// <summary>
		/// Gets the intended use of attached hardware.
		/// </summary>
		HardwareUsage Usage { get; }

		/// <summary>
		/// Gets the hardware ID of the hardware device or communication port.
		/// </summary>
		string HardwareId { get; }

		/// <summary>
		/// For distribution only - Gets a list of supported functions.
		/// </summary>
		string Compatibility { get; }
	}
}
