namespace DortaTor.Csa.Hardware.Infrastructure
{
	/// <summary>
	/// Identifies the source code layer where a hardware exception occurred.
	/// </summary>
	public enum HardwareExceptionSource
	{
		/// <summary>
		/// Enumerator indicating an exception has come from the Driver API.
		/// </summary>
		Driver = 0,

		/// <summary>
		/// Enumerator indicating an exception has come from the DriverInterface.
		/// </summary>
		DriverInterface = 1,

		/// <summary>
		/// Enumerator indicating an exception has come from the Hardware Access API.
		/// </summary>
		Api = 2,

		/// <summary>
		/// Enumerator indicating an exception has come from the Integration (CLR) layer.
		/// </summary>
		Integration = 3,
	}
}
