/*
 * Names the five I/O ports, whose integer values 0 to 4 are passed to the native port calls.
 */
namespace DortaTor.Csa.Hardware.ClockSupport.DriverInterface
{
    public enum FX2IOPort
    {
        PortA = 0,
        PortB = 1,
        PortC = 2,
        PortD = 3,
        PortE = 4
    }
}
