/*
 * Lets an object monitor one BlockPort that can be read or replaced.
 */
namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    public interface IBlockPortMonitor
    {
        BlockPort MonitorPort { get; set; }
    }
}
