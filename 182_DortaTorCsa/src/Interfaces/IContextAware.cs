/*
 * Implemented by objects that can be given an IObjectNode as their context.
 */
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Interfaces
{
    public interface IContextAware
    {
        IObjectNode Context { get; set; }
    }
}
