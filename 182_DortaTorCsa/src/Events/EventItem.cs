namespace DortaTor.Csa.Events
{
    using System;

    using DortaTor.Csa.Extensions;

    /// <summary>EventItem&lt;TEventArgs&gt; class.</summary>
    /// <typeparam name="TEventArgs">The EventArgs type.</typeparam>
    internal class EventItem<TEventArgs> : IEventItem
        where TEventArgs : EventArgs
    {
        /// <summary>Initializes a new instance of the EventItem&lt;TEventArgs&gt; class.</summary>
        /// <param name="handler">The event handler.</param>
        /// <param name="sender">The event sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        internal EventItem(EventHandlerObject<TEventArgs> handler, object sender, TEventArgs eventArgs)
        {
            // Only the handler is required. sender and eventArgs may be null and are stored as
            // given.
            handler.AssertNotNull("handler");

            this.handler = handler;
            this.sender = sender;
            this.eventArgs = eventArgs;
        }

        /// <summary>Gets the event handler object.</summary>
        public IEventHandlerObject Handler
        {
            get
            {
                return this.handler;
            }
        }

        /// <summary>Gets the event sender.</summary>
        public object Sender
        {
            get
            {
                return this.sender;
            }
        }

        /// <summary>Gets the event arguments.</summary>
        public TEventArgs EventArgs
        {
            get
            {
                return this.eventArgs;
            }
        }

        /// <summary>Gets the event arguments.</summary>
        EventArgs IEventItem.EventArgs
        {
            // Exposes the arguments as the base EventArgs so the untyped queue of IEventItem can
            // read them without knowing TEventArgs.
            get
            {
                return this.eventArgs;
            }
        }

        /// <summary>Performs the event callback from the queue.</summary>
        /// <param name="mediator">The mediator.</param>
        public void Invoke(EventMediator mediator)
        {
            mediator.AssertNotNull("mediator");
            // Replayed events go back through the mediator, so an override of DoRaiseHandler
            // applies to queued events as well as immediate ones.
            mediator.RaiseHandler(this.handler, this.sender, this.eventArgs);
        }

        /// <summary>
        /// The event handler to be signaled.
        /// </summary>
        private readonly EventHandlerObject<TEventArgs> handler;

        /// <summary>The event sender.</summary>
        private readonly object sender;

        /// <summary>The event arguments.</summary>
        private readonly TEventArgs eventArgs;
    }
}
