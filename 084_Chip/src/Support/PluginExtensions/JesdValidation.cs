/*
 * Holds a table of supported JESD link settings loaded from an embedded resource and answers
 * whether a given L, M, F and Np combination is in it. LoadSettings appends one SettingCombo per
 * comma-separated data line to the shared static list. The IsValid overloads search that list and
 * report NotReady while it is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Support.PluginExtensions
{
    internal static class JesdValidation
    {
        /// <summary>
        /// Filled only by LoadSettings. Calling it again appends the same entries again, and
        /// lookups take the first match.
        /// </summary>
        public static readonly List<SettingCombo> validSettings = new List<SettingCombo>();

        [Flags]
        public enum AdsSupport
        {
            ADS7v2 = 0,
            ADS8v1 = 1,
            ADS8v2 = 2,
            ADS9v1 = 3,
        }

        public enum ComplexSetting
        {
            True = 0x1,
            False = 0x2,
            Both = 0x3,
        }

        public class SettingCombo
        {
            public int L { get; set; }
            public int M { get; set; }
            public int F { get; set; }
            public int S { get; set; }
            public int HD { get; set; }
            public int NP { get; set; }
            public ComplexSetting IsComplex { get; set; }
            public AdsSupport Support { get; set; }

            /// <summary>
            /// Reads the first six fields as integers in the order L, M, F, S, HD, NP; a seventh
            /// field, if present, is parsed as a ComplexSetting name or number.
            /// </summary>
            public SettingCombo(string[] fields)
            {
                L = int.Parse(fields[0]);
                M = int.Parse(fields[1]);
                F = int.Parse(fields[2]);
                S = int.Parse(fields[3]);
                HD = int.Parse(fields[4]);
                NP = int.Parse(fields[5]);
                if (fields.Length > 6)
                {
                    IsComplex = (ComplexSetting)Enum.Parse(typeof(ComplexSetting), fields[6]);
                }
            }

            /// <summary>
            /// Compares only L, M, F and NP; S, HD, IsComplex and Support play no part in a match.
            /// </summary>
            public bool Equals(int l, int m, int f, int np)
            {
                return L == l && M == m && F == f && NP == np;
            }
        }

        public static JesdState IsValid(int L, int M, int F, int Np)
        {
            if (!validSettings.Any())
            {
                return JesdState.NotReady;
            }

            // The F argument becomes 2^(F-1) before it is compared with the stored F column, so F
            // = 3 matches a row whose F is 4.
            SettingCombo setting = validSettings.FirstOrDefault(s => s.Equals(L, M, (int)Math.Pow(2, F - 1), Np));

            JesdState state = JesdState.UnsupportedCapture;
            if (setting != null)
            {
                state = JesdState.Supported;
            }
            return state;
        }

        /// <summary>
        /// S and HD stay 0 and false unless a matching row is found; HD is true only when that
        /// row's HD column is 1.
        /// </summary>
        public static JesdState IsValid(int L, int M, int F, int Np, out int S, out bool HD)
        {
            S = 0;
            HD = false;
            if (!validSettings.Any())
            {
                return JesdState.NotReady;
            }

            SettingCombo setting = validSettings.FirstOrDefault(s => s.Equals(L, M, (int)Math.Pow(2, F - 1), Np));

            JesdState state = JesdState.UnsupportedCapture;
            if (setting != null)
            {
                S = setting.S;
                HD = setting.HD == 1;
                state = JesdState.Supported;
            }
            return state;
        }

        public static void LoadSettings(string location)
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(location))
            using (var reader = new StreamReader(stream))
            {
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();

                    // Lines shorter than five characters and lines starting with # are skipped.
                    if (line.Length < 5 || line.StartsWith("#"))
                        continue;

                    var fields = line.Split(',');
                    if (fields.Length >= 5)
                    {
                        validSettings.Add(new SettingCombo(fields));
                    }
                }
            }
        }
    }
}
