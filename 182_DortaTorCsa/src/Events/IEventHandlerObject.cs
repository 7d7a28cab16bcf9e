/*
 * Exposes the handler an event item calls, held as an untyped Delegate.
 */
using System;

namespace DortaTor.Csa.Events
{
    public interface IEventHandlerObject
    {
        Delegate Action { get; }
    }
}
