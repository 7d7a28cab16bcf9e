/*
 * Ways a band locates its tone, with explicit integer values 0, 1 and 2.
 */
namespace DortaTor.Csa.Analysis.Enumerations
{
    public enum LocateMethod:int
    {
        Frequency=0,
        MaxPower=1,
        NextMaxPower=2
    }
}
