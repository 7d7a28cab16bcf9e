namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public static class PllControllerFactory
    {
        /// <summary>
        /// Returns a CPllController based on the baseRegIo given.
        /// </summary>
        public static CPllController CreateCpllController(IAds7FpgaRegIo baseRegIo, IAds7FpgaRegIo jesd204RegIo)
        {
            Ads7SeriesFpgaInfo fpgaInfo= Ads7SeriesFpgaFinder.GetInfo(baseRegIo);

            // The board id picks the maximum input frequency and whether the CPLL has DRP
            // registers.
            if (fpgaInfo.BoardId == "ADS7-V1" || fpgaInfo.BoardId == "ADS7-V2")
                return new CPllController(jesd204RegIo, 200000000, true);
            else if (fpgaInfo.BoardId == "ADS8-V1")
                return new CPllController(jesd204RegIo, 250000000, false);
            else // We don't know this board but we'll try to support it by defaulting to one version.
                return new CPllController(jesd204RegIo, 200000000, true);
        }

        /// <summary>
        /// Returns a QPllController based on the baseRegIo given.
        /// </summary>
        public static QPllController CreateQpllController(IAds7FpgaRegIo baseRegIo, IAds7FpgaRegIo jesd204RegIo)
        {
            Ads7SeriesFpgaInfo fpgaInfo = Ads7SeriesFpgaFinder.GetInfo(baseRegIo);

            // QPLL reference frequency is chosen per board in the same way, with the same
            // fallback.
            if (fpgaInfo.BoardId == "ADS7-V1" || fpgaInfo.BoardId == "ADS7-V2")
                return new QPllController(jesd204RegIo, 312500000);
            else if (fpgaInfo.BoardId == "ADS8-V1")
                return new QPllController(jesd204RegIo, 375000000);
            else // We don't know this board but we'll try to support it by defaulting to one version.
                return new QPllController(jesd204RegIo, 312500000);
        }
    }
}
