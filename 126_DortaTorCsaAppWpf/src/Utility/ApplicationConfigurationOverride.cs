namespace DortaTor.Csa.App.Wpf.Utility
{
    using System.Collections.Specialized;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using DortaTor.Csa;

    /// <summary>
    /// Applies the user's application-setting overrides over the program's own app.config settings, so that
    /// switches such as ForceAllowApplicationUpdating or ForceExternalComputer can be set without write access
    /// to the program folder. The overrides stand in an appSettings section of "App.config.override" in the
    /// user's settings folder; a missing file changes nothing.
    /// </summary>
    public static class ApplicationConfigurationOverride
    {
        public const string OverrideFileName = "App.config.override";

        public static string OverrideFilePath => Path.Combine(ApplicationDataPathSettings.UserSettingsFolder, OverrideFileName);

        public static void ApplyConfigurationOverrides()
        {
            ApplyConfigurationOverrides(OverrideFilePath);
        }

        public static void ApplyConfigurationOverrides(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }

            var overrides = XDocument.Load(path).Descendants("appSettings").Elements("add")
                .Where(e => e.Attribute("key") != null)
                .ToList();

            // The settings collection is read-only once loaded; it is opened for the overrides only.
            NameValueCollection settings = ConfigurationManager.AppSettings;
            PropertyInfo readOnly = typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.Instance | BindingFlags.NonPublic);
            readOnly.SetValue(settings, false);
            try
            {
                overrides.ForEach(e => settings[(string)e.Attribute("key")] = (string)e.Attribute("value"));
            }
            finally
            {
                readOnly.SetValue(settings, true);
            }
        }
    }
}
