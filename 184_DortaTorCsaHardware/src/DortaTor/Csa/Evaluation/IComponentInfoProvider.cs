/*
 * Declares one read-only property through which an implementer exposes its component information.
 */
using DortaTor.Csa.Config;
using DortaTor.Csa.Protocol;
using DortaTor.Csa.Protocol.Spi;

namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// Supplies component information
    /// </summary>
    public interface IComponentInfoProvider
    {
        IComponentInfo Info { get; }
    }
}
