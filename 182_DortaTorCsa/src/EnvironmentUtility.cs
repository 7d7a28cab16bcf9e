/*
 * Keeps the process on English culture conventions. It reports which of four English cultures the
 * system knows. When the current thread culture is not one of them, it sets CultureInfo's default
 * thread cultures to en-US by reflection. Public static properties are tried first, then
 * non-public static fields.
 */
namespace DortaTor.Csa
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Threading;

    /// <summary>
    /// Provides utilities around manipulating the current execution environment
    /// </summary>
    public static class EnvironmentUtility
    {
        public const string PreferedCulture = "en-US";

        /// <summary>
        /// The culture names accepted as they are; both the supported list and the early exit in
        /// SetDefaultThreadCurrentCulture check against these.
        /// </summary>
        private static readonly string[] UsableCultures = new[] { "en-CA", "en-GB", "en-IE", "en-US" };

        /// <summary>
        /// Gets a readonly list of supported cultures
        /// </summary>
        public static IEnumerable<string> SupportedCultures
        {
            get
            {
                // Returns display names rather than culture names, and only for those of the four
                // cultures that the running system knows.
                return CultureInfo.GetCultures(CultureTypes.AllCultures)
                    .Where(c => UsableCultures.Contains(c.Name))
                    .Select(c => c.DisplayName).AsEnumerable();
            }
        }

        /// <summary>
        /// Set default thread culture to US English.
        /// </summary>
        public static void SetDefaultThreadCurrentCulture()
        {
            var current = Thread.CurrentThread.CurrentCulture;
            // Compared ignoring case, so a current culture such as en-GB leaves everything
            // untouched.
            if(UsableCultures.Contains(current.Name, StringComparer.OrdinalIgnoreCase))
            {
                return;
            }

            // Created outside the try block, so a missing en-US culture surfaces as the
            // InvalidOperationException from GetPreferedCulture rather than the wrapper below.
            var prefered = GetPreferedCulture();
            var type = typeof(CultureInfo);

            // first try getter properties (4.0 or later)...
            try
            {
                var flags = BindingFlags.Static | BindingFlags.Public;
                var names = new[] { "DefaultThreadCurrentCulture", "DefaultThreadCurrentUICulture" };
                var properties = type.GetProperties(flags).Where(p => names.Contains(p.Name, StringComparer.OrdinalIgnoreCase)).ToList();
                if (properties.Any())
                {
                    // The culture and the UI culture both receive the same en-US instance.
                    properties.ForEach(p => p.SetValue(null, prefered, null));
                    return;
                }

                // now try fields in case this is an older version of the framework
                flags = BindingFlags.Static | BindingFlags.NonPublic;
                names = new[] { "s_userDefaultCulture", "s_userDefaultUICulture", "m_userDefaultCulture", "m_userDefaultUICulture" };
                var fields = type.GetFields(flags).Where(p => names.Contains(p.Name, StringComparer.OrdinalIgnoreCase)).ToList();
                if (fields.Any())
                {
                    fields.ForEach(f => f.SetValue(null, prefered));
                    return;
                }

                throw new NotSupportedException("Could not resolve required methods in current framework version");
            }
            catch(Exception ex)
            {
                // Any failure, including the not-supported case above, is rethrown as
                // InvalidOperationException with the original as inner exception.
                throw new InvalidOperationException("Error setting default culture to en-US", ex);
            }
        }

        private static CultureInfo GetPreferedCulture()
        {
            try
            {
                return CultureInfo.CreateSpecificCulture(PreferedCulture);
            }
            catch (CultureNotFoundException ex)
            {
                throw new InvalidOperationException($"Required culture {PreferedCulture} is not installed", ex);
            }
        }
    }
}
