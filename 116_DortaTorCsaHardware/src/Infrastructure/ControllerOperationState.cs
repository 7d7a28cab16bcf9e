namespace DortaTor.Csa.Hardware.Infrastructure
{
	/// <summary>
	/// Represents the various states an <see cref="IController"/> instance can be in during an operation.
	/// </summary>
	public enum ControllerOperationState
	{
		/// <summary>
		/// The controller is idle.
		/// </summary>
		Idle,

		/// <summary>
		/// The controller is working.
		/// </summary>
		Working,

		/// <summary>
		/// The controller is retrying a failed operation.
		/// </summary>
		Retrying,

		/// <summary>
		/// An error has occured with the controller.
		/// </summary>
		ErrorOccurred,

		/// <summary>
		/// The operation has been canceled.
		/// </summary>
		Canceled,

		/// <summary>
		/// The conroller has completed its operation.
		/// </summary>
		Complete,
	}
}
