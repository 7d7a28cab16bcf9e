using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DortaTor.Analysis.Fft;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Numerics;
using static DortaTor.Csa.ValidationExtensions;

namespace DortaTor.Csa.Evaluation.Analyzers.Helpers
{
    /// <summary>
    /// Wrapper for FFT Analyzers logic
    /// </summary>
    internal static class FFTAnalyzersHelpers
    {
        /// <summary>
        /// Keys are the spur label plus " Frequency", " Power" or " Bins"; a leading "-" marks the
        /// image of the same spur.
        /// </summary>
        private static readonly Dictionary<string, StandardResults> ResultLookup = new Dictionary<string, StandardResults>
        {
            // AnalysisResultString Harmonic Power
            { "2F1 Power", StandardResults.Harm2Pow },
            { "-2F1 Power", StandardResults.Harm2ImagePow },
            { "3F1 Power", StandardResults.Harm3Pow },
            { "-3F1 Power", StandardResults.Harm3ImagePow },
            { "4F1 Power", StandardResults.Harm4Pow },
            { "-4F1 Power", StandardResults.Harm4ImagePow },
            { "5F1 Power", StandardResults.Harm5Pow },
            { "-5F1 Power", StandardResults.Harm5ImagePow },
            { "6F1 Power", StandardResults.Harm6Pow },
            { "-6F1 Power", StandardResults.Harm6ImagePow },

            // AnalysisResultDouble Harmonic Frequency
            { "2F1 Frequency", StandardResults.Harm2Freq },
            { "-2F1 Frequency", StandardResults.Harm2ImageFreq },
            { "3F1 Frequency", StandardResults.Harm3Freq },
            { "-3F1 Frequency", StandardResults.Harm3ImageFreq },
            { "4F1 Frequency", StandardResults.Harm4Freq },
            { "-4F1 Frequency", StandardResults.Harm4ImageFreq },
            { "5F1 Frequency", StandardResults.Harm5Freq },
            { "-5F1 Frequency", StandardResults.Harm5ImageFreq },
            { "6F1 Frequency", StandardResults.Harm6Freq },
            { "-6F1 Frequency", StandardResults.Harm6ImageFreq },

            // AnalysisResultString DC
            { "DC Frequency", StandardResults.DCFreq },
            { "-DC Frequency", StandardResults.DCImageFreq },
            { "DC Power", StandardResults.DCPow },
            { "-DC Power", StandardResults.DCImagePow },

            // AnalysisResultString Worst Other
            { "Worst Other Frequency", StandardResults.WorstOtherFreq },
            { "-Worst Other Frequency", StandardResults.WorstOtherImageFreq },
            { "Worst Other Power", StandardResults.WorstOtherPow },
            { "-Worst Other Power", StandardResults.WorstOtherImagePow },

            // AnalysisResultString Fund 1
            { "F1 Frequency", StandardResults.FundFreq },
            { "-F1 Frequency", StandardResults.FundImageFreq },
            { "F1 Power", StandardResults.FundPow },
            { "-F1 Power", StandardResults.FundImagePow },
            { "F1 Bins", StandardResults.FundBins }
        };

        /// <summary>
        /// Only the fundamental names differ for two-tone results; all other names fall through to
        /// the single-tone table.
        /// </summary>
        private static readonly Dictionary<string, StandardResults> TwoToneResultLookup = new Dictionary<string, StandardResults>
        {
            // AnalysisResultString Fund 1
            { "F1 Frequency", StandardResults.Fund1Freq },
            { "-F1 Frequency", StandardResults.Fund1ImageFreq },
            { "F1 Power", StandardResults.Fund1Pow },
            { "-F1 Power", StandardResults.Fund1ImagePow },
            { "F1 Bins", StandardResults.Fund1Bins },

            // AnalysisResultString Fund 2
            { "F2 Frequency", StandardResults.Fund2Freq },
            { "-F2 Frequency", StandardResults.Fund2ImageFreq },
            { "F2 Power", StandardResults.Fund2Pow },
            { "-F2 Power", StandardResults.Fund2ImagePow },
            { "F2 Bins", StandardResults.Fund2Bins }
        };

        /// <summary>
        /// Only power and bin results have legacy labels; frequency results have none.
        /// </summary>
        private static readonly Dictionary<StandardResults, string> LegacyResultMap = new Dictionary<StandardResults, string>
        {
            { StandardResults.Harm2Pow, "Harm 2" },
            { StandardResults.Harm2ImagePow, "Harm 2 (Image)" },
            { StandardResults.Harm3Pow, "Harm 3" },
            { StandardResults.Harm3ImagePow, "Harm 3 (Image)" },
            { StandardResults.Harm4Pow, "Harm 4" },
            { StandardResults.Harm4ImagePow, "Harm 4 (Image)" },
            { StandardResults.Harm5Pow, "Harm 5" },
            { StandardResults.Harm5ImagePow, "Harm 5 (Image)" },
            { StandardResults.Harm6Pow, "Harm 6" },
            { StandardResults.Harm6ImagePow, "Harm 6 (Image)" },
            { StandardResults.DCPow, "DC" },
            { StandardResults.DCImagePow, "DC (Image)" },
            { StandardResults.WorstOtherPow, "Worst Other" },
            { StandardResults.WorstOtherImagePow, "Worst Other (Image)" },
            { StandardResults.FundPow, "Fund" },
            { StandardResults.FundImagePow, "Fund (Image)" },
            { StandardResults.FundBins, "Fund Bins" },
            { StandardResults.Fund1Pow, "Fund 1" },
            { StandardResults.Fund1ImagePow, "Fund 1 (Image)" },
            { StandardResults.Fund2Pow, "Fund 2" },
            { StandardResults.Fund2ImagePow, "Fund 2 (Image)" }
        };

        /// <summary>
        /// Converts FFT names to standard results
        /// </summary>
        /// <param name="name">String name</param>
        /// <param name="twoTone">Flag indicating if we should check twoTone Results</param>
        /// <remarks> Updated to use new standard results </remarks>
        public static StandardResults ConvertNameToStandardResults(this string name, bool twoTone = false)
        {
            name.AssertNotNull(nameof(name));

            StandardResults result = null;
            if (twoTone)
            {
                // A miss leaves result null, so the general table is tried next.
                TwoToneResultLookup.TryGetValue(name, out result);
            }

            if (result != null)
            {
                return result;
            }

            // Unknown names yield StandardResults.Unknown rather than null.
            return ResultLookup.TryGetValue(name, out result) ? result : StandardResults.Unknown;
        }

        /// <summary>
        /// Converts FFT names to legacy format
        /// </summary>
        /// <param name="name">String name</param>
        /// <param name="twoTone">Flag indicating if we should check twoTone Results</param>
        /// <returns>Label formatted for UI output in CCES</returns>
        /// <remarks> Updated to use new standard results and remember user defined labels </remarks>
        public static string ConvertToLegacyName(this string name, bool twoTone = false)
        {
            name.AssertNotNullOrEmpty(nameof(name));
            var n = name;
            // Looked up through the power entry, so "2F1" maps by way of "2F1 Power" to "Harm 2".
            // With two tones only names without a tone term (DC, Worst Other) fall back to the
            // general table, so "2F1" and "2F2" keep their tone labels alike.
            if ((twoTone && TwoToneResultLookup.TryGetValue(name + " Power", out var standardResult)) || ((!twoTone || !name.Contains("F")) && ResultLookup.TryGetValue(name + " Power", out standardResult)))
            {
                // If the standard result has no legacy label, TryGetValue sets n to null, so the
                // caller receives null rather than the original name.
                LegacyResultMap.TryGetValue(standardResult, out n);
            }

            return n;
        }

        /// <summary>
        /// Formats the folded name into the legacy display format for two tone
        /// </summary>
        /// <param name="name">Folded name</param>
        public static string FormatToLegacyTwoTone(this string name)
        {
            // Removes the space before each tone term or sign, so " + F2" becomes "+F2".
            name = Regex.Replace(name, @" ((\d?F\d+)|\+|-)", m => m.Groups[1].Value);
            // A tone term with no multiplier gets an explicit 1, so "F1+F2" becomes "1F1+1F2".
            name = Regex.Replace(name, @"(^|\+|-)(F\d+)", m => m.Groups[1]?.ToString() + "1" + m.Groups[2].Value);
            // A leading term gets an explicit plus sign, giving "+1F1+1F2".
            return Regex.Replace(name, @"^\d?F\d+", m => "+" + m.Groups[0].Value);
        }

        /// <summary>
        /// Indicates if the value has a base of power of two
        /// </summary>
        /// <returns>TRUE if x is a power of 2</returns>
        public static bool IsPowerTwo(this int x)
        {
            // x & (x - 1) clears the lowest set bit, leaving zero only when a single bit was set;
            // 8 gives true and 12 false. Zero is excluded explicitly; negative values other than
            // int.MinValue are false.
            return (x != 0) && ((x & (x - 1)) == 0);
        }

        /// <summary>
        /// Used to create an IXyResultData Note class
        /// </summary>
        /// <param name="spur">The Spur object used to generate the note.</param>
        /// <param name="nTone">The IHasSpur interface, which is used to determine the range of the note.</param>
        /// <param name="megaHzPerBin">Mega Hz per Bin used to scale the note to the correct X-Axis value.</param>
        /// <returns>New IXyNote to be used to in an IXyResultData class</returns>
        public static IXyNote GenerateNote(this Spur spur, IHasSpurs nTone, double megaHzPerBin)
        {
            spur.AssertNotNull(nameof(spur));
            return GenerateNote(spur, nTone, megaHzPerBin, 1, string.Empty);
        }

        /// <summary>
        /// Used to create an IXyResultData Note class
        /// </summary>
        /// <param name="spur">The Spur object used to generate the note.</param>
        /// <param name="nTone">The IHasSpur interface, which is used to determine the range of the note.</param>
        /// <param name="megaHzPerBin">Mega Hz per Bin used to scale the note to the correct X-Axis value.</param>
        /// <param name="displayScale">Offset used when rendering spur as a UI note</param>
        /// <param name="labelOverride">Override name of the spur in the note</param>
        /// <returns>New IXyNote to be used to in an IXyResultData class</returns>
        public static IXyNote GenerateNote(this Spur spur, IHasSpurs nTone, double megaHzPerBin, double displayScale, string labelOverride = "")
        {
            spur.AssertNotNull(nameof(spur));
            // Raw amplitude is divided twice by full scale before DBSq, so a spur at full scale is
            // plotted at 0 on the amplitude axis.
            var amplitude = MathFunctions.DBSq(spur.AmplitudeRaw / nTone.FullScaleAmplitude / nTone.FullScaleAmplitude);

            nTone.CalculateSpurAmplitudeCone(spur, out var spurStart, out var amplitudeEnd);

            if (!nTone.IsComplex)
            {
                return new XyNote(
                    (string.IsNullOrEmpty(labelOverride) ? spur.Label.ConvertToLegacyName(nTone.Fundamentals.Skip(1).Any()) : labelOverride),
                    string.Empty,
                    Range<double>.Create(spurStart * megaHzPerBin, amplitudeEnd * megaHzPerBin),
                    Range<double>.Create(amplitude, amplitude));
            }

            // A complex spectrum is centred on zero, so bins are shifted by half the spectrum
            // length; with 1024 bins at 0.01 MHz each, bin 512 is plotted at 0 MHz.
            var offset = (nTone.AmplitudeSpectrumLength / 2) * megaHzPerBin;
            return new XyNote(
                string.IsNullOrEmpty(labelOverride) ? spur.Label : labelOverride,
                string.Empty,
                Range<double>.Create((spurStart * megaHzPerBin) - offset, (amplitudeEnd * megaHzPerBin) - offset),
                Range<double>.Create(amplitude, amplitude));
        }
    }
}
