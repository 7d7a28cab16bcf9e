/*
 * Maps an eval board display name to the subclass that holds that board's mode table. Callers
 * reach it through a lazily created shared instance from GetInstance. One leading asterisk is
 * stripped first, and names it does not know raise ArgumentException.
 */
using System;
using DortaTor.IXNEBEX.Ads7SeriesCommon;

namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1
{
    public class EvalBoardDeviceModesFactory
    {
        private static EvalBoardDeviceModesFactory _instance;

        private EvalBoardDeviceModesFactory()
        { }

        /// <summary>
        /// Each call builds a new modes object. A null name throws NullReferenceException at the
        /// Length check.
        /// </summary>
        public EvalBoardDeviceModes CreateEvalBoardDeviceModes(string evalBoardDisplayName)
        {
            // Vector templates use the following naming convention for eval boards:
            // *EVB_NAME
            // So we need to remove leading "*" from EvalBoard DisplayName to find the correct calsses
            // that implement this EvalBoard
            if (evalBoardDisplayName.Length > 1 && evalBoardDisplayName.StartsWith("*"))
            {
                // The length check keeps a bare "*" as it is, so it falls through to the
                // exception.
                evalBoardDisplayName = evalBoardDisplayName.Substring(1);
            }

            // Both names get the AD9144 table. The non-short-circuit | evaluates both comparisons
            // but gives the same result as ||.
            if (evalBoardDisplayName == "AD9144" | evalBoardDisplayName == "AD80314")
            {
                return new EvalBoardDeviceModes_AD9144();
            }

            if (evalBoardDisplayName == "AD9135")
            {
                return new EvalBoardDeviceModes_AD9135();
            }

            if (evalBoardDisplayName == "AD9136")
            {
                return new EvalBoardDeviceModes_AD9136();
            }

            if (evalBoardDisplayName == "AD9152")
            {
                return new EvalBoardDeviceModes_AD9152();
            }

            if (evalBoardDisplayName == "AD9154")
            {
                return new EvalBoardDeviceModes_AD9154();
            }

            // Comparisons are exact and case-sensitive, so for example "ad9144" or " AD9144" ends
            // up here.
            throw new ArgumentException("Unknown eval board: " + evalBoardDisplayName);
        }

        public static EvalBoardDeviceModesFactory GetInstance()
        {
            if (_instance == null)
            {
                _instance = new EvalBoardDeviceModesFactory();
            }

            return _instance;
        }
    }
}
