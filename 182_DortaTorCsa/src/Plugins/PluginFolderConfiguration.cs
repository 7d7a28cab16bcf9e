/*
 * Keeps the global "Startup" list of folders that plug-ins load from, where each entry has a path
 * and an Enabled flag. Whenever the settings are created or updated, ConfigureSettings re-binds
 * the "Folders" collection. It registers the factory and duplicate validator for new entries,
 * appends any stock folder that is absent, and reapplies widgets and validators. Stock entries are
 * made read-only, while user entries must name an existing directory. PluginFolders is the read
 * side: it yields enabled, distinct paths whose expanded form exists on disk.
 */
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace DortaTor.Csa.Plugins
{
    [GlobalSettings]
    public partial class PluginFolderConfiguration : ISettingsProviderDetails, ISettingsProvider
    {
        /// <summary>
        /// Compared case-insensitively against stored paths, both when they are appended and when
        /// they are marked read-only.
        /// </summary>
        public static readonly IEnumerable<string> StockFolders = new[] { PluginPaths.RawPluginInstallPath, PluginSubFolder, EnvironmentVariableFolder };

        private const string Pathname = "Plug-in Folder";
        private const string PluginSubFolder = @"%EXEDIR%\Plugins";
        private const string EnvironmentVariableFolder = @"%ACEDEBUGPLUGINS%\";
        /// <summary>
        /// Fed the existing paths in ConfigureSettings, and asked for names when CreateFolder makes
        /// a new entry.
        /// </summary>
        private readonly UniqueNamer uniqueName = new UniqueNamer();
        private readonly object lockObject = new object();
        /// <summary>
        /// Only its Name is used at first; ConfigureSettings replaces it with the collection
        /// actually stored in Settings.
        /// </summary>
        private ConfigurationSetting folders = new ConfigurationSetting("Folders");

        public PluginFolderConfiguration()
        {
            Settings = new ConfigurationSettings { Name = SettingsName };
            Settings.SettingsUpdated += OnSettingsUpdated;
            ConfigureSettings();
        }

        public string SettingsName => "Startup";

        [XmlIgnore]
        public ConfigurationSettings Settings { get; private set; }

        public string SettingsHeader => "Plug-in Directory Settings";
        public string SettingsDescription => "Configuration settings for selecting the current plug-in load directory. This controls the directory where the start screen plug-ins initialize from.";

        /// <summary>
        /// Evaluated on each enumeration, without the lock. A missing or uncastable Enabled counts
        /// as true. Paths are returned unexpanded, and only their expanded form is checked for
        /// existence. Distinct uses the default string comparer, so paths differing only in case
        /// both survive.
        /// </summary>
        public IEnumerable<string> PluginFolders => folders.Items
            .Select(f => f.Items)
            .Where(f => f.GetSetting("Enabled").Value.SafeCast(true))
            .Select(f => f.GetSetting(Pathname).Value.SafeCast(string.Empty))
            .Distinct()
            .Where(x => Directory.Exists(Environment.ExpandEnvironmentVariables(x)));

        /// <summary>
        /// Rebinding after each update restores widgets and validators, which are not serialized,
        /// and adds back any stock folder.
        /// </summary>
        private void OnSettingsUpdated(object sender, EventArgs eventArgs) => ConfigureSettings();

        /// <summary>
        /// Binds the "Folders" collection of the settings: every stock folder is listed, and each
        /// folder gets its widgets and validators again after a load.
        /// </summary>
        private void ConfigureSettings()
        {
            lock (lockObject)
            {
                // Reuses the stored collection when present, so saved folders survive.
                folders = Settings.Items.GetSetting(folders.Name) ?? Settings.AddItem(new ConfigurationSetting(folders.Name));
                folders.SetCollectionInformation(true, true, CreateFolder, ValidateFolders);

                // Entries without a path give null here; they are kept for the stock check but
                // skipped for the namer.
                var paths = folders.Items.Select(f => f.Items.GetSetting(Pathname)?.Value).ToList();
                paths.Where(p => p != null).ForEach(uniqueName.AddUsedName);
                foreach (var stock in StockFolders.Where(s => !paths.Contains(s, StringComparer.OrdinalIgnoreCase)))
                {
                    var folder = new ConfigurationSetting("Folder");
                    folder.AddItem(new ConfigurationSetting(Pathname, stock));
                    folder.AddItem(new ConfigurationSetting("Enabled", true.ToString()));
                    folders.AddItem(folder);
                }

                // Runs after the stock entries are appended, so those get their read-only state
                // too.
                folders.Items.ForEach(ApplyFolderWidgets);
            }
        }

        /// <summary>
        /// The currentItems argument is not used; uniqueness comes only from the namer.
        /// </summary>
        private ConfigurationSetting CreateFolder(IEnumerable<ConfigurationSetting> currentItems)
        {
            var folder = new ConfigurationSetting("Folder");

            var name = uniqueName.CheckAndRename("NewPluginFolder");

            folder.AddItem(new ConfigurationSetting(Pathname, name));
            folder.AddItem(new ConfigurationSetting("Enabled", true.ToString()));

            return SetFolderWidgetsAndValidators(folder);
        }

        private ConfigurationSetting SetFolderWidgetsAndValidators(ConfigurationSetting folder)
        {
            var pathnameSetting = folder.Items.GetSetting(Pathname);
            if (pathnameSetting != null)
            {
                // A stock path locks the entry, its path and its Enabled flag, and skips the
                // existence check.
                if (StockFolders.Contains(pathnameSetting.Value, StringComparer.OrdinalIgnoreCase))
                {
                    pathnameSetting.SetUnserializedProperties(Widgets.FolderSelect, new EmptyValidator<string>());
                    folder.Readonly = true;
                    folder.Items.GetSetting(Pathname).Readonly = true;
                    folder.Items.GetSetting("Enabled").Readonly = true;
                }
                else
                {
                    pathnameSetting.SetUnserializedProperties(Widgets.FolderSelect, new ActionValidator<string>(ValidateDirectory));
                }
            }

            // The Enabled checkbox is set for both stock and user entries.
            folder.Items.GetSetting("Enabled").RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties(Widgets.CheckBox, new EmptyValidator<bool>()));

            return folder;
        }

        /// <summary>
        /// Environment variables are expanded first, so "%EXEDIR%\Plugins" is checked at its real
        /// location.
        /// </summary>
        private ValidationResult ValidateDirectory(string s) => Directory.Exists(Environment.ExpandEnvironmentVariables(s))
            ? ValidationResult.Success
            : new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, "Folder does not exist");


        /// <summary>
        /// Discards the returned setting so the method fits ForEach.
        /// </summary>
        private void ApplyFolderWidgets(ConfigurationSetting x) => SetFolderWidgetsAndValidators(x);

        /// <summary>
        /// Rejects a path already used by another entry. Null is treated as an empty string, and
        /// the setting being edited is excluded so it does not match itself.
        /// </summary>
        private ValidationResult ValidateFolders(ConfigurationSetting setting, string s)
        {
            s = s ?? string.Empty;
            if (!folders.Items
                .Select(x => x.Items.GetSetting(Pathname))
                .Where(x => !Equals(x, setting) && s.EqualsOrdinal(x.Value, true)).Any())
            {
                return ValidationResult.Success;
            }


            return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, $"That plug-in folder has already been added.");
        }
    }
}
