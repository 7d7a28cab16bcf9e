/*
 * Keeps the plug-in source settings: a read-only master repository path, user-added folder or web
 * sources, user-added zip files, and an update-check mode. A ConfigurationSettings tree holds the
 * stored values. ConfigureSettings finds or creates each named setting in that tree and attaches
 * widgets, validators and instructions to it. Each time the tree raises SettingsUpdated, the
 * setting handles are refreshed and the AdditionalSources and ZipSources lists are brought in line
 * with the rows. The constructor does not do this reconciliation, so those lists stay empty until
 * the first update. Validation callbacks check that names are present and unique across both
 * collections and that each location exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Package;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Package
{
    /// <summary>
    /// PackageProviderConfiguration contains the public settings ACE to look for and update plug-ins.
    /// </summary>
    [GlobalSettings]
    public class PackageProviderConfiguration : ISettingsProvider
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PackageProviderConfiguration()
        {
            // Initialize the collection that contains all of the possible settings.
            Settings = new ConfigurationSettings { Name = SettingsName };
            // Subscribing before the first ConfigureSettings means every later reload of the tree
            // goes through OnSettingsUpdated, which runs ConfigureSettings again.
            Settings.SettingsUpdated += OnSettingsUpdated;
            // Sets master, additional, zips and updateType, which every other member reads, so it
            // must run before any of them is used.
            ConfigureSettings();
        }

        #region Public Properties

        // Name by which the user knows this collection of settings.

        public const string SettingsProviderName = "Plug-ins";

        #region Settings for Display

        /// <summary>
        /// How often to check the NuGet source to get updates.
        /// </summary>
        public PackageUpdateCheck PackageUpdateCheck
        {
            // The stored string is the enum name written by the setter or chosen from
            // updateTypeValidator. A value that does not parse falls back to Automatic, even
            // though a newly created setting starts as Manual.
            get
            {
                PackageUpdateCheck value;
                return Enum.TryParse(updateType.Value, out value) ? value : PackageUpdateCheck.Automatic;
            }
            // Stores the enum name, for example "Manual", which the getter parses back.
            set { updateType.Value = value.ToString(); }
        }

        /// <summary>
        /// Properties for the master repository.
        /// </summary>
        [XmlIgnore]
        public PackageSource MasterSource { get; private set; }

        /// <summary>
        /// Collection of additional package sources.
        /// </summary>
        public IEnumerable<PackageSource> AdditionalSources
        {
            // The read-only wrapper reads the same list that the reconciliation methods change in
            // place, so callers see later updates but cannot add or remove sources.
            get { return additionalSources.AsReadOnly(); }
        }

        /// <summary>
        /// Collection of zip file sources.
        /// </summary>
        public IEnumerable<PackageSource> ZipSources
        {
            get { return zipSources.AsReadOnly(); }
        }

        #endregion

        #region Methods and Implementation of ISettingsProvider

        /// <summary>
        /// Name that users see.
        /// </summary>
        public string SettingsName
        {
            get { return SettingsProviderName; }
        }

        private const string SourceInstructions = "Select a location on local disk, portable storage, or network share that ACE packages can be loaded from.";
        private const string ZipInstructions = "Select an ACEZIP or ZIP file that contains ACE plug-ins.";

        /// <summary>
        /// The configuration settings of this provider.
        /// Users may interact with the settings through the Settings dialog or by name.
        /// </summary>
        [XmlIgnore]
        public ConfigurationSettings Settings { get; private set; }

        #endregion

        #region Methods used for Callbacks

        private static ValidationResult ValidateDirectoryExists(string s)
        {
            try
            {
                return Directory.Exists(Environment.ExpandEnvironmentVariables(s))
                    ? ValidationResult.Success
                    : new ValidationResult(ValidationMessageType.Error,
                        ValidationMessageCode.ValueInvalid, "Folder does not exist");
            }
            catch (System.Security.SecurityException e)
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                    "Folder is not valid: {0}.".FormatCurrent(e.Message));
            }
        }

        private static ValidationResult ValidateReadWriteDirectory(string s)
        {
            try
            {
                var path = Path.GetFullPath(Environment.ExpandEnvironmentVariables(s));
                var permission = new System.Security.Permissions.FileIOPermission(
                    System.Security.Permissions.FileIOPermissionAccess.AllAccess, path);
                // Demand throws SecurityException when the caller lacks full access to the path;
                // that is turned into a validation error rather than propagated. Full trust passes
                // every demand, so the folder is then listed and a file is created in it (deleted on
                // close); a missing or unreadable or unwritable folder fails there.
                permission.Demand();
                Directory.EnumerateFileSystemEntries(path).Any();
                using (File.Create(Path.Combine(path, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }
                return ValidationResult.Success;
            }
            catch (Exception e) when (e is System.Security.SecurityException || e is IOException || e is UnauthorizedAccessException)
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                    "Folder is not valid: {0}.".FormatCurrent(e.Message));
            }
        }

        #endregion

        #region Object Internal Methods

        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            // Runs first so that additional and zips point at the settings in the updated tree
            // before their rows are read.
            ConfigureSettings();
            ConfigureAdditionalSources();
            ConfigureZipSources();
        }

        /// <summary>
        /// Brings additionalSources in line with the rows of the custom-sources collection while
        /// keeping existing PackageSource objects, so handlers attached to them stay attached.
        /// Names are matched ordinally and ignore case. Rows whose name is gone are dropped,
        /// matching sources get their Uri and Enabled refreshed, and unmatched rows become new
        /// sources.
        /// </summary>
        private void ConfigureAdditionalSources()
        {
            // Deferred query, so it reads the rows each time it is enumerated in the lambdas
            // below.
            var names = additional.Items.Select(x => x.GetValue("Name"));

            // ToList takes a snapshot before Remove runs, because removing while the Where query
            // walks the same list would throw.
            additionalSources.Where(x => !names.Any(n => x.Name.EqualsOrdinal(n, true))).ToList()
                .ForEach(x => additionalSources.Remove(x));
            foreach (var source in additionalSources)
            {
                // When two rows share a name that differs only in case, the first row wins.
                var item = additional.Items.FirstOrDefault(x => source.Name.EqualsOrdinal(x.GetValue("Name"), true));
                if (item != null)
                {
                    bool enabled;
                    source.Uri = item.GetValue("Source");
                    // A missing or unparseable value gives false. For example "True" gives true,
                    // and "yes" gives false.
                    source.Enabled = bool.TryParse(item.GetValue("Enabled"), out enabled) && enabled;
                }
            }
            // New settings might have been created.
            names = additionalSources.Select(x => x.Name);
            // Here names reads additionalSources lazily. ToList builds every new source before Add
            // changes that list, which keeps the enumeration valid. It also means two new rows
            // with the same name both get added.
            additional.Items.Where(x => !names.Any(n => x.GetValue("Name").EqualsOrdinal(n, true)))
                .Select(item =>
                {
                    bool enabled;
                    return new PackageSource
                    {
                        Name = item.GetValue("Name"),
                        Uri = item.GetValue("Source"),
                        Enabled = bool.TryParse(item.GetValue("Enabled"), out enabled) && enabled
                    };
                }).ToList().ForEach(additionalSources.Add);
        }

        /// <summary>
        /// Same reconciliation as ConfigureAdditionalSources, applied to zipSources and the
        /// zipped-sources collection.
        /// </summary>
        private void ConfigureZipSources()
        {
            var names = zips.Items.Select(x => x.GetValue("Name"));

            zipSources.Where(x => !names.Any(n => x.Name.EqualsOrdinal(n, true))).ToList()
                .ForEach(x => zipSources.Remove(x));
            foreach (var source in zipSources)
            {
                var item = zips.Items.FirstOrDefault(x => source.Name.EqualsOrdinal(x.GetValue("Name"), true));
                if (item != null)
                {
                    bool enabled;
                    source.Uri = item.GetValue("Source");
                    source.Enabled = bool.TryParse(item.GetValue("Enabled"), out enabled) && enabled;
                }
            }
            // New settings might have been created.
            names = zipSources.Select(x => x.Name);
            zips.Items.Where(x => !names.Any(n => x.GetValue("Name").EqualsOrdinal(n, true)))
                .Select(item =>
                {
                    bool enabled;
                    return new PackageSource
                    {
                        Name = item.GetValue("Name"),
                        Uri = item.GetValue("Source"),
                        Enabled = bool.TryParse(item.GetValue("Enabled"), out enabled) && enabled
                    };
                }).ToList().ForEach(zipSources.Add);
        }

        /// <summary>
        /// Readonly so that the instance behind AdditionalSources never changes; its contents are
        /// only rebuilt by ConfigureAdditionalSources.
        /// </summary>
        private readonly List<PackageSource> additionalSources = new List<PackageSource>();

        private readonly List<PackageSource> zipSources = new List<PackageSource>();

        // This function creates an additional setting item.
        ConfigurationSetting AddCustomPluginSource(string name, string path)
        {
            var setting = new ConfigurationSetting("CustomPluginSource");
            setting.AddItem(new ConfigurationSetting("Name", name));
            setting.AddItem(new ConfigurationSetting("Source", path));
            setting.AddItem(new ConfigurationSetting("Enabled", true.ToString()));
            setting.Items.First(x => x.Name == "Name").Readonly = true;
            setting.Items.First(x => x.Name == "Source").Readonly = true;
            setting.Readonly = true;
            ConfigurationSettingExtensions.SetWidgetsAndValidation(SourceNameValidationFunction, SourceUriValidationFunction,
                Widgets.FolderSelect, SourceInstructions, setting);
            additional.AddItem(setting);
            return setting;
        }

        /// <summary>
        /// Only checks that a name is present. Uniqueness is checked separately by
        /// AdditionalSourcesCollectionValidationFunction.
        /// </summary>
        private ValidationResult SourceNameValidationFunction(string s)
        {
            return string.IsNullOrWhiteSpace(s)
                ? new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueRequired,
                    "Name is required.")
                : ValidationResult.Success;
        }

        private ValidationResult SourceUriValidationFunction(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueRequired,
                    "Source is required.");
            }
            if (s.StartsWithOrdinal("http", true))
            {
                Uri uri;
                if (!Uri.TryCreate(s, UriKind.Absolute, out uri))
                {
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.InvalidUri,
                        "The specified web address is not valid.");
                }
            }
            else if (!Directory.Exists(s))
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.DirectoryNotFound,
                    "Directory does not exist.");
            }
            return ValidationResult.Success;
        }

        private ValidationResult AceZipValidationFunction(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueRequired,
                    "Source is required.");
            }
            // The extension check ignores case, so "plugins.ZIP" passes. The file must also exist.
            if (!s.EndsWithOrdinal(".zip", true) && !s.EndsWithOrdinal(".acezip", true))
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                    "File extension must be acezip or zip.");
            }
            return File.Exists(s)
                ? ValidationResult.Success
                : new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.FileNotFound,
                    "File does not exist.");
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// Handles into the Settings tree, reassigned by every ConfigureSettings call so they
        /// follow a reloaded tree.
        /// </summary>
        private ConfigurationSetting master;
        private ConfigurationSetting updateType;
        private ConfigurationSetting additional;
        private ConfigurationSetting zips;

        #endregion

        #region ConfigureSettings

        /// <summary>
        /// Each choice pairs a label shown in the drop-down with the enum name that is stored,
        /// which the PackageUpdateCheck getter parses.
        /// </summary>
        private readonly VirtualEnumerationValidator<string> updateTypeValidator = new VirtualEnumerationValidator<string>(new[]
                {
                    new EnumerationElement<string>("Automatically check for updates", PackageUpdateCheck.Automatic.ToString()),
                    new EnumerationElement<string>("Manually check for updates", PackageUpdateCheck.Manual.ToString()),
                });

        /// <summary>  Create the settings collection</summary>
        private void ConfigureSettings()
        {
            var path = PluginPaths.MainPluginRepositoryPath;
            // The source object is built only on the first call, so later calls do not change its
            // path or Enabled state. A null or empty path leaves it disabled.
            MasterSource = MasterSource ?? new PackageSource
            {
                Enabled = !string.IsNullOrEmpty(path),
                Name = "Master Repository",
                Uri = path,
            };
            // GetSetting finds a setting already in the tree by name, and only when none exists is
            // a new one added. Repeated calls therefore never create duplicates.
            master = Settings.Items.GetSetting("Master Repository") ?? Settings.AddItem(
                new ConfigurationSetting("Master Repository", path));
            // The stored value is always replaced by the current repository path, and the setting
            // is locked against editing.
            master.Value = path;
            master.SetUnserializedProperties(Widgets.TextBox, new EmptyValidator<string>());
            master.Readonly = true;
            master.Instructions = "ACE can install plug-ins and get updates from a master repository.  You can specify additional sources, allowing ACE to get plug-ins from your local file system, network shares, and/or your company's NuGet server.";

            additional = Settings.Items.GetSetting("Custom Plug-in Sources") ?? Settings.AddItem(
                new ConfigurationSetting("Custom Plug-in Sources"));
            // The add-row function gives each new row a Name, a Source checked by
            // SourceUriValidationFunction and a folder picker. New names are then checked against
            // both collections.
            additional.SetCollectionInformation(true, true,
                ConfigurationSettingExtensions.GetAddRowFunction("CustomPluginSource", SourceNameValidationFunction, SourceUriValidationFunction,
                    Widgets.FolderSelect, SourceInstructions), AdditionalSourcesCollectionValidationFunction, false);

            zips = Settings.Items.GetSetting("Zipped Plug-in Sources") ?? Settings.AddItem(
                new ConfigurationSetting("Zipped Plug-in Sources"));
            // Zip rows use the same name checks, but their Source is validated as an existing .zip
            // or .acezip file and uses a zip-file picker.
            zips.SetCollectionInformation(true, true,
                ConfigurationSettingExtensions.GetAddRowFunction("ZipPluginSource", SourceNameValidationFunction, AceZipValidationFunction,
                    Widgets.AceZipSelect, ZipInstructions), AdditionalSourcesCollectionValidationFunction, false);

            // A new setting starts as Manual.
            updateType = Settings.Items.GetSetting("Check for Updates") ?? Settings.AddItem(
                new ConfigurationSetting("Check for Updates", PackageUpdateCheck.Manual.ToString()));
            updateType.SetUnserializedProperties(Widgets.DropDownListBox, updateTypeValidator);

            // Rows loaded from storage get the same widgets and validators as rows added through
            // the add-row functions.
            ConfigurationSettingExtensions.SetWidgetsAndValidation(SourceNameValidationFunction, SourceUriValidationFunction,
                Widgets.FolderSelect, SourceInstructions, additional.Items.ToArray());

            ConfigurationSettingExtensions.SetWidgetsAndValidation(SourceNameValidationFunction, AceZipValidationFunction,
                Widgets.AceZipSelect, ZipInstructions, zips.Items.ToArray());            
        }

        /// <summary>
        /// Rejects a name already used by another row in either collection, compared ordinally and
        /// ignoring case. The row being edited is skipped so it does not match itself. A null name
        /// is compared as an empty string. For example, with "Share" in the zipped sources, a
        /// custom row named "share" fails.
        /// </summary>
        ValidationResult AdditionalSourcesCollectionValidationFunction(ConfigurationSetting setting, string s)
        {
            s = s ?? string.Empty;
            return !additional.Items.Concat(zips.Items).Select(x => x.Items.GetSetting("Name"))
                .Where(x => !Equals(x, setting) && s.EqualsOrdinal(x.Value, true)).Any()
                ? ValidationResult.Success
                : new ValidationResult(ValidationMessageType.Error,
                    ValidationMessageCode.ValueInvalid,
                    "There is already a custom or zipped source named \"{0}\".".FormatCurrent(s));
        }

        #endregion

        #endregion
    }
}
