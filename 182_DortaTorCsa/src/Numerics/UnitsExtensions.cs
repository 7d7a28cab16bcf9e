using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Extensions methods for the Units enumeration
    /// </summary>
    public static class UnitsExtensions
    {
        private static readonly Dictionary<Units, string> LookupAbbreviations;
        /// <summary>
        /// Array keys compare by reference, so lookups scan Keys one by one instead of hashing.
        /// Index 0 of each key is the enum name and index 1 is the abbreviation.
        /// </summary>
        private static readonly Dictionary<string[], Units> LookupUnits;

        static UnitsExtensions()
        {
            LookupAbbreviations = new Dictionary<Units, string>();
            LookupUnits = new Dictionary<string[], Units>();
            BuildLookups();
        }

        /// <summary>
        /// Returns the units abbreviation
        /// </summary>
        /// <param name="units">The Units to get the abbreviation for</param>
        /// <returns>The units abbreviation</returns>
        public static string Abbreviation(this Units units)
        {
            return LookupAbbreviations.TryGetValue(units, out string value) ? value : string.Empty;
        }

        /// <summary>
        /// Try and retrieve a Units enum value form a string value
        /// </summary>
        public static bool TryGetUnits(this string value, out Units unit)
        {
            // The enum name and then the abbreviation are matched with exact case, then the enum
            // name and the abbreviation ignoring case. Trying exact case first lets abbreviations
            // that differ only in case resolve to their own unit.
            var unitName = LookupUnits.Keys.FirstOrDefault(x => x[0].Equals(value)) ??
                       LookupUnits.Keys.FirstOrDefault(
                           x => x[1].Equals(value)) ??
                           LookupUnits.Keys.FirstOrDefault(x => x[0].EqualsIgnoreCase(value)) ??
                           LookupUnits.Keys.FirstOrDefault(x => x[1].EqualsIgnoreCase(value));
            // When nothing matches, the result is Units.None and false.
            unit = (unitName != null) ? LookupUnits[unitName] : Units.None;
            return unitName != null;
        }
        private static void BuildLookups()
        {
            foreach (var unit in Enum.GetValues(typeof(Units)).OfType<Units>())
            {

                // Get the abbreviation  
                var attributes =
                    typeof(Units).GetMember(unit.ToString()).SelectMany(m => m.GetCustomAttributes(typeof(UnitsAttributes), false));
                // A unit without the attribute uses its enum name as its abbreviation.
                var abbreviation = (attributes.OfType<UnitsAttributes>().FirstOrDefault()?.Abbreviation) ?? unit.ToString();


                LookupAbbreviations[unit] = abbreviation;
                LookupUnits[new[] { unit.ToString(), abbreviation }] = unit;
            }
        }
    }
}
