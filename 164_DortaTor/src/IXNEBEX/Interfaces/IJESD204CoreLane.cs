/*
 * Describes one JESD204 lane by its lane number and an inversion flag.
 */
namespace DortaTor.IXNEBEX.Interfaces
{
    public interface IJESD204CoreLane
    {
        bool IsInverted { get; set; }
        uint LaneNumber { get; set; }
    }
}
