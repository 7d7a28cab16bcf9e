using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Extensions;

namespace DortaTor.Csa.UI.Themes
{
    public static class ThemeSelector
    {
        private const string ClassicThemeKey = "Vista";
        private const string FluentThemeKey = "Fluent";

        /// <summary>
        /// Gets a value indicating whether the application should use the classic ACE UI theme.
        /// This property is true when the user has explicitly enabled "Use Classic ACE UI" in settings,
        /// false when using the modern Fluent theme (default behavior).
        /// </summary>
        public static bool UseClassicAceUi { get; private set; }

        public static void ApplyPreferredTheme()
        {
            var settingsPath = Path.Combine(
                ApplicationDataPathSettings.UserSettingsFolder,
                "Configuration.Settings.xml");

            if (!File.Exists(settingsPath))
            {
                ApplyDefaultTheme();
                return;
            }

            XNamespace ns = "DortaTor/Csa/Settings.xsd";
            var preferencesSettings = System.Xml.Linq.XElement.Load(settingsPath)
                .Elements(ns + "Settings")
                .FirstOrDefault(x => x.AttributeValue("Name", string.Empty)
                    .EqualsOrdinal("Preferences", true));

            var useClassicAceUi = preferencesSettings?
                .Elements(ns + "Item")
                .FirstOrDefault(x => x.AttributeValue("Name", string.Empty)
                    .EqualsOrdinal("Use Classic ACE UI", true));

            if (useClassicAceUi != null && bool.TryParse(useClassicAceUi.AttributeValue("Value", string.Empty), out var useClassic))
            {
                var key = useClassic ? ClassicThemeKey : FluentThemeKey;
                Application.Current.MergeThemeDictionaries(key);
                UseClassicAceUi = useClassic;
            }
            else
            {
                ApplyDefaultTheme();
            }
        }

        private static void ApplyDefaultTheme()
        {
            Application.Current.MergeThemeDictionaries(FluentThemeKey);
            UseClassicAceUi = false;
        }
    }
}
