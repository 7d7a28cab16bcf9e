using System;


namespace DortaTor.Csa.Events
{
    /// <summary>
    /// A queued event: its handler, sender and arguments, run through a mediator.
    /// </summary>
    interface IEventItem
    {
        IEventHandlerObject Handler { get; }

        object Sender { get; }

        EventArgs EventArgs { get; }

        // The mediator that's invoking the event.
        void Invoke(EventMediator mediator);
    }
}
