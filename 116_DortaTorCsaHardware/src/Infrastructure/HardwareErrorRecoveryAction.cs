namespace DortaTor.Csa.Hardware.Infrastructure
{
	/// <summary>
	/// Provides some recovery options available in the case of a <see cref="HardwareExceptionArgs"/>
	/// exception.
	/// </summary>
	public enum HardwareErrorRecoveryAction
	{
		/// <summary>
		/// A failure occured on API level, so no recovery is possible and the program should be restarted.
		/// </summary>
		FatalResetApplication = 0,

		/// <summary>
		/// A failure occured on hardware level and the hardware should be restarted.
		/// </summary>
		FatalResetTargetHardware = 1,

		/// <summary>
		/// The hardware is operating normally, but indicates an error which should be simply retried.
		/// </summary>
		WarnRetryOperation = 2,

		/// <summary>
		/// The selected hardware does not support the function and no recovery is possible.
		/// </summary>
		WarnOperationNotSupported = 3,

		/// <summary>
		/// The hardware is operating normally, but wants to return a warning.
		/// </summary>
		WarnAndProceed = 4,
	}
}
