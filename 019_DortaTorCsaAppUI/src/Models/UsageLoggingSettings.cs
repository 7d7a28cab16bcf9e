/*
 * Holds the usage-logging configuration in an XML file: a persistent random user id, the opt-in
 * flag and the hash of the privacy statement the user last accepted. The constructor restores that
 * file if it exists and adds any missing setting with a default. It then hashes the current
 * privacy statement to tell whether it changed since the user opted in. Save writes everything
 * back and, for opted-in users, records the current hash as accepted.
 */
using DortaTor.Csa.App.Profiling.Interfaces;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Preferences;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Validation;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.IO;
using System.Xml.Linq;

namespace DortaTor.Csa.App.UI.Models
{
    public sealed class UsageLoggingSettings : IUsageLoggingSettings, ISettingsProviderDetails, ISettingsProvider
    {
        #region Public properties
        public string ApplicationName { get; } = "ACE";

        public string ApplicationTheme { get; }

        public string ApplicationVersion { get; } = $"{RuntimeEnvironment.CurrentApplicationVersion}";

        /// <summary>
        /// Every instance in the process gets the same value, unlike UserId, which is stored and
        /// reused across runs.
        /// </summary>
        public string InstanceId { get; } = ActiveInstanceId;

        /// <summary>
        /// True only when no settings file existed at construction; a successful Save clears it.
        /// </summary>
        public bool IsFirstUse { get; private set; }

        /// <summary>
        /// Set only for an opted-in user whose stored hash and current statement hash are both
        /// non-empty and differ; Save clears it while the user is opted in.
        /// </summary>
        public bool IsPrivacyStatementNew { get; private set; }

        public string PrivacyStatementPath { get; } = Path.Combine(ApplicationDataPathSettings.ExecutableFolderPath, "ApplicationProfilingPrivacyStatement.rtf");

        public string SettingsName { get; } = Name;

        public ConfigurationSettings Settings { get; } = new ConfigurationSettings(Name);

        public string SettingsHeader => "Usage Logging Settings";

        public string SettingsDescription => "Configuration settings for application usage logging. Enables/disables application level usage collection.";

        public string UserId => userIdSetting.Value;

        public bool UserOptedIn
        {
            get => userOptedInSetting.Value.SafeCast<bool>();
            // Stored as "True" or "False" through string interpolation.
            set => userOptedInSetting.Value = $"{value}";
        }
        #endregion

        #region Public constructors and destructors
        public UsageLoggingSettings()
        {
            // Restoring has to come before the GetSetting calls below, so that restored values are
            // found instead of defaults being added.
            if (!File.Exists(settingsPath))
            {
                IsFirstUse = true;
            }
            else
            {
                try
                {
                    RestoreSettings();
                }
                catch(IOException ex)
                {
                    // A missing, unreadable or malformed file is only logged, and the defaults
                    // below then take the place of the lost values.
                    TraceLogger.WriteLine($"Error restoring settings from {settingsPath}:\r\n{ex}");
                }
            }

            // Each setting is taken from the restored file or, when absent, added with a default:
            // a new GUID for the user id, false for opt-in and an empty hash.
            userIdSetting = Settings.Items.GetSetting(nameof(UserId)) ?? Settings.AddItem(new ConfigurationSetting(nameof(UserId), $"{Guid.NewGuid()}"));
            userOptedInSetting = Settings.Items.GetSetting("OptIn") ?? Settings.AddItem(new ConfigurationSetting("OptIn", $"{false}"));
            privacyStatementSHASetting = Settings.Items.GetSetting("PrivacyStatementSHA") ?? Settings.AddItem(new ConfigurationSetting("PrivacyStatementSHA", string.Empty));

            // Must run last, because it reads UserOptedIn and privacyStatementSHASetting, which
            // are assigned just above.
            currentPrivacyStatementSHA = GetCurrentPrivacyStatementSHA();
        }

        public UsageLoggingSettings(UserPreferencesConfiguration preferences) : this()
        {
            // The preferences are only checked for null; the theme is always the fixed Fluent key.
            preferences.AssertNotNull(nameof(preferences));

            ApplicationTheme = FluentThemeKey;
        }
        #endregion

        #region Public methods
        public void Save()
        {
            new Action(() =>
            {
                if (UserOptedIn)
                {
                    // Opting in counts as accepting the current statement, so the stored hash is
                    // updated and the new-statement flag cleared.
                    privacyStatementSHASetting.Value = currentPrivacyStatementSHA;
                    IsPrivacyStatementNew = false;
                }

                // Errors from this block go to ThrowOnError, whose factory wraps them in an
                // IOException.
                File.WriteAllText(settingsPath, Settings.SaveSettings().ToString());

                IsFirstUse = false;
            }).ThrowOnError(ex => new IOException("Error saving the settings", ex));
        }
        #endregion

        #region Private properties
        /// <summary>
        /// Generated once per process and shared by every instance through InstanceId.
        /// </summary>
        private static readonly string ActiveInstanceId = $"{Guid.NewGuid()}";
        #endregion

        #region Private fields
        private const string FluentThemeKey = "Fluent";
        private const string Name = "Application Usage Logging";

        private readonly string currentPrivacyStatementSHA;

        private readonly ConfigurationSetting userIdSetting;

        private readonly ConfigurationSetting userOptedInSetting;

        private readonly ConfigurationSetting privacyStatementSHASetting;

        private readonly string settingsPath = Path.Combine(ApplicationDataPathSettings.UsageProfilingFolder, "UsageLoggingSettings.xml");
        #endregion

        #region Private methods
        private string GetCurrentPrivacyStatementSHA()
        {
            if (!File.Exists(PrivacyStatementPath))
            {
                TraceLogger.WriteLine($"Privacy statement \"{PrivacyStatementPath}\" does not exist");
                // An empty hash never marks the statement as new.
                return string.Empty;
            }

            try
            {
                string currentSHA = new FileInfo(PrivacyStatementPath).ComputeSHA();

                // Example: an opted-in user stored hash A and the file now hashes to B, so
                // IsPrivacyStatementNew becomes true; a user who never opted in, or who has no
                // stored hash, keeps it false.
                if (UserOptedIn &&
                    !string.IsNullOrEmpty(currentSHA) &&
                    !string.IsNullOrEmpty(privacyStatementSHASetting.Value))
                {
                    IsPrivacyStatementNew = currentSHA != privacyStatementSHASetting.Value;
                }

                return currentSHA;
            }
            catch (IOException ex)
            {
                TraceLogger.WriteLine($"Error reading privacy statement \"{PrivacyStatementPath}\": {ex}");
                return string.Empty;
            }
        }

        private void RestoreSettings()
        {
            try
            {
                Settings.RestoreSettings(XElement.Load(settingsPath));
            }
            catch (Exception exception)
            {
                // Every failure, such as bad XML, becomes an IOException so that the constructor's
                // single catch handles it.
                throw new IOException("Error restoring settings", exception);
            }
        }
        #endregion
    }
}
