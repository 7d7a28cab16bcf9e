namespace DortaTor.Csa.Events
{
    using System;
    using System.Threading;

    using DortaTor.Csa.Extensions;

    /// <summary>
    /// EventHandlerObject&lt;TEventArgs&gt; object class
    /// </summary>
    /// <typeparam name="TEventArgs">The EventArgs type.</typeparam>
    public sealed class EventHandlerObject<TEventArgs> : IEventHandlerObject, IDisposable
        where TEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventHandlerObject{TEventArgs}" /> class.
        /// </summary>
        /// <param name="mediator">The EventMediator.</param>
        /// <param name="action">The event callback action.</param>
        internal EventHandlerObject(EventMediator mediator, Action<object, TEventArgs> action)
        {
            // Instances are created only by EventMediator, because the constructor is internal.
            // Both the mediator and the action are required.
            mediator.AssertNotNull("mediator");
            action.AssertNotNull("action");

            this.mediator = mediator;
            this.action = action;
        }

        /// <summary>
        /// The event callback action.
        /// </summary>
        public Delegate Action
        {
            get
            {
                return this.action;
            }
        }

        /// <summary>
        /// The callback function.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        public void CallBack(object sender, TEventArgs eventArgs)
        {
            // CompareExchange with null for both values never changes the field; it is used here
            // as an atomic read. The mediator is read once so that the null test and the
            // PostHandler call use the same reference, even if DisconnectMediator runs on another
            // thread.
            var currentMediator = Interlocked.CompareExchange(ref this.mediator, null, null);
            if (currentMediator != null)
            {
                // That an EventHandlerObject safely accesses its associated native code requires that
                //  notifications or event callbacks for an object not be made during finalization. 
                // Thus it is the responsibility of the EventMediator to queue events until it is instructed to resume event notification.
                currentMediator.PostHandler<TEventArgs>(this, sender, eventArgs);
            }
            else
            {
                // Once the handler is removed from the mediator, the callback runs directly on the
                // calling thread with no queuing. After dispose the action is released and nothing runs.
                var currentAction = this.action;
                if (currentAction != null)
                {
                    currentAction(sender, eventArgs);
                }
            }
        }

        /// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
        void IDisposable.Dispose()
        {
            // Dispose is reachable only through IDisposable. EventMediator.Dispose calls it that
            // way for every registered handler.
            this.DisconnectMediator();
            this.action = null;
        }

        /// <summary>Sets null to the mediator connection..</summary>
        internal void DisconnectMediator()
        {
            // The Exchange publishes the null to threads that read the field through
            // CompareExchange in CallBack.
            Interlocked.Exchange(ref this.mediator, null);
        }

        /// <summary>Performs the event call back.</summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        internal void DoAction(object sender, TEventArgs eventArgs)
        {
            // Bypasses the mediator. It is used when the mediator itself delivers an event, either
            // immediately or on replay.
            this.action(sender, eventArgs);
        }

        /// <summary>
        /// The <see cref="EventMediator" /> associated with the <see cref="EventHandlerObject{TEventArgs}" />.
        /// </summary>
        private EventMediator mediator;

        /// <summary>
        /// The event call back action.
        /// </summary>
        private Action<object, TEventArgs> action;
    }
}
