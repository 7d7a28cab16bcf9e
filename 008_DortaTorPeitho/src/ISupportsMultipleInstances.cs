/*
 * Lets an implementer expose a settable unsigned DeviceIndex.
 */
namespace DortaTor.Peitho
{
    public interface ISupportsMultipleInstances
    {
        uint DeviceIndex { get; set; }
    }
}
