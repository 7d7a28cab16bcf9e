/*
 * Holds the null-argument guard that the contexts use in their constructors and property setters.
 */
using System;
using System.Runtime.CompilerServices;

namespace DortaTor.Peitho
{
    internal static class ExceptionHelpers
    {
        /// <summary>
        /// When no name is passed, CallerMemberName fills in the calling member's name. A null int?
        /// boxes to null, so this also guards the Timeout_ms setter.
        /// </summary>
        public static void AssertNotNull(this object parameter, [CallerMemberName] string parameterName = "")
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

    }
}
