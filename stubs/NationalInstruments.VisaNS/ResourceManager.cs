// Plain stand-in for NationalInstruments.VisaNS.ResourceManager (NI-VISA): the local resource
// manager, which on this machine knows no device unless the setting NIVISA_STANDIN_UNIT (environment)
// names one unit's resource (e.g. USB0::0x0456::0x0723::0001::RAW). As the callers expect of VISA, a
// search that matches nothing throws ArgumentException.
using System;
using System.Text.RegularExpressions;

namespace NationalInstruments.VisaNS
{
    public sealed class ResourceManager
    {
        private static readonly ResourceManager local = new ResourceManager();

        private ResourceManager()
        {
        }

        public static ResourceManager GetLocalManager()
        {
            return local;
        }

        public string[] FindResources(string expression)
        {
            if (expression == null) throw new ArgumentNullException("expression");
            string unit = StandInUnit;
            // VISA expressions: '?' is one character, '*' repeats the one before it any number of times.
            string pattern = "^" + Regex.Escape(expression).Replace("\\?", ".").Replace("\\*", "*") + "$";
            if (unit != null && Regex.IsMatch(unit, pattern, RegexOptions.IgnoreCase))
                return new[] { unit };
            throw new ArgumentException("No VISA resource matches '" + expression + "'.", "expression");
        }

        /// <summary>The resource name of the one unit that the setting asks for, or null.</summary>
        internal static string StandInUnit
        {
            get
            {
                string unit = Environment.GetEnvironmentVariable("NIVISA_STANDIN_UNIT");
                return string.IsNullOrWhiteSpace(unit) ? null : unit.Trim();
            }
        }
    }
}
