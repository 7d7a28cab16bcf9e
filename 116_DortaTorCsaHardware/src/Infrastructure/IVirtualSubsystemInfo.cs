namespace DortaTor.Csa.Hardware.Infrastructure
{
	/// <summary>
	/// For distribution only - Provides access to virtual subsystem information.
	/// </summary>
	public interface IVirtualSubsystemInfo
	{
		/// <summary>
		/// Gets or sets the virtual subsystem being targeted.
		/// </summary>
		string VirtualSubsystem { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the virtual subsystem is debug only or available for
		/// both debug and release.
		/// </summary>
		bool IsVirtualSubsystemDebugOnly { get; set; }
	}
}
