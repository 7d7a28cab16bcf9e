/*
 * Checks whether a combination of L, M, F, NP and real or complex output appears in a table of
 * allowed JESD204 settings. When it does, the check returns that entry's S and HD through the ref
 * arguments. The table is read on first use from a CSV resource embedded in the executing assembly
 * and kept in a static list. L, M, F and NP are stored one less than the numbers in the file, so
 * callers must pass values in that same minus-one form.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ADC.Helpers;

internal static class JESD204Validation
{
    private class SettingCombo : global::System.IEquatable<SettingCombo>
    {
        public SettingCombo(int l, int m, int f, int np, bool isComplex, int s = 0, int hd = 0)
        {
            L = (byte)l;
            M = (byte)m;
            F = (byte)f;
            S = (byte)s;
            HD = (byte)hd;
            NP = (byte)np;
            IsComplex = isComplex;
        }

        public byte L { get; set; }
        public byte M { get; set; }
        public byte F { get; set; }
        public byte S { get; set; }
        public byte HD { get; set; }
        public byte NP { get; set; }
        public bool IsComplex { get; set; }

        /// <summary>
        /// S and HD are left out of the match because they are the looked-up outputs, not part of
        /// the key.
        /// </summary>
        public bool Equals(SettingCombo other)
        {
            return L == other.L && M == other.M && F == other.F && NP == other.NP && IsComplex == other.IsComplex;
        }
    }

    private static readonly List<SettingCombo> _validSettings = new List<SettingCombo>();

    /// <summary>
    /// s and hd are written only on a match. On a miss the caller's values stay as they were and
    /// the method returns false.
    /// </summary>
    public static bool IsValid(byte L, byte M, byte F, byte Np, bool isComplex, ref byte s, ref byte hd)
    {
        // The load runs only while the list is empty. If the resource yields no usable rows, every
        // call reads it again.
        if (!_validSettings.Any())
        {
            LoadValidSettings();
        }

        SettingCombo searchSettings = new SettingCombo(L, M, F, Np, isComplex);
        var result = _validSettings.FirstOrDefault(set => set.Equals(searchSettings));
        if (result != null)
        {
            s = result.S;
            hd = result.HD;
        }

        return result != null;
    }

    private static void LoadValidSettings()
    {
        using Stream? stream =
            Assembly.GetExecutingAssembly().GetManifestResourceStream("Chip.AD9695.Data.ValidSettings.csv");
        using StreamReader reader = new StreamReader(stream);
        // Discards the header row before the data rows are parsed.
        reader.ReadLine();
        while (!reader.EndOfStream)
        {
            string line = reader.ReadLine();
            if (!line.StartsWith("#"))
            {
                var parts = line.Split(',');
                // Lines starting with "#" are skipped earlier, and rows with fewer than seven
                // fields are skipped here. The file's columns are L, M, F, S, HD, NP and Complex.
                // L, M, F and NP (columns 0, 1, 2 and 5) are stored minus one, while S and HD are
                // stored as read. For example, a row "4,2,1,1,0,16,true" becomes L=3, M=1, F=0,
                // NP=15, S=1, HD=0.
                if (parts.Length >= 7)
                {
                    //(L        M         F         s         HD        NP        Complex/Real)
                    _validSettings.Add(new SettingCombo(byte.Parse(parts[0]) - 1, byte.Parse(parts[1]) - 1,
                        byte.Parse(parts[2]) - 1, byte.Parse(parts[5]) - 1, bool.Parse(parts[6]), byte.Parse(parts[3]),
                        byte.Parse(parts[4])));
                }
            }
        }
    }
}
