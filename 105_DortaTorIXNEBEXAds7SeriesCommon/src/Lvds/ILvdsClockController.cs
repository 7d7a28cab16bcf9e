/*
 * Read-only LVDS clock status: reference and FMC frequencies, reference-loss and PLL-lock flags.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Lvds
{
    public interface ILvdsClockController
    {
        double RefClockFreq { get; }
        double FmcClockFreq { get; }
        bool IsRefLost { get; }
        bool IsPllLocked { get; }
    }
}
