using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using System;
using System.Threading;

namespace DortaTor.Csa.Hardware
{
    /// <summary>
    /// The Operation Monitor object is a type that facilitates operation tracking of long running processes, results between threads and cancel support.
    /// It generally reflects the state and progress of a given operation that may be executing across multiple threads. The operation monitor is useful 
    /// for implementing interactive behaviors that rely on data collection from several listener objects and for operations involving external dependencies
    /// such as dialog boxes or tasks that should be cancelable or not occur because of a problem found during data capture.
    /// </summary>
    public class OperationMonitorProxy : IOperationMonitor
    {
        /// <summary>
        /// Null until a real monitor is attached. While null, this proxy keeps its own state and
        /// message and raises its own events.
        /// </summary>
        private IOperationMonitor realMonitor = null;
        private ControllerOperationState operationState = default(ControllerOperationState);
        private string message = string.Empty;
        /// <summary>
        /// Guards realMonitor, operationState and message. Events are raised after the lock is
        /// released, so subscribers never run while it is held.
        /// </summary>
        private object syncObj = new object();
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public OperationMonitorProxy()
        {
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public OperationMonitorProxy(IOperationMonitor realMonitor)
        {
            RealMonitor = realMonitor;
        }


        /// <summary>
        /// Operation State Changed
        /// </summary>
        public event EventHandler<OperationEventArgs> OperationStateChanged;
        

        public virtual Exception OperationException
        {
            get
            {
                lock ( syncObj )
                {
                    // The proxy holds no exception of its own, so with no real monitor this is
                    // always null.
                    return ( realMonitor == null ? null : realMonitor.OperationException );
                }
            }
        }


        public ControllerOperationState OperationState
        {
            get
            {
                lock ( syncObj )
                {
                    return ( operationState );
                }
            }
        }


        /// <summary>
        /// Controller operation(s) may be asynchronous and 
        /// in such cases this property should be checked.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This property is set at the beginning of the operation.
        /// When the state indicates ControllerOperationState.Canceled, 
        /// the client can use this to determine that cancel action was 
        /// completed.
        /// </para>
        /// </remarks>
        public string OperationMessage
        {
            get
            {
                lock ( syncObj )
                {
                    return ( message );
                }
            }
        }


        /// <summary>
        /// The monitor to which the operations of this proxy are forwarded.
        /// </summary>
        public IOperationMonitor RealMonitor
        {
            get
            {
                // Read without the lock, so a caller may see a monitor that is being replaced at
                // the same moment.
                return ( realMonitor );
            }
            set
            {
                lock ( syncObj )
                {
                    if ( realMonitor != null )
                    {
                        // Unsubscribe from the old monitor before switching. Otherwise events from
                        // both monitors would reach this proxy's subscribers.
                        realMonitor.OperationStateChanged -= this.HandleRealOperationStateChanged;
                    }

                    realMonitor = value;

                    if ( realMonitor != null )
                    {
                        realMonitor.OperationStateChanged += this.HandleRealOperationStateChanged;
                        // Take a snapshot of the new monitor's state so readers see it at once,
                        // before its next event arrives. A null value keeps the last cached state.
                        operationState = realMonitor.OperationState;
                        message = realMonitor.OperationMessage;
                    }
                }
            }
        }


        public void Cancel()
        {
            RealMonitor?.Cancel();
        }


        public void ClearException()
        {
            RealMonitor?.ClearException();
        }


        public void ClearAllExceptions()
        {
            RealMonitor?.ClearAllExceptions();
        }


        public void UpdateOperationState( ControllerOperationState state, string message )
        {
            OperationEventArgs eventArgs = null;
            IOperationMonitor monitor = null;

            lock ( syncObj )
            {
                if ( realMonitor != null )
                {
                    // When a real monitor is attached, the local state changes only through
                    // HandleRealOperationStateChanged, which echoes the real monitor's event.
                    // Raising here as well would notify subscribers twice.
                    monitor = realMonitor;
                }
                else
                {
                    eventArgs = new OperationEventArgs( state, message );
                    this.message = message;
                    operationState = state;
                }
            }

            if ( monitor != null )
            {
                monitor.UpdateOperationState( state, message );
            }

            if ( eventArgs != null )
            {
                // Raised outside the lock so a handler that calls back into this proxy cannot
                // deadlock.
                eventArgs.Raise( this, ref OperationStateChanged );
            }
        }


        public bool Wait( int milliTimeout )
        {
            bool status = false;
            // The handler is subscribed before the state is checked. A terminal state that arrives
            // between the check and the wait is then still caught.
            AutoResetEvent operationStatusUpdated = new AutoResetEvent( false );
            EventHandler<OperationEventArgs> localHandler 
                = delegate ( object sender, OperationEventArgs e )
                    {
                        if ( ( e.State == ControllerOperationState.Complete ) ||
                                ( e.State == ControllerOperationState.ErrorOccurred ) ||
                                ( e.State == ControllerOperationState.Canceled ) ||
                                ( e.State == ControllerOperationState.Idle ) )
                        {
                            try
                            {
                                operationStatusUpdated.Set();
                            }
                            catch ( ObjectDisposedException )
                            {
                                // Wait has already returned.
                            }
                        }
                    };
            this.OperationStateChanged += localHandler;

            // Complete, ErrorOccurred, Canceled and Idle all count as finished. Idle counts too,
            // so waiting on a monitor that never started returns true at once.
            if ( ( operationState == ControllerOperationState.Complete ) ||
                       ( operationState == ControllerOperationState.ErrorOccurred ) ||
                       ( operationState == ControllerOperationState.Canceled ) ||
                       ( operationState == ControllerOperationState.Idle ) )
            {
                status = true;
            }
            else if ( operationStatusUpdated.WaitOne( milliTimeout ) )
            {
                status = true;
            }

            // Always detach the local handler, on success and on timeout, so repeated Wait calls
            // do not pile up handlers.
            OperationStateChanged -= localHandler;
            operationStatusUpdated.Dispose();

            return ( status );
        }


        /// <remarks>
        /// Centralizing the construction of our exceptions in the monitor allows 
        /// for other components to pick up the last generated exception, 
        /// rather than having to maintain a reference to the exception.
        /// </remarks>
        public Exception PostOperationException( Exception ex, string message )
        {
            OperationEventArgs eventArgs = null;
            IOperationMonitor monitor = RealMonitor;

            if ( monitor != null )
            {
                // The real monitor owns the exception, so the proxy's state is updated only
                // through the forwarded event.
                return monitor.PostOperationException( ex, message );
            }

            lock ( syncObj )
            {
                this.message = message;
                operationState = ControllerOperationState.ErrorOccurred;
                eventArgs = new OperationEventArgs( ControllerOperationState.ErrorOccurred, message );
            }

            if ( eventArgs != null )
            {
                eventArgs.Raise( this, ref OperationStateChanged );
            }

            // The same exception is returned so callers can write "throw
            // monitor.PostOperationException(ex, msg)".
            return ( ex );
        }


        /// <summary>
        /// Mirrors the real monitor's state, then re-raises the same args with this proxy as
        /// sender.
        /// </summary>
        private void HandleRealOperationStateChanged( object sender, OperationEventArgs e )
        {
            lock ( syncObj )
            {
                message = e.Message;
                operationState = e.State;
            }

            e.Raise( this, ref this.OperationStateChanged );
        }
    }
}
