/*
 * Provides static helpers that share no state: ParseXMLfrequency turns a number with an optional
 * unit suffix into hertz, FindAcceptableFenviRa picks the newest registered FenviRa interpreter
 * inside a version window and reads a base folder from the registry, and CalculatePAR gives the
 * peak-to-average power ratio in decibels of I/Q samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Vector.Scripting.Python;
using Microsoft.Win32;

namespace DortaTor.Vector.AdvancedVectorGenerator
{
    class Common
    {
        /// <summary>
        /// Splits only at the first '*', so "2.4*GHz" gives 2.4 × 1e9 = 2.4e9 Hz and a bare number
        /// is returned unscaled. An unknown suffix leaves the factor at 1, and any parse failure is
        /// rethrown wrapped, with the original as the inner exception.
        /// </summary>
        public static double ParseXMLfrequency(string text, IFormatProvider formatProvider)
        {
            try
            {
                string[] parts = text.Split(new char[] { '*' }, 2, StringSplitOptions.None);

                double factor = 1;

                if (parts.Length == 1)
                    return Convert.ToDouble(parts[0], formatProvider);

                switch (parts[1])
                {
                    case "mHz": factor = 1 / 1000.0; break;
                    case "Hz": factor = 1; break;
                    case "kHz": factor = 1000; break;
                    case "MHz": factor = 1000000; break;
                    case "GHz": factor = 1000000000; break;
                    case "THz": factor = 1000000000000; break;
                }

                return Convert.ToDouble(parts[0], formatProvider) * factor;
            }
            catch (Exception e)
            {
                throw new Exception("Could not parse frequency!", e);
            }
        }

        private class interpreterObject : IComparable
        {
            public Version version;
            public PythonInterpreter interpreter;

            public int CompareTo(object obj)
            {
                if (obj is interpreterObject)
                {
                    var other = (interpreterObject)obj;

                    return version.CompareTo(other.version);
                }
                throw new ArgumentException("object is not a interpreterObject");
            }
        }

        /// <summary>
        /// Sorts the versions ascending, then scans from the highest, so the newest version inside
        /// the inclusive [minVersion, maxVersion] window wins; basePath is written only on success.
        /// </summary>
        public static PythonInterpreter FindAcceptableFenviRa(Version minVersion, Version maxVersion, ref string basePath)
        {
            var interpreters = PythonManager.Interpreters;
            var interpreterObjects = new List<interpreterObject>();

            foreach (var interp in interpreters)
            {
                if (interp.BuildType != PythonInterpreter.InterpreterBuildType.FenviRa)
                    continue;

                var thisObject = new interpreterObject();

                var v = interp.Version;
                // Only the text before the first space is parsed as the version.
                v = v.Substring(0, v.IndexOf(' '));

                thisObject.version = new Version(v);
                thisObject.interpreter = interp;

                interpreterObjects.Add(thisObject);
            }

            interpreterObjects.Sort();

            for (int x = interpreterObjects.Count - 1; x >= 0; x--)
            {
                if ((interpreterObjects[x].version <= maxVersion)
                    && (interpreterObjects[x].version >= minVersion))
                {
                    // The Wow6432Node key is the fallback when the direct key is absent.
                    var aboveExecSubKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\DortaTor\\Common");
                    if (aboveExecSubKey == null)
                        aboveExecSubKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\DortaTor\\Common");

                    using (aboveExecSubKey)
                        basePath = (string)aboveExecSubKey.GetValue("Path") + "\\FenviRa26\\";

                    return interpreterObjects[x].interpreter;
                }
                // Here the version is outside the window; if it is at or below minVersion, every
                // lower one is too, so the search stops.
                if (interpreterObjects[x].version <= minVersion)
                    throw new ArgumentOutOfRangeException("No acceptable FenviRa version found! (Found " + interpreters.Count + " interpreters total) (Err 1)");
            }

            throw new ArgumentOutOfRangeException("No acceptable FenviRa version found! (Found " + interpreters.Count + " interpreters total) (Err 2)");
        }
        /// <summary>
        /// Each sample's power is I²+Q², and since 20·log10(√mean) equals 10·log10(mean), the
        /// result is peak power minus mean power in dB. For I = {1, 0}, Q = {0, 0}: peak 1, mean
        /// 0.5, PAR = 0 − (−3.01) = 3.01 dB. vectorQ must be at least as long as vectorI, and an
        /// empty input makes Max throw.
        /// </summary>
        public static double CalculatePAR(double[] vectorI, double[] vectorQ)
        {
            var mag = new double[vectorI.Length];
            double maxMag;
            double paprAVG;
            double paprMAX;
            double par = 0;

            for (int x = 0; x < vectorI.Length; x++)
                mag[x] = (Math.Pow(vectorI[x], 2) + Math.Pow(vectorQ[x], 2));

            maxMag = mag.Max();

            paprAVG = 0.0;

            for (int x = 0; x < vectorI.Length; x++)
                paprAVG = paprAVG + mag[x];

            paprAVG = paprAVG / vectorI.Length;

            paprMAX = 20 * Math.Log10(Math.Sqrt(paprAVG));
            par = 10 * Math.Log10(maxMag) - paprMAX;
            return par;
        }
    }
}
