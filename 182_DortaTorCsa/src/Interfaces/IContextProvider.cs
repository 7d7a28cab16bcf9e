/*
 * Exposes the current IObjectNode context and raises ContextChanged when that context is replaced.
 */
using System;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Interfaces
{
    public interface IContextProvider
    {
        IObjectNode Context { get; }
        event EventHandler<EventArgs> ContextChanged;
    }
}
