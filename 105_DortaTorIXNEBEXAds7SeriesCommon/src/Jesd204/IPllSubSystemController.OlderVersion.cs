/*
 * PLL control contract: it checks line rates, reads clock and ADC rates, configures a direction's
 * PLL from line rate, reference clock and PLL choice, and picks a PLL automatically or the lowest
 * one a line rate requires.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public interface IPllSubSystemController : IController
    {
        bool IsLineRateValid(double lineRate);
        double GetClockRate(Direction direction, int pllNum);
        double GetAdcRate();
        void Configure(Direction direction, double lineRate, int refClockNum, 
            SerDesController.PllSelect pllSelect);
        SerDesController.PllSelect GetLowestRequiredPll(Direction direction, double lineRate);
        int RequiredRefClockSource(Direction direction);
        SerDesController.PllSelect AutoSelectPll(Direction direction, double lineRate);
    }
}
