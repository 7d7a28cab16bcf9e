/*
 * Converts between chip register settings and the quantities they stand for: decimation ratio,
 * clock divider, DDC count and virtual converter count. It also computes the lane rate from the
 * converter count, sample bits and output rate. Inputs outside the known settings fall back to
 * fixed defaults instead of throwing.
 */
using ADC.Controllers;
using System.Collections.Generic;

namespace ADC.Helpers;

public static class ParameterCalculations
{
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
        { 40, 15 },
    };

    /// <summary>
    /// This array is the inverse of Dec2ChipMapper, so Chip2DecMapper[8] is 3 and Dec2ChipMapper[3]
    /// is 8. An out-of-range setting returns a ratio of 1, and an unknown ratio returns setting 1.
    /// </summary>
    private static int[] Chip2DecMapper =
    {
        1, 2, 4, 8, 16, 5, 10, 15,
        3, 6, 12, 24, 48, 20, 30, 40
    };

    public static decimal ConvertParameterToChipDecRatio(int chipDecParameter)
    {
        if (chipDecParameter >= 0 && chipDecParameter < Chip2DecMapper.Length)
        {
            return Chip2DecMapper[chipDecParameter];
        }

        return 1;
    }

    /// <summary>
    /// The decimal constructor here gives 1.25. For example, m=2, nprime=16, fout=500 and lanes=4
    /// give 1.25*2*16*500/4 = 5000. A lanes value of zero throws DivideByZeroException.
    /// </summary>
    public static decimal CalculateLineRate(int m, int lanes, int nprime, decimal fout)
    {
        return new decimal(125, 0, 0, false, 2) * m * nprime * fout / lanes;
    }

    public static int NumberOfDdcs(int chipAppMode)
    {
        return chipAppMode > 2 ? 4 : chipAppMode;
    }

    /// <summary>
    /// The list must hold at least NumberOfDdcs entries. One complex DDC doubles the whole count,
    /// so two DDCs with one complex output give 4.
    /// </summary>
    public static int NumberOfVirtualConverters(int chipAppMode, List<DdcViewController> ddcs)
    {
        bool real = true; // assume real
        int ddcs_cnt = NumberOfDdcs(chipAppMode);

        for (int ddc = 0; ddc < ddcs_cnt; ddc++)
        {
            real &= ddcs[ddc].IsOutputReal;
        }

        return ddcs_cnt * (real ? 1 : 2);
    }

    public static decimal ClockDivRatio(int clockDiv)
    {
        return clockDiv < 0 || clockDiv > 3 ? 1 : clockDiv + 1;
    }

    /// <summary>
    /// Setting 2, like any unlisted value, falls to the default of 8.
    /// </summary>
    public static int ClockDivider(int divParameter)
    {
        return divParameter switch
        {
            3 => 4,
            1 => 2,
            0 => 1,
            _ => 8
        };
    }

    public static int ConvertChipDecRatioToParameter(int chipDecRatio)
    {
        if (!Dec2ChipMapper.TryGetValue(chipDecRatio, out int setting))
        {
            return 1;
        }
        return setting;
    }
}
