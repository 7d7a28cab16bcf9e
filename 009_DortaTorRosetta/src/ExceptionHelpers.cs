/*
 * A null check that throws ArgumentNullException.
 */
using System;
using System.Runtime.CompilerServices;

namespace DortaTor.Rosetta
{
    public static class ExceptionHelpers
    {
        /// <summary>
        /// Unless a name is passed explicitly, the reported name is the calling member's name, not
        /// the argument's name.
        /// </summary>
        public static void AssertNotNull(this object parameter, [CallerMemberName]  string parameterName = "")
        {
            if (parameter == null)
                throw new ArgumentNullException(parameterName);
        }
    }
}
