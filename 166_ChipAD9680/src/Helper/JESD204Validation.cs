/*
 * Checks whether a JESD204B lane setup (L, M, F, NP and real or complex data) appears in a table
 * of supported combinations, and whether the FPGA capture side supports it too. The table comes
 * from the embedded resource Chip.AD9680.Data.ValidSettings.csv. It is loaded into a shared static
 * list on the first IsValid call and then searched in order. A separate extension method lets a
 * chip run a sequence on the other chip under the same controller board.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Objects;

namespace Chip.AD9680.Helper
{
    public static class FpgaMethods
    {
        /// <summary>
        /// Walks up from the device to its evaluation subsystem, then takes the first controller
        /// board there and the first chip on that board other than the device itself. It runs that
        /// chip's sequence with the given id. If any link in this chain is missing, or the chip has
        /// no such sequence, the method returns without doing anything.
        /// </summary>
        public static void RunFpgaSequence(this ChipBase device, DortaTor.Csa.Evaluation.Devices.Sequences.DeviceSequenceId sequenceId)
        {
            var subsystem = device.FirstParentOfType<EvalSubsystem>();
            if (subsystem != null)
            {
                var board = subsystem.Children.OfType<ControllerBoardBase>().FirstOrDefault();
                if (board != null)
                {
                    ChipBase chipBase = board.Children.OfType<ChipBase>().FirstOrDefault(f => f != device);
                    if ( chipBase != null)
                    {
                        DortaTor.Csa.Evaluation.Devices.Sequences.DeviceSequenceTransaction transaction;
                        chipBase.Sequences.TryGetSequence(sequenceId, out transaction);
                        if (transaction != null)
                        {
                            DortaTor.Csa.Transactions.TransactionManager.ExecuteTransaction(transaction);
                        }
                    }
                }
            }
        }
    }

    internal static class JESD204Validation
    {
        /// <summary>
        /// An empty list is what triggers loading, so a resource with no usable rows is read again
        /// on every call.
        /// </summary>
        private static readonly List<SettingCombo> _validSettings = new List<SettingCombo>();

        private class SettingCombo : IEquatable<SettingCombo>
        {
            public byte L { get; set; }
            public byte M { get; set; }
            public byte F { get; set; }
            public byte S { get; set; }
            public byte HD { get; set; }
            public byte NP { get; set; }
            public bool IsComplex { get; set; }
            public bool SupportsADS7 { get; set; }

            public SettingCombo(byte l, byte m, byte f, byte np, bool isComplex)
            {
                L = l;
                M = m;
                F = f;
                NP = np;
                IsComplex = isComplex;
                SupportsADS7 = false;
            }

            public SettingCombo(int l, int m, int f, byte s, byte hd, int np, bool isComplex, bool supportsADS7)
            {
                L = (byte)l;
                M = (byte)m;
                F = (byte)f;
                S = s;
                HD = hd;
                NP = (byte)np;
                IsComplex = isComplex;
                SupportsADS7 = supportsADS7;
            }

            /// <summary>
            /// Two combos match on L, M, F, NP and IsComplex alone; S, HD and SupportsADS7 are read
            /// from the matched row, not compared.
            /// </summary>
            public bool Equals(SettingCombo other)
            {
                return L == other.L &&
                       M == other.M &&
                       F == other.F &&
                       NP == other.NP &&
                       IsComplex == other.IsComplex;
            }
        }

        public static JesdValidation IsValid(byte L, byte M, byte F,
            byte s, byte hd, byte Np, bool isComplex, bool supportADS7)
        {
            if (!_validSettings.Any())
            {
                LoadValidSettings();
            }

            var searchSettings = new SettingCombo(L, M, F, Np, isComplex);
            var validSetting = _validSettings.FirstOrDefault(set => set.Equals(searchSettings));

            // No matching row gives UnsupportedChip. A match gives Supported unless FPGA support
            // is requested and the row's ADS7 flag is false, which gives UnsupportedCapture.
            var validity = JesdValidation.UnsupportedChip;
            if (validSetting != null)
            {
                if (supportADS7)
                {
                    validity = validSetting.SupportsADS7 ? JesdValidation.Supported : JesdValidation.UnsupportedCapture;
                }
                else
                {
                    validity = JesdValidation.Supported;
                }

                s = validSetting.S;
                hd = validSetting.HD;
            }

            return validity;
        }

        private static void LoadValidSettings()
        {
            using (var stream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream(
                    "Chip.AD9680.Data.ValidSettings.csv"))
            using (var reader = new StreamReader(stream))
            {
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    // Lines starting with # are comments and lines shorter than five characters
                    // count as blank. Rows with fewer than eight comma-separated fields are
                    // skipped, while a field that does not parse as a byte or bool throws out of
                    // the load.
                    if (line.StartsWith("#") || line.Length < 5) continue;

                    var split = line.Split(',');
                    if (split.Length < 8)
                        continue;

                    byte l = byte.Parse(split[0]);
                    byte m = byte.Parse(split[1]);
                    byte f = byte.Parse(split[2]);
                    byte s = byte.Parse(split[3]);
                    byte hd = byte.Parse(split[4]);
                    byte np = byte.Parse(split[5]);
                    bool isComplex = bool.Parse(split[6]);
                    bool supportsADS7 = bool.Parse(split[7]);

                    // L, M, F and NP are stored one lower than written in the file, while S and HD
                    // are kept as written. For example, the row 4,2,1,1,0,16,False,True is stored
                    // as L=3, M=1, F=0, NP=15, so IsValid matches it only for callers passing
                    // those reduced values.
                    _validSettings.Add(new SettingCombo(l - 1, m - 1, f - 1, s, hd, np - 1, isComplex, supportsADS7));
                }
            }
        }
    }
}
