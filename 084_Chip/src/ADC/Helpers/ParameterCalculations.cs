using System;
using System.Collections.Generic;

namespace ADC.Helpers
{
    /// <summary>
    /// Lookup tables and calculations.
    /// </summary>
    public static class ParameterCalculations
    {
        #region Members

        /// <summary>
        /// Mapper for converting the decimation ratio used in the UI to numbers used in the chip.
        /// </summary>
        private static Dictionary<int, int> Dec2ChipMapper = new Dictionary<int, int>
        {
            { 1, 0 },
            { 2, 1 },
            { 4, 2 },
            { 8, 3 },
            { 16, 4 },
            { 5, 5 },
            { 10, 6 },
            { 15, 7 },
            { 3, 8 },
            { 6, 9 },
            { 12, 10 },
            { 24, 11 },
            { 48, 12 },
            { 20, 13 },
            { 30, 14 },
            { 40, 15 }
        };

        /// <summary>
        /// Mapper for getting the decimation ratio used in the UI from the default value used in the chip.
        /// </summary>
        private static int[] Chip2DecMapper = new int[]
        {
            1,
            2,
            4,
            8,
            16,
            5,
            10,
            15,
            3,
            6,
            12,
            24,
            48,
            20,
            30,
            40
        };

        #endregion

        /// <summary>
        /// Maps a chip decimation code (an index into Chip2DecMapper) to the UI ratio, e.g. code 8
        /// gives 3. Any code outside 0 to 15 gives 1.
        /// </summary>
        public static decimal ConvertParameterToChipDecRatio(int chipDecParameter)
        {
            return chipDecParameter >= 0 && chipDecParameter < Chip2DecMapper.Length ? Chip2DecMapper[chipDecParameter] : 1m;
        }

        /// <summary>
        /// Forwards with a data packing ratio of 1.
        /// </summary>
        public static decimal CalculateLineRate(int m, int lanes, int nprime, decimal fout)
        {
            return CalculateLineRate(m, lanes, nprime, fout, 1m);
        }

        /// <summary>
        /// Line rate is M * N' * 1.25 / lanes * Fout * ratio, where 1.25 is the 10 bits sent per 8
        /// data bits. For example, M=2, N'=16, Fout=250, lanes=4, ratio 1 gives 2*16*1.25*250/4 =
        /// 2500. A lanes value of 0 throws DivideByZeroException.
        /// </summary>
        public static decimal CalculateLineRate(int m, int lanes, int nprime, decimal fout, decimal datapackingratio = 1.0m)
        {
            // A ratio of exactly 0.4 is treated as 0.8 before it is applied.
            if (datapackingratio == 0.4m)
            {
                datapackingratio = 0.8m;
            }
            return m * nprime * 1.25m * fout / lanes * datapackingratio;
        }

        /// <summary>
        /// App modes 0 to 2 give that many DDCs, and any mode above 2 gives 4. Negative modes pass
        /// through unchanged.
        /// </summary>
        public static int NumberOfDdcs(int chipAppMode)
        {
            return chipAppMode > 2 ? 4 : chipAppMode;
        }

        /// <summary>
        /// Codes 0 to 3 give dividers 1 to 4, and any other code gives 1.
        /// </summary>
        public static decimal ClockDivRatio(int clockDiv)
        {
            return clockDiv >= 0 && clockDiv <= 3 ? clockDiv + 1 : 1;
        }

        /// <summary>
        /// Codes 0, 1 and 3 give 1, 2 and 4. Every other code, including 2, gives 8.
        /// </summary>
        public static int ClockDivider(int divParameter)
        {
            switch(divParameter) {
                case 3: return 4;
                case 1: return 2;
                case 0: return 1;
            }
            return 8;
        }

        /// <summary>
        /// Convert a chip decimation ratio to a preset parameter value.
        /// </summary>
        /// <param name="chipDecRatio">Chip decimation ratio as an integer</param>
        /// <returns>Preset parameter value.</returns>
        public static int ConvertChipDecRatioToParameter(int chipDecRatio)
        {
            // The inverse of ConvertParameterToChipDecRatio, e.g. ratio 24 gives 11. A ratio with
            // no entry gives 1, which is the code for a ratio of 2, not for a ratio of 1.
            return !Dec2ChipMapper.TryGetValue(chipDecRatio, out int parameter) ? 1: parameter;
        }
    }
}
