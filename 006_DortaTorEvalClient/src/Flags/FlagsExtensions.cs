using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Flags
{
    public static class FlagsExtensions
    {
        /// <summary>
        /// The single-bit members of a [Flags] enum that are set in the value, in declaration
        /// order; None and combined members are never returned.
        /// </summary>
        public static IEnumerable<T> GetEnumerable<T>(this T flags) where T : struct, Enum
        {
            ulong bits = Convert.ToUInt64(flags);
            return Enum.GetValues(typeof(T)).Cast<T>().Where(flag =>
            {
                ulong bit = Convert.ToUInt64(flag);
                return bit != 0 && (bit & (bit - 1)) == 0 && (bits & bit) == bit;
            });
        }
    }
}
