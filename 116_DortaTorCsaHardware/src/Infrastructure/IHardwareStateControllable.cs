namespace DortaTor.Csa.Hardware.Infrastructure
{
	/// <summary>
	/// For distribution only - Provides hardware controller state and reset control.
	/// </summary>
	public interface IHardwareStateControllable
	{
		/// <summary>
		/// Gets an <see cref="IHardwareStateControl"/> instance for hardware controller.
		/// </summary>
		IHardwareStateControl StateControl { get; }
	}
}
