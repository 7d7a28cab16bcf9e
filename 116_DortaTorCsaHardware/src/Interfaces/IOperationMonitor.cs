using System;
using DortaTor.Csa.Hardware.Enumerations;

namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Tracks the state, message and captured exception of one long-running operation, and allows
    /// it to be cancelled.
    /// </summary>
    public interface IOperationMonitor
    {
        event EventHandler<OperationEventArgs> OperationStateChanged;

        /// <summary>
        /// Holds the exception captured by PostOperationException until it is cleared.
        /// </summary>
        Exception OperationException { get; }

        ControllerOperationState OperationState { get; }

        string OperationMessage { get; }

        /// <summary>
        /// Requests cancellation of the monitored operation.
        /// </summary>
        void Cancel();

        /// <summary>
        /// See <see cref="ClearAllExceptions"/>
        /// </summary>
        void ClearException();

        /// <summary>
        /// Calling this function clears the private operation exception(s) field.
        /// You must call this function after processing the exception or error.
        /// </summary>
        void ClearAllExceptions();

        /// <summary>
        /// Sets OperationState and OperationMessage together, so listeners on OperationStateChanged
        /// see both values.
        /// </summary>
        void UpdateOperationState(ControllerOperationState state, string message);

        /// <summary>
        /// Wait until the operation has completed. Throws an exception if it has errored.
        /// </summary>
        /// <param name="milliTimeout"></param>
        /// <returns>True on success, false on timeout.</returns>
        bool Wait(Int32 milliTimeout);

        /// <summary>
        /// This function will capture the exception in the operation object, and optionally emit a log message. You can read the exception on the caller side by
        /// accessing the OperationException property.
        /// You should only need to call this function if the functions are syncronous wrappers around asyncronous calls.
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="message"></param>
        /// <returns>The exception given.</returns>
        Exception PostOperationException(Exception ex, string message);
    }
}
