/*
 * Keeps the fixed list of decimation filter choices and hands out single rows, a validator or the
 * whole list for a given DDC index. Each DecimationFilterSettings row stores its selection codes,
 * real or complex flag and decimation factor, and derives a DecimationBase from the factor when it
 * is built. DDC indices below 2 see the base 22 rows plus three extra rows (indices 22 to 24), and
 * any other index sees only the base rows. GetFilter, GetValidator and GetTable all use that same
 * test, so they agree on which rows a DDC may use.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Objects;

namespace ADC.Helpers
{
    /// <summary>
    /// Read-only from outside: every property has a private setter and is assigned only in the
    /// constructor.
    /// </summary>
    public struct DecimationFilterSettings
    {
        public DecimationFilterSettings(int index, string name, int decimationSelection1, int decimationSelection2, bool complexToReal, int decimationFactor)
        {
            Index = index;
            Name = name;
            DecimationSelection1 = decimationSelection1;
            DecimationSelection2 = decimationSelection2;
            ComplexToReal = complexToReal;
            DecimationFactor = decimationFactor;

            // Divisibility by 5 is tested before divisibility by 3, so a factor of 15 or 30 gives
            // 3, a factor of 6 or 12 gives 2, and powers of two such as 4 or 16 fall through to 1.
            // The integer is then cast to DecimationBase.
            _decimationBase = (DecimationBase) (decimationFactor % 5 == 0 ? 3 : decimationFactor % 3 == 0 ? 2 : 1);
        }

        public bool ComplexToReal { get; private set; }
        public int DecimationFactor { get; private set; }
        public int DecimationSelection1 { get; private set; }
        public int DecimationSelection2 { get; private set; }
        public int Index { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// Set only in the constructor; a default-constructed struct leaves it at the enum's zero
        /// value rather than 1 to 3.
        /// </summary>
        private DecimationBase _decimationBase;

        public DecimationBase DecimationBase
        {
            get
            {
                return _decimationBase;
            }
        }
    }


    public static class DecimationTableValidatorProvider
    {
        /// <summary>
        /// Row Index values run 0 to 21 in order and are both the keys GetFilter matches and the
        /// values the validator offers. The Real row of each filter chain has half the factor of
        /// its Complex row, e.g. 48 and 24.
        /// </summary>
        static readonly IEnumerable<DecimationFilterSettings> DecimationTable = new[]{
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
           new DecimationFilterSettings(21, "FB2_HB3_HB2_HB1 Real", 7, 4, true, 20)
        };

        /// <summary>
        /// Concat is lazy, so each enumeration walks the base table and then these three
        /// Complex-only rows. Their indices continue from 22, so they never collide with base rows.
        /// </summary>
        static readonly IEnumerable<DecimationFilterSettings> ExtenededDecimationTable =
            DecimationTable.Concat(new[] {
           new DecimationFilterSettings(22, "TB1 Complex", 7, 7, false, 3),
           new DecimationFilterSettings(23, "FB2_TB1 Complex", 7, 8, false, 15),
           new DecimationFilterSettings(24, "HB2_FB2_TB1 Complex", 7, 9, false, 30),
            });

        /// <summary>
        /// Looks rows up by Index, not by position. First throws InvalidOperationException when no
        /// row matches, so a DDC of 2 or more asked for selection 22 to 24 throws.
        /// </summary>
        public static DecimationFilterSettings GetFilter(int ddc, int decimationSelect)
        {
            if (ddc < 2)
            {
                return ExtenededDecimationTable.First(df => df.Index == decimationSelect);
            }
            else
            {
                return DecimationTable.First(df => df.Index == decimationSelect);
            }
        }


        /// <summary>
        /// Each row becomes an enumeration element shown by Name with Index as its value, so a
        /// parameter validated this way holds the same number GetFilter expects as
        /// decimationSelect.
        /// </summary>
        public static VirtualEnumerationValidator<int> GetValidator(int ddcIndex)
        {
            return new VirtualEnumerationValidator<int>(
                (ddcIndex < 2 ? ExtenededDecimationTable : DecimationTable).Select(row => new EnumerationElement<int>(row.Name, row.Index)));
        }

        /// <summary>
        /// Returns the shared sequence itself, so callers iterate the same rows that GetFilter
        /// searches.
        /// </summary>
        public static IEnumerable<DecimationFilterSettings> GetTable(int ddcIndex)
        {
            return (ddcIndex < 2 ? ExtenededDecimationTable : DecimationTable);
        }

    }
}
