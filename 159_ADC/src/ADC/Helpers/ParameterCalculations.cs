/*
 * Converts between chip parameter codes and the ratios they select, and derives DDC and converter
 * counts and the lane line rate. The two decimation maps are inverses of each other. The
 * code-to-value methods fall back to a fixed value rather than throwing on an unknown input.
 */
using System.Collections.Generic;
using System.Windows;

using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Transactions;

using ADC.Controllers;

namespace ADC.Helpers
{
    public static class ParameterCalculations
    {
        /// <summary>
        /// Inverse of Chip2DecMapper, mapping ratio to code: 24 maps to 11 because
        /// Chip2DecMapper[11] is 24.
        /// </summary>
        private static Dictionary<int, int> Dec2ChipMapper = new Dictionary<int, int>()
        {
            {1,0},   {2,1},   {4,2},  {8,3},
            {16,4},  {5,5},  {10,6},  {15,7},
            {3,8},   {6,9},   {12,10},  {24,11},
            {48,12}, {20,13}, {30,14}, {40,15},
        };

        private static int[] Chip2DecMapper = new int[] {
            1,   2,   4,  8,
            16,  5,  10,  15,
            3,   6,   12,   24,
            48, 20,  30,  40,
        };

        /// <summary>
        /// Codes outside 0 to 15 give a ratio of 1.
        /// </summary>
        public static decimal ConvertParameterToChipDecRatio(int chipDecParameter)
        {
            if ((chipDecParameter >= 0) && (chipDecParameter < Chip2DecMapper.Length))
            {
                return Chip2DecMapper[chipDecParameter];
            }
            else
            {
                return 1;
            }
        }

        public static decimal CalculateLineRate(int m, int lanes, int nprime, decimal fout)
        {
            return CalculateLineRate(m, lanes, nprime, fout, 1);
        }

        public static decimal CalculateLineRate(int m, int lanes, int nprime, decimal fout, decimal datapackingratio = 1.0m)
        {
            // A packing ratio of 0.4 is treated as 0.8 before the product is formed; any other
            // value is used as given.
            if (datapackingratio == 0.4m)
            {
                datapackingratio = 0.8m;
            }

            // Example: m 2, nprime 16, fout 500, lanes 4 and ratio 1 give 2*16*1.25*500/4 = 5000.
            // A lanes value of 0 throws DivideByZeroException.
            return m * nprime * 1.25m * fout / lanes * datapackingratio;
        }

        public static int NumberOfDdcs(int chipAppMode)
        {
            // Modes above 2 give 4 DDCs; 0, 1 and 2 pass through unchanged.
            return (chipAppMode > 2) ? 4 : chipAppMode;
        }

        /// <summary>
        /// Counts one converter per DDC when all active DDCs are real and two per DDC otherwise, so
        /// mode 3 with one complex DDC gives 8. ddcs needs at least NumberOfDdcs entries, and mode
        /// 0 gives 0.
        /// </summary>
        public static int NumberOfVirtualConverters(int chipAppMode, System.Collections.Generic.List<DdcViewController> ddcs)
        {
            bool allReal = true;
            int max = NumberOfDdcs(chipAppMode);
            for (int d = 0; d < max; d++)
            {
                allReal &= ddcs[d].IsOutputReal;
            }

            return max * (allReal ? 1 : 2);
        }

        /// <summary>
        /// Codes 0 to 3 give ratios 1 to 4; anything else gives 1.
        /// </summary>
        public static decimal ClockDivRatio(int clockDiv)
        {
            if (clockDiv < 0 || clockDiv > 3)
            {
                return 1;
            }
            return clockDiv + 1;
        }

        public static int ClockDivider(int divParameter)
        {
            // Divider to divisor
            switch (divParameter)
            {
                case 3:
                    return 4;
                case 1:
                    return 2;
                case 0:
                    return 1;
                // Code 2 and any unknown code give 8.
                default:
                case 2:
                    return 8;
            }
        }

        /// <summary>
        /// Assumes chipDecRatio is a DR for determining the chipDecParameter
        /// </summary>
        /// <param name="chipDecRatio">The DR for which parameter will be calculated</param>
        /// <returns>An integer value to be used as a parameter to select the corresponding Decimation</returns>
        public static int ConvertChipDecRatioToParameter(int chipDecRatio)
        {
            int result;
            // Ratios missing from Dec2ChipMapper return code 1.
            if (!Dec2ChipMapper.TryGetValue(chipDecRatio, out result))
            {
                result = 1;
            }

            return result;
        }
    }
}
