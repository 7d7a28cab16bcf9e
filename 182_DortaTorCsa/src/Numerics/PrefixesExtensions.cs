using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Extensions set for the Prefixes structure
    /// </summary>
    public static class PrefixesExtensions
    {
        /// <summary>
        /// Retrieves the SI prefix from an perfix
        /// </summary>
        /// <returns>The SI prefix for the provided prefix</returns>
        public static string SiPrefix(this Prefixes prefix)
        {
            // A value missing from the table, such as an undefined cast integer, gives null here
            // and an exponent of 0 below.
            return PrefixesInformation.GetInfo(prefix)?.SiPrefix ?? null;
        }

        /// <summary>
        /// Retrieves the exponent from an perfix
        /// </summary>
        /// <returns>The exponent for the provided prefix</returns>
        public static int Exponent(this Prefixes prefix)
        {
            return PrefixesInformation.GetInfo(prefix)?.Exponent ?? 0;
        }
    }

    /// <summary>
    /// Information about PrefixesInformation
    /// </summary>
    public sealed class PrefixesInformation
    {
        /// <summary>
        /// Info must stay declared before the Prefixes and EngineeringPrefixes initializers,
        /// because static initializers run in textual order and both read it. Both properties are
        /// LINQ queries that are evaluated again on each enumeration.
        /// </summary>
        private static readonly Dictionary<Prefixes, PrefixesInformation> Info = CreatePrefixInfo();

        private PrefixesInformation(Prefixes prefix, string siPrefix, int exponent)
        {
            this.Prefix = prefix;
            this.SiPrefix = siPrefix;
            this.Exponent = exponent;
        }

        /// <summary>
        /// Returns the prefix enum
        /// </summary>
        public Prefixes Prefix { get; }

        /// <summary>
        /// Returns the SI prefix
        /// </summary>
        public string SiPrefix { get; }

        /// <summary>
        /// Returns the exponent
        /// </summary>
        public int Exponent { get; }

        /// <summary>
        /// All prefixes ordered by exponent
        /// </summary>
        public static IEnumerable<PrefixesInformation> Prefixes { get; } = Info.Values.OrderBy(p => p.Exponent);

        /// <summary>
        /// Just the prefixes for the engineering scale
        /// </summary>
        public static IEnumerable<PrefixesInformation> EngineeringPrefixes { get; } = Prefixes.Where(p => p.Exponent % 3 == 0);

        /// <summary>
        /// Try and find a matching engineering prefix
        /// </summary>
        /// <param name="input">the input value to match</param>
        /// <param name="information">The returned PrefixesInformation object</param>
        /// <returns>true if found</returns>
        public static bool TryFindMatchingEngineeringPrefix(string input, out PrefixesInformation information)
        {
            return TryFindMatch(EngineeringPrefixes, input, out information);
        }

        /// <summary>
        /// Try and find a matching prefix
        /// </summary>
        /// <param name="input">the input value to match</param>
        /// <param name="information">The returned PrefixesInformation object</param>
        /// <returns>true if found</returns>
        public static bool TryFindMatchingPrefix(string input, out PrefixesInformation information)
        {
            return TryFindMatch(Prefixes, input, out information);
        }

        internal static PrefixesInformation GetInfo(Prefixes prefix)
        {
            return Info.TryGetValue(prefix, out PrefixesInformation value) ? value : null;
        }

        private static Dictionary<Prefixes, PrefixesInformation> CreatePrefixInfo()
        {
            var prefixInfoSet = new Dictionary<Prefixes, PrefixesInformation>();

            foreach (var p in Enum.GetValues(typeof(Prefixes)).OfType<Prefixes>())
            {
                // The enum's underlying value is used as the power-of-ten exponent.
                var exponent = (int)p;
                var pName = p.ToString();
                string siPfx;
                switch (p)
                {
                    // None and Auto have no symbol. Deca and Micro are listed because the
                    // first-letter rule cannot produce their symbols.
                    case Numerics.Prefixes.None:
                    case Numerics.Prefixes.Auto:
                        siPfx = string.Empty;
                        break;
                    case Numerics.Prefixes.Deca:
                        siPfx = "da";
                        break;
                    case Numerics.Prefixes.Micro:
                        siPfx = "µ";
                        break;
                    default:
                        // A member with value 3 or less gets its lower-cased first letter. A
                        // member with a higher value gets its upper-cased first letter.
                        siPfx = exponent <= 3
                                    ? pName.Substring(0, 1).ToLowerInvariant()
                                            : pName.Substring(0, 1).ToUpperInvariant();
                        break;
                }
                // Enum members sharing one value would make Add throw, which fails the type
                // initializer.
                prefixInfoSet.Add(p, new PrefixesInformation(p, siPfx, exponent));
            }

            return prefixInfoSet;
        }

        private static bool TryFindMatch(IEnumerable<PrefixesInformation> collection, string input, out PrefixesInformation information)
        {
            // Shorter symbols are tried first, and the match is exact and case-sensitive. "u" is
            // also accepted for micro. Null input never matches, and empty input matches the first
            // prefix with an empty symbol.
            information = collection.OrderBy(p => p.SiPrefix.Length)
                                    .FirstOrDefault(p => p.SiPrefix.Equals(input)
                                                         || (p.Prefix == Numerics.Prefixes.Micro && "u".Equals(input)));
            return information != null;
        }
    }
}
