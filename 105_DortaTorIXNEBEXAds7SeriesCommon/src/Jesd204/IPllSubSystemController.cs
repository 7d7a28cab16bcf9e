/*
 * Exposes both PLL controllers plus two selectors that return a PllController, one chosen by
 * reference clock number and one by serial line rate.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public interface IPllSubSystemController : IController
    {
        QPllController QPll { get; }

        CPllController CPll { get; }

        PllController GetRequiredPll(int refClockNum);

        PllController SelectPll(double serialLineRate);
    }
}
