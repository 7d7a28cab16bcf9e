/*
 * Reports virtualness as a HardwareVirtualState value rather than a bool.
 */
using DortaTor.Csa.Hardware.Enumerations;

namespace DortaTor.Csa.Hardware.Interfaces
{
    public interface IVirtualStateControl
    {
        HardwareVirtualState IsVirtual { get; }
    }
}
