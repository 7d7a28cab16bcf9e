/*
 * Lets an object expose its hardware state control through one property.
 */
namespace DortaTor.Csa.Hardware.Interfaces
{
    public interface IHardwareStateControllable
    {
        IHardwareStateControl StateControl { get; }
    }
}
