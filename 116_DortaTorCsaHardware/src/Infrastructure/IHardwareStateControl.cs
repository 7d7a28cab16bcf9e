namespace DortaTor.Csa.Hardware.Infrastructure
{
	using System;

	/// <summary>
	/// Represents an object which provides hardware controller polling control and hardware reset control.
	/// </summary>
	public interface IHardwareStateControl
	{
		/// <summary>
		/// Occurs when <see cref="IHardwareStateControl.CurrentState"/> changes.
		/// </summary>
		event EventHandler<EventArgs> StateChanged;

		/// <summary>
		/// Gets the current HW controller state.
		/// </summary>
        Csa.Hardware.Enumerations.HardwareState CurrentState { get; }

		/// <summary>
		/// Gets a value indicating whether or not polling control is allowed.
		/// </summary>
		bool CanCheckState { get; }

		/// <summary>
		/// Gets a value indicating whether or not reset control is allowed.
		/// </summary>
		bool CanReset { get; }

		/// <summary>
		/// Gets or sets a value indicating whether or not state polling is allowed when
		/// <see cref="IHardwareStateControl.StartPollingState"/> method is called.
		/// </summary>
		bool AllowStatePolling { get; set; }

		/// <summary>
		/// Checks <see cref="IHardwareStateControl.CurrentState"/> once immediately.
		/// </summary>
		void CheckState();

		/// <summary>
		/// Performs a hardware controller reset.
		/// </summary>
		void Reset();

		/// <summary>
		/// Starts polling hardware controller state if <see cref="IHardwareStateControl.AllowStatePolling"/> is <c>true</c>.
		/// </summary>
		void StartPollingState();

		/// <summary>
		/// Stops polling hardware controller state.
		/// </summary>
		void StopPollingState();
	}
}
