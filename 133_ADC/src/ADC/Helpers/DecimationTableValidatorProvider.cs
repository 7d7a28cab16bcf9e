/*
 * Supplies the decimation filter rows for a given DDC, both as settings lookups and as the choices
 * for an enumeration validator. DDCs 0 and 1 see the extended table, which adds three complex-only
 * rows. Every other DDC index sees only the base table. GetFilter, GetValidator and GetTable all
 * use the same rule, ddc < 2, so the rows a validator offers are the rows GetFilter can resolve
 * for that DDC.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Validation;

namespace ADC.Helpers;

public static class DecimationTableValidatorProvider
{
    /// <summary>
    /// Each row's Index equals its position, so it doubles as the selection value. Complex and Real
    /// rows come in pairs for the same filter chain, and the complex factor is twice the real one
    /// (for example, 4 for row 0 and 2 for row 1).
    /// </summary>
    private static readonly IEnumerable<DecimationFilterSettings> DecimationTable = new[]
    {
        new DecimationFilterSettings(0, "HB2_HB1 Complex", 0, 0, false, 4),
        new DecimationFilterSettings(1, "HB2_HB1 Real", 0, 0, true, 2),
        new DecimationFilterSettings(2, "HB3_HB2_HB1 Complex", 1, 0, false, 8),
        new DecimationFilterSettings(3, "HB3_HB2_HB1 Real", 1, 0, true, 4),
        new DecimationFilterSettings(4, "HB4_HB3_HB2_HB1 Complex", 2, 0, false, 16),
        new DecimationFilterSettings(5, "HB4_HB3_HB2_HB1 Real", 2, 0, true, 8),
        new DecimationFilterSettings(6, "HB1 Complex", 3, 0, false, 2),
        new DecimationFilterSettings(7, "HB1 Real", 3, 0, true, 1),
        new DecimationFilterSettings(8, "TB2_HB1 Complex", 4, 0, false, 6),
        new DecimationFilterSettings(9, "TB2_HB1 Real", 4, 0, true, 3),
        new DecimationFilterSettings(10, "TB2_HB2_HB1 Complex", 5, 0, false, 12),
        new DecimationFilterSettings(11, "TB2_HB2_HB1 Real", 5, 0, true, 6),
        new DecimationFilterSettings(12, "TB2_HB3_HB2_HB1 Complex", 6, 0, false, 24),
        new DecimationFilterSettings(13, "TB2_HB3_HB2_HB1 Real", 6, 0, true, 12),
        new DecimationFilterSettings(14, "TB2_HB4_HB3_HB2_HB1 Complex", 7, 0, false, 48),
        new DecimationFilterSettings(15, "TB2_HB4_HB3_HB2_HB1 Real", 7, 0, true, 24),
        new DecimationFilterSettings(16, "FB2_HB1 Complex", 7, 2, false, 10),
        new DecimationFilterSettings(17, "FB2_HB1 Real", 7, 2, true, 5),
        new DecimationFilterSettings(18, "FB2_HB2_HB1 Complex", 7, 3, false, 20),
        new DecimationFilterSettings(19, "FB2_HB2_HB1 Real", 7, 3, true, 10),
        new DecimationFilterSettings(20, "FB2_HB3_HB2_HB1 Complex", 7, 4, false, 40),
        new DecimationFilterSettings(21, "FB2_HB3_HB2_HB1 Real", 7, 4, true, 20),
    };

    /// <summary>
    /// Concat is lazy and appends indices 22 to 24 after the base rows, so the shared base table
    /// stays unchanged. Each enumeration of the extended table walks both sequences again.
    /// </summary>
    private static readonly IEnumerable<DecimationFilterSettings> ExtenededDecimationTable =
        DecimationTable.Concat(new[]
        {
            new DecimationFilterSettings(22, "TB1 Complex", 7, 7, false, 3),
            new DecimationFilterSettings(23, "FB2_TB1 Complex", 7, 8, false, 15),
            new DecimationFilterSettings(24, "HB2_FB2_TB1 Complex", 7, 9, false, 30)
        });

    /// <summary>
    /// First throws InvalidOperationException when no row has the requested index. For example,
    /// selection 23 resolves for DDC 0 or 1 but throws for DDC 2 or higher.
    /// </summary>
    public static DecimationFilterSettings GetFilter(int ddc, int decimationSelect)
    {
        if (ddc < 2)
        {
            return ExtenededDecimationTable.First(df => df.Index == decimationSelect);
        }

        return DecimationTable.First(df => df.Index == decimationSelect);
    }

    /// <summary>
    /// Each row becomes an enumeration element with its Name as the label and its Index as the
    /// value, so a validated selection can be passed straight to GetFilter.
    /// </summary>
    public static VirtualEnumerationValidator<int> GetValidator(int ddcIndex)
    {
        return new VirtualEnumerationValidator<int>((ddcIndex < 2 ? ExtenededDecimationTable : DecimationTable)
            .Select(row => new EnumerationElement<int>(row.Name, row.Index)));
    }

    /// <summary>
    /// Returns the decimation filter lookup table
    /// </summary>
    /// <param name="ddcIndex">0 based index</param>
    /// <returns>DecimationFilterSetting IEnumerable</returns>
    public static IEnumerable<DecimationFilterSettings> GetTable(int ddcIndex)
    {
        if (ddcIndex < 2)
        {
            return ExtenededDecimationTable;
        }

        return DecimationTable;
    }
}
