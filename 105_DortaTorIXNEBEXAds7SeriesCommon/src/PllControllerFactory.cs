/*
 * Builds the CPll and QPll controllers with board-dependent settings. The board ID is read through
 * the base register accessor, while each built controller gets the JESD204 accessor. Each method
 * has two named groups of boards plus a fallback that receives the same settings as the first
 * group.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class PllControllerFactory
    {
        public static CPllController CreateCpllController(Ads7FpgaRegIo baseRegIo, Ads7FpgaRegIo jesd204RegIo)
        {
            // The board ID is compared with ==, which is ordinal and case-sensitive, so any other
            // spelling takes the final else branch.
            Ads7SeriesFpgaInfo info = Ads7SeriesFpgaFinder.GetInfo(baseRegIo);

            if (info.BoardId == "ADS7-V1" || info.BoardId == "ADS7-V2")
            {
                return new CPllController(jesd204RegIo, 200e6, true);
            }
            else if (info.BoardId == "KCU105" || info.BoardId == "ADS8-V1")
            {
                return new CPllController(jesd204RegIo, 250e6, false);
            }
            else
            {
                return new CPllController(jesd204RegIo, 200e6, true);
            }
        }

        public static QPllController CreateQpllController(Ads7FpgaRegIo baseRegIo, Ads7FpgaRegIo jesd204RegIo)
        {
            Ads7SeriesFpgaInfo info = Ads7SeriesFpgaFinder.GetInfo(baseRegIo);

            if (info.BoardId == "ADS7-V1" || info.BoardId == "ADS7-V2")
            {
                // The second argument becomes the QPll's MaxInputFreq, as the QPllController
                // constructor shows.
                return new QPllController(jesd204RegIo, 312.5e6);
            }
            else if (info.BoardId == "KCU105" || info.BoardId == "ADS8-V1")
            {
                return new QPllController(jesd204RegIo, 375e6);
            }
            else
            {
                return new QPllController(jesd204RegIo, 312.5e6);
            }
        }
    }
}
