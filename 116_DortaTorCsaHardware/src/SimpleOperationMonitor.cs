/*
 * Tracks the state, message and a stack of exceptions for one controller operation, and raises
 * OperationStateChanged on each update or posted exception. All fields are guarded by syncObj,
 * which derived classes reach through SyncObj, and events are raised after the lock is released.
 * Wait blocks a caller until a Complete, ErrorOccurred, Canceled or Idle update arrives or the
 * timeout passes. While any exception is stored, OperationState reports ErrorOccurred whatever
 * state was last set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;

namespace DortaTor.Csa.Hardware
{
    public class SimpleOperationMonitor : IOperationMonitor
    {
        /// <summary>
        /// Exceptions are stacked: OperationException is the most recent one, and clearing removes
        /// from the end.
        /// </summary>
        List<Exception> exceptionList = new List<Exception>();
        ControllerOperationState operationState;
        string message = String.Empty;
        object syncObj = new object();

        public event EventHandler<OperationEventArgs> OperationStateChanged;

        public SimpleOperationMonitor()
        {

        }

        public virtual Exception OperationException
        {
            get 
            {
                lock (syncObj)
                {
                    if (exceptionList.Count > 0)
                        return exceptionList.Last();
                    else
                        return null;
                }
            }
        }

        public ControllerOperationState OperationState
        {
            get 
            {
                lock (syncObj)
                {
                    // The nested lock taken through OperationException works because Monitor locks
                    // are reentrant. After PostOperationException followed by
                    // UpdateOperationState(Complete), this still returns ErrorOccurred until the
                    // exception is cleared.
                    if (OperationException != null)
                        return ControllerOperationState.ErrorOccurred;
                    else
                        return operationState;
                }
            }
        }

        public string OperationMessage
        {
            get 
            {
                lock (syncObj)
                {
                    return message;  
                }
            }
        }

        protected object SyncObj
        {
            get { return syncObj; }
        }

        public virtual void Cancel()
        {
            
        }

        /// <summary>
        /// Removes only the newest exception and resets to Idle only if none remain. With two
        /// stored, one call leaves the state reporting ErrorOccurred and raises no event.
        /// </summary>
        public void ClearException()
        {
            lock (syncObj)
            {
                if (OperationException != null)
                    exceptionList.Remove(exceptionList.Last());

                if (OperationException == null)
                    UpdateOperationState(ControllerOperationState.Idle, "Errors all cleared");
            }
        }

        /// <summary>
        /// Empties the stack and always reports Idle, raising the event even when no exception was
        /// stored.
        /// </summary>
        public void ClearAllExceptions()
        {
            lock (syncObj)
            {
                while (OperationException != null)
                {
                    exceptionList.Remove(exceptionList.Last());
                }

                UpdateOperationState(ControllerOperationState.Idle, "Errors all cleared");
            }
        }

        /// <summary>
        /// The event is raised outside the lock, so syncObj is not held while subscribers run.
        /// </summary>
        public void UpdateOperationState(ControllerOperationState state, string message)
        {
            OperationEventArgs stateChangeEvent = new OperationEventArgs(state, message);
            lock (syncObj)
            {
                this.message = message;
                this.operationState = state;
            }

            if (stateChangeEvent != null)
                stateChangeEvent.Raise(this, ref OperationStateChanged);
        }

        /// <summary>
        /// Returns true at once if the last set state is already terminal; otherwise it waits up to
        /// milliTimeout for a terminal update. The handler is attached before the check, so an
        /// update arriving in between still signals the AutoResetEvent.
        /// </summary>
        public bool Wait(int milliTimeout)
        {
            bool success = false;
            System.Threading.AutoResetEvent operationStatusUpdated = new System.Threading.AutoResetEvent(false);

            EventHandler<OperationEventArgs> operationDidEnd = ((sender, e) =>
            {
                if (e.State == ControllerOperationState.Complete || e.State == ControllerOperationState.ErrorOccurred || e.State == ControllerOperationState.Canceled || e.State == ControllerOperationState.Idle)
                {
                    try
                    {
                        operationStatusUpdated.Set();
                    }
                    catch (ObjectDisposedException)
                    {
                        // The wait has already returned; nothing is waiting on this handle.
                    }
                }

            });

            OperationStateChanged += operationDidEnd;

            if (operationState == ControllerOperationState.Complete || operationState == ControllerOperationState.ErrorOccurred || operationState == ControllerOperationState.Canceled || operationState == ControllerOperationState.Idle)
            {
                success = true;
            }
            else if (operationStatusUpdated.WaitOne(milliTimeout))
            {
                success = true;
            }

            OperationStateChanged -= operationDidEnd;
            operationStatusUpdated.Dispose();
            return success;
        }

        /// <summary>
        /// The event args are built inside the lock, so they carry exactly the state and message
        /// just stored. The same exception object is returned to the caller.
        /// </summary>
        public virtual Exception PostOperationException(Exception ex, string message)
        {
            OperationEventArgs stateChangeEvent;
            lock (syncObj)
            {
                this.exceptionList.Add(ex);
                this.message = message;
                operationState = ControllerOperationState.ErrorOccurred;
                stateChangeEvent = new OperationEventArgs(operationState, message);
            }

            stateChangeEvent.Raise(this, ref OperationStateChanged);

            return ex;
        }
    }
}
