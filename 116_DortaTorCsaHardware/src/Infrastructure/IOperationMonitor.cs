namespace DortaTor.Csa.Hardware.Infrastructure
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using DortaTor.Csa.Exceptions;

	/// <summary>
	/// Represents the object for monitoring a <see cref="IController"/> status during 
	/// an operation.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Cancel", Justification = "Represents an action that can be canceled.")]
	public interface IOperationMonitor
	{
		/// <summary>
        /// Occurs whenever the value of 
        /// <see cref="IOperationMonitor.OperationState"/> changes.
		/// </summary>
		event EventHandler<OperationEventArgs> OperationStateChanged;

		/// <summary>
		/// Gets the exception associated with the current state, if any.
		/// </summary>
		Exception OperationException { get; }

		/// <summary>
		/// Gets the current <see cref="IController"/> operation state.
		/// </summary>
		ControllerOperationState OperationState { get; }

		/// <summary>
		/// Gets the last reported operation status message.
		/// </summary>
		string OperationMessage { get; }

		/// <summary>
		/// Cancels the current operation.
		/// </summary>
		void Cancel();

		/// <summary>
		/// Clears the current operation exception, if any.
		/// </summary>
		void ClearException();

		/// <summary>
		/// Clears all exceptions associated with the current operation.
		/// </summary>
		void ClearAllExceptions();

		/// <summary>
		/// Updates the operation state and reports the message.
		/// </summary>
		/// <param name="state">The new operation state.</param>
		/// <param name="message">The new operation state message.</param>
		void UpdateOperationState(ControllerOperationState state, string message);

		/// <summary>
		/// Waits the specified time for operation to finish before returning.
		/// </summary>
		/// <param name="milliTimeout">Time in milliseconds to wait for operation to finish.</param>
		/// <returns><c>true</c> if the operation finished, otherwise <c>false</c>.</returns>
		bool Wait(int milliTimeout);

		/// <summary>
		/// Posts the specified exception to monitor state.
		/// </summary>
		/// <param name="ex">The <see cref="Exception"/> to post.</param>
		/// <param name="message">A message describing the cause of the exeception.</param>
		Exception PostOperationException(Exception ex, string message);
	}
}
