/*
 * Holds the plug-in package source settings: one main repository built in code, plus three
 * user-edited collections of custom folder or feed sources, zip files, and authenticated feeds,
 * each mirrored into a list of CsaPackageSource objects. ConfigureSettings finds or creates the
 * setting nodes and attaches validators and widgets. The three Configure*Sources methods bring the
 * lists in line with those nodes whenever SettingsUpdated fires or a save completes. Authenticated
 * API keys are masked for display, with the encrypted value kept in a side dictionary. Saving must
 * call PrepareForSave, then CompleteSave; between the two, display masking and settings-driven
 * rebuilds are suspended.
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
using static DortaTor.Csa.Settings.ConfigurationSettingExtensions;
using Directory = System.IO.Directory;
using File = System.IO.File;

namespace DortaTor.Csa.PackageManagement.Package
{
    /// <summary>
    /// The settings node is named after SettingsProviderName, and the class also takes part in the
    /// save sequence through ISavePreparation.
    /// </summary>
    [GlobalSettings]
    public class PackageProviderConfiguration : ISettingsProviderDetails, ISavePreparation
    {
        public const string SettingsProviderName = "Plug-ins";
        private const string SourceInstructions = "Select a location on local disk, portable storage, or network share that ACE packages can be loaded from.";
        private const string ZipInstructions = "Select an ACEZIP or ZIP file that contains ACE plug-ins.";
        private const string AuthenticatedSourceInstructions = "Enter the URL of an authenticated NuGet feed along with credentials.";
        /// <summary>
        /// Live objects rebuilt from the settings collections. They stay empty until
        /// OnSettingsUpdated or CompleteSave runs, because the constructor only configures the
        /// setting nodes.
        /// </summary>
        private readonly List<CsaPackageSource> additionalSources = new List<CsaPackageSource>();
        private readonly List<CsaPackageSource> zipSources = new List<CsaPackageSource>();
        private readonly List<CsaPackageSource> authenticatedSources = new List<CsaPackageSource>();
        /// <summary>
        /// References into the Settings tree. ConfigureSettings reassigns them each time it runs,
        /// and other methods read them without null checks, so ConfigureSettings must run first.
        /// </summary>
        private ConfigurationSetting updateType;
        private ConfigurationSetting additional;
        private ConfigurationSetting zips;
        private ConfigurationSetting authenticated;
        private ConfigurationSetting removeUnusedPackageDependencies;
        /// <summary>
        /// Limits the dropdown to two choices. Each shows readable text but stores the enum member
        /// name, so the PackageUpdateCheck getter can parse it back.
        /// </summary>
        private readonly VirtualEnumerationValidator<string> updateTypeValidator = new VirtualEnumerationValidator<string>(new[] { new EnumerationElement<string>("Automatically check for updates", PackageUpdateCheck.Automatic.ToString()), new EnumerationElement<string>("Manually check for updates", PackageUpdateCheck.Manual.ToString()) });

        /// <summary>
        /// The SettingsUpdated handler is attached before ConfigureSettings runs. ConfigureSettings
        /// reads Settings through its getter, which walks authenticatedSources; that list is still
        /// empty here, so the walk does nothing even though authenticated is not yet assigned.
        /// </summary>
        public PackageProviderConfiguration()
        {
            Settings = new ConfigurationSettings { Name = SettingsName };
            Settings.SettingsUpdated += OnSettingsUpdated;
            ConfigureSettings();
        }

        public PackageUpdateCheck PackageUpdateCheck
        {
            // A missing or unparsable stored value falls back to default(PackageUpdateCheck), the
            // enum's zero value, rather than throwing.
            get => Enum.TryParse(updateType.Value, out PackageUpdateCheck result) ? result : default(PackageUpdateCheck);
            set => updateType.Value = value.ToString();
        }

        /// <summary>
        /// Any value that bool.TryParse rejects reads as false, even though a newly created setting
        /// stores "True".
        /// </summary>
        public bool RemoveUnusedPackageDependencies => bool.TryParse(removeUnusedPackageDependencies.Value, out bool removeUnusedPackageDependenciesValue) && removeUnusedPackageDependenciesValue;

        /// <summary>
        /// Built from PluginPaths on every ConfigureSettings call and never stored. Any stored
        /// "Main Repository" entry is removed instead.
        /// </summary>
        [XmlIgnore]
        public CsaPackageSource MainSource { get; private set; }

        /// <summary>
        /// AsReadOnly wraps the live list, so callers holding this sequence see later syncs without
        /// being able to change it.
        /// </summary>
        public IEnumerable<CsaPackageSource> AdditionalSources => additionalSources.AsReadOnly();

        public IEnumerable<CsaPackageSource> ZipSources => zipSources.AsReadOnly();

        public IEnumerable<CsaPackageSource> AuthenticatedSources => authenticatedSources.AsReadOnly();

        public string SettingsHeader => "Package Providers";

        public string SettingsDescription => "Create package repository links to support plug-in installation. Can be used to enable/disable package repos or add custom plug-in package installation sources, e.g. ACEZIP files, local/remote package repos.";

        public string SettingsName => SettingsProviderName;

        /// <summary>
        /// Maps an authenticated source name to its encrypted API key while the setting itself
        /// shows the "********" mask. Lookups use the source name exactly as stored, not ignoring
        /// case.
        /// </summary>
        private readonly Dictionary<string, string> storedEncryptedValues = new Dictionary<string, string>();
        /// <summary>
        /// True from PrepareForSave until CompleteSave. While set, the Settings getter skips
        /// re-masking and OnSettingsUpdated skips rebuilding, so the encrypted values written for
        /// saving are not overwritten mid-save.
        /// </summary>
        private bool isSaving = false;
        private ConfigurationSettings settingsField;

        [XmlIgnore]
        public bool IsSaving => isSaving;

        [XmlIgnore]
        public ConfigurationSettings Settings
        {
            // Reading Settings has a side effect: outside a save, it re-masks any API key whose
            // value matches its stored encrypted copy.
            get
            {
                if (!isSaving)
                {
                    EnsureApiKeysForOperation();
                }
                return settingsField;
            }
            private set => settingsField = value;
        }

        /// <summary>
        /// Only rejects null, empty or whitespace names. Uniqueness is checked separately by
        /// AdditionalSourcesCollectionValidationFunction.
        /// </summary>
        private static ValidationResult SourceNameValidationFunction(string s)
        {
            return string.IsNullOrWhiteSpace(s)
                ? new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueRequired, "Name is required.")
                : ValidationResult.Success;
        }

        private static ValidationResult SourceUriValidationFunction(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueRequired, "Source is required.");
            }

            if (s.StartsWithOrdinal("http", ignoreCase: true))
            {
                return Uri.TryCreate(s, UriKind.Absolute, out _)
                    ? ValidationResult.Success
                    : new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.InvalidUri, "The specified web address is not valid.");
            }
            else
            {
                return Directory.Exists(s)
                    ? ValidationResult.Success
                    : new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.DirectoryNotFound, "Directory does not exist.");
            }
        }

        private static ValidationResult AceZipValidationFunction(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueRequired, "Source is required.");
            }

            // Both extension tests ignore case, so "Plugins.ACEZIP" passes here and then goes on
            // to the file existence check.
            if (!s.EndsWithOrdinal(".zip", ignoreCase: true) && !s.EndsWithOrdinal(".acezip", ignoreCase: true))
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.DuplicateError, "File extension must be acezip or zip.");
            }

            return !File.Exists(s)
                ? new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.FileNotFound, "File does not exist.")
                : ValidationResult.Success;
        }

        private static ValidationResult AuthenticatedSourceUriValidationFunction(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueRequired, "Source URL is required.");
            }

            // Authenticated sources must be HTTP/HTTPS NuGet feeds
            if (!s.StartsWithOrdinal("http", ignoreCase: true))
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.InvalidUri, "Authenticated sources must use HTTP or HTTPS.");
            }

            return !Uri.TryCreate(s, UriKind.Absolute, out Uri _)
                ? new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.InvalidUri, "The specified web address is not valid.")
                : ValidationResult.Success;
        }

        /// <summary>
        /// Rebuilds the setting nodes first, because the Configure*Sources methods read the fields
        /// it assigns, and masks keys last, once the sources exist. Changes raised during a save
        /// are ignored; CompleteSave runs the same steps afterwards.
        /// </summary>
        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            if (isSaving)
                return;
            ConfigureSettings();
            ConfigureAdditionalSources();
            ConfigureZipSources();
            ConfigureAuthenticatedSources();
            SetupDisplayValues();
        }

        /// <summary>
        /// For each authenticated source whose API key is set and not yet masked, the encrypted
        /// form is saved in storedEncryptedValues and the setting is replaced by the mask.
        /// </summary>
        private void SetupDisplayValues()
        {
            foreach (CsaPackageSource source in authenticatedSources.OfType<CsaPackageSource>())
            {
                ConfigurationSetting settingsGroup = authenticated.Items.FirstOrDefault(x => source.Name.EqualsOrdinal(x.GetValue("Name"), ignoreCase: true));
                if (settingsGroup != null)
                {
                    ConfigurationSetting apiKeySetting = settingsGroup.Items.FirstOrDefault(x => x.Name.EqualsOrdinal("ApiKey", ignoreCase: true));
                    if (apiKeySetting != null && !string.IsNullOrEmpty(apiKeySetting.Value) && apiKeySetting.Value != "********")
                    {
                        // Store the encrypted value for future comparison
                        string encryptedValue = apiKeySetting.Value;
                        CsaPackageSource tempSource = new CsaPackageSource();
                        // The code treats a value as already encrypted when decrypting it yields a
                        // different, non-empty string. Otherwise it is taken as plain text and
                        // encrypted here through a placeholder source built just for its
                        // GetEncryptedPassword.
                        string decrypted = tempSource.DecryptPassword(encryptedValue);
                        if (decrypted != encryptedValue && !string.IsNullOrEmpty(decrypted))
                        {
                            // Value is encrypted, store it and show asterisks
                            storedEncryptedValues[source.Name] = encryptedValue;
                        }
                        else
                        {
                            // Value is not encrypted, encrypt it for storage
                            CsaPackageSource tempSourceForEncryption = new CsaPackageSource("temp", "temp", "temp", encryptedValue);
                            storedEncryptedValues[source.Name] = tempSourceForEncryption.GetEncryptedPassword();
                        }
                        // From here on the setting holds only the mask; the real key exists only
                        // in storedEncryptedValues.
                        apiKeySetting.Value = "********";
                    }
                }
            }
        }

        private void EnsureApiKeysForOperation()
        {
            if (isSaving)
            {
                return;
            }
            
            // When not saving, ensure API keys show asterisks if they have stored encrypted values
            EnsureAsterisksForEncryptedValues();
        }


        /// <summary>
        /// Starts a save. The flag stays set after this returns, so CompleteSave must follow, or
        /// masking and settings-driven rebuilds stay off.
        /// </summary>
        public void PrepareForSave()
        {
            isSaving = true;
            try
            {
                // Write encrypted API keys into the configuration for saving
                SyncApiKeysToConfiguration();
            }
            finally
            {
                // Keep isSaving = true until CompleteSave() is called
            }
        }

        /// <summary>
        /// Clears the flag before rebuilding, in the same order as OnSettingsUpdated, so the
        /// encrypted values just saved are decrypted back into the sources and masked again.
        /// SourcesUpdated is raised only after that.
        /// </summary>
        public void CompleteSave()
        {
            // Reset the isSaving flag now that save is complete
            isSaving = false;
            
            // Refresh UI display values
            ConfigureSettings();
            ConfigureAdditionalSources();
            ConfigureZipSources();
            ConfigureAuthenticatedSources();
            SetupDisplayValues();
            
            // Notify that sources have been updated
            OnSourcesUpdated();
        }

        public event EventHandler SourcesUpdated;

        private void OnSourcesUpdated()
        {
            SourcesUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Masks a key again only when the setting still holds exactly the stored encrypted value.
        /// A key the user has just typed differs from it and stays visible until the next save.
        /// </summary>
        private void EnsureAsterisksForEncryptedValues()
        {
            foreach (CsaPackageSource source in authenticatedSources.OfType<CsaPackageSource>())
            {
                ConfigurationSetting settingsGroup = authenticated.Items.FirstOrDefault(x => source.Name.EqualsOrdinal(x.GetValue("Name"), ignoreCase: true));
                if (settingsGroup != null)
                {
                    ConfigurationSetting apiKeySetting = settingsGroup.Items.FirstOrDefault(x => x.Name.EqualsOrdinal("ApiKey", ignoreCase: true));
                    if (apiKeySetting != null && !string.IsNullOrEmpty(apiKeySetting.Value))
                    {
                        // Check if we have a stored encrypted version of this value
                        if (storedEncryptedValues.ContainsKey(source.Name) && apiKeySetting.Value != "********")
                        {
                            // If the current value matches the stored encrypted value, show asterisks
                            if (apiKeySetting.Value == storedEncryptedValues[source.Name])
                            {
                                apiKeySetting.Value = "********";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Syncs in three passes, matching names without regard to case: drop sources whose name no
        /// longer appears, update Source and Enabled on those that remain, then add objects for new
        /// rows. Existing objects are updated in place, so references to them stay valid.
        /// </summary>
        private void ConfigureAdditionalSources()
        {
            IEnumerable<string> names = additional.Items.Select(x => x.GetValue(@"Name"));
            // ToList takes a snapshot before removing, since removing from additionalSources while
            // the Where enumerates it would throw.
            additionalSources.Where(x => !names.Any(n => x.Name.EqualsOrdinal(n, ignoreCase: true))).ToList().ForEach(x => additionalSources.Remove(x));
            foreach (CsaPackageSource source in additionalSources)
            {
                ConfigurationSetting settingsGroup = additional.Items.FirstOrDefault(x => source.Name.EqualsOrdinal(x.GetValue("Name"), ignoreCase: true));
                if (settingsGroup == null)
                {
                    continue;
                }

                source.Source = settingsGroup.GetValue(@"Source");
                // An Enabled value that does not parse counts as disabled; "True" or "true"
                // enables, "yes" does not.
                source.IsEnabled = bool.TryParse(settingsGroup.GetValue(@"Enabled"), out bool enabled) && enabled;
            }

            // names is a lazy view over additionalSources. The ToList below finishes reading it
            // before ForEach adds to the same list.
            names = additionalSources.Select(x => x.Name);
            additional.Items.Where(x => !names.Any(n => x.GetValue(@"Name").EqualsOrdinal(n, ignoreCase: true))).Select(item => new CsaPackageSource(item.GetValue(@"Source"), item.GetValue(@"Name")) { IsEnabled = bool.TryParse(item.GetValue(@"Enabled"), out bool enabled) && enabled }).ToList().ForEach(additionalSources.Add);
        }

        /// <summary>
        /// Same three-pass sync as ConfigureAdditionalSources, applied to the zip file rows.
        /// </summary>
        private void ConfigureZipSources()
        {
            IEnumerable<string> names = zips.Items.Select(x => x.GetValue(@"Name"));
            zipSources.Where(x => !names.Any(n => x.Name.EqualsOrdinal(n, ignoreCase: true))).ToList().ForEach(x => zipSources.Remove(x));
            foreach (CsaPackageSource source in zipSources)
            {
                ConfigurationSetting settingsGroup = zips.Items.FirstOrDefault(x => source.Name.EqualsOrdinal(x.GetValue("Name"), ignoreCase: true));
                if (settingsGroup == null)
                {
                    continue;
                }

                source.Source = settingsGroup.GetValue(@"Source");
                source.IsEnabled = bool.TryParse(settingsGroup.GetValue(@"Enabled"), out bool enabled) && enabled;
            }

            names = zipSources.Select(x => x.Name);
            zips.Items.Where(x => !names.Any(n => x.GetValue(@"Name").EqualsOrdinal(n, ignoreCase: true))).Select(item => new CsaPackageSource(item.GetValue(@"Source"), item.GetValue(@"Name")) { IsEnabled = bool.TryParse(item.GetValue(@"Enabled"), out bool enabled) && enabled }).ToList().ForEach(zipSources.Add);
        }

        /// <summary>
        /// Unlike the other two syncs, each remaining source is replaced with a new object that
        /// carries the decrypted key. Old references go stale, and updated sources move to the end
        /// of the list.
        /// </summary>
        private void ConfigureAuthenticatedSources()
        {
            IEnumerable<string> names = authenticated.Items.Select(x => x.GetValue(@"Name"));
            authenticatedSources.Where(x => !names.Any(n => x.Name.EqualsOrdinal(n, ignoreCase: true))).ToList().ForEach(x => authenticatedSources.Remove(x));
            
            // Iterates a copy because the loop body removes from and adds to authenticatedSources.
            foreach (CsaPackageSource source in authenticatedSources.ToList())
            {
                ConfigurationSetting settingsGroup = authenticated.Items.FirstOrDefault(x => source.Name.EqualsOrdinal(x.GetValue("Name"), ignoreCase: true));
                if (settingsGroup == null)
                {
                    continue;
                }

                string uri = settingsGroup.GetValue(@"Source");
                string username = settingsGroup.GetValue(@"Username");
                string apiKey = settingsGroup.GetValue(@"ApiKey");
                
                // Update the source with the current configuration
                if (source != null)
                {
                    string sourceName = source.Name;
                    // Use stored encrypted value if available, otherwise use the configuration value
                    string valueToProcess = storedEncryptedValues.ContainsKey(sourceName) ? storedEncryptedValues[sourceName] : apiKey;
                    
                    // Decrypt the API key when reading from configuration so it can be re-encrypted when saved
                    string decryptedApiKey = string.Empty;
                    if (!string.IsNullOrEmpty(valueToProcess))
                    {
                        CsaPackageSource tempSource = new CsaPackageSource();
                        decryptedApiKey = tempSource.DecryptPassword(valueToProcess);
                    }
                    
                    // The source gets the plain key, which SyncApiKeysToConfiguration later
                    // encrypts again when it writes the key back for saving.
                    CsaPackageSource updatedSource = new CsaPackageSource(uri, source.Name, username, decryptedApiKey) { IsEnabled = bool.TryParse(settingsGroup.GetValue(@"Enabled"), out bool enabled) && enabled };
                    // Remove the old source and add the updated one
                    authenticatedSources.Remove(source);
                    authenticatedSources.Add(updatedSource);
                }
            }

            names = authenticatedSources.Select(x => x.Name);
            // New rows go through the same pick-then-decrypt step. A row with an empty name skips
            // the dictionary lookup and uses its ApiKey value directly.
            authenticated.Items.Where(x => !names.Any(n => x.GetValue(@"Name").EqualsOrdinal(n, ignoreCase: true))).Select(item => { 
                string name = item.GetValue(@"Name");
                // Use stored encrypted value if available, otherwise use the configuration value
                string valueToProcess = !string.IsNullOrEmpty(name) && storedEncryptedValues.ContainsKey(name) ? storedEncryptedValues[name] : item.GetValue(@"ApiKey");
                
                // Decrypt the API key when reading from configuration so it can be re-encrypted when saved
                string decryptedApiKey = string.Empty;
                if (!string.IsNullOrEmpty(valueToProcess))
                {
                    CsaPackageSource tempSource = new CsaPackageSource();
                    decryptedApiKey = tempSource.DecryptPassword(valueToProcess);
                }
                
                return new CsaPackageSource(item.GetValue(@"Source"), item.GetValue(@"Name"), item.GetValue(@"Username"), decryptedApiKey) { IsEnabled = bool.TryParse(item.GetValue(@"Enabled"), out bool enabled) && enabled }; 
            }).ToList().ForEach(authenticatedSources.Add);
        }

        /// <summary>
        /// Writes an encrypted key into every ApiKey setting before saving. A mask becomes the
        /// stored encrypted value, and if none is stored the mask stays as it is. A value that
        /// already decrypts is kept as it is. Any other non-empty value is encrypted first. The
        /// dictionary is updated to match.
        /// </summary>
        private void SyncApiKeysToConfiguration()
        {
            foreach (CsaPackageSource source in authenticatedSources.OfType<CsaPackageSource>())
            {
                ConfigurationSetting settingsGroup = authenticated.Items.FirstOrDefault(x => source.Name.EqualsOrdinal(x.GetValue("Name"), ignoreCase: true));
                if (settingsGroup != null)
                {
                    ConfigurationSetting apiKeySetting = settingsGroup.Items.FirstOrDefault(x => x.Name.EqualsOrdinal("ApiKey", ignoreCase: true));
                    if (apiKeySetting != null)
                    {
                        // Get the current value from the setting (which should be plain text from user input)
                        string currentValue = apiKeySetting.Value ?? string.Empty;
                        
                        if (currentValue == "********")
                        {
                            // Use the stored encrypted value
                            if (storedEncryptedValues.ContainsKey(source.Name))
                            {
                                apiKeySetting.Value = storedEncryptedValues[source.Name];
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(currentValue))
                            {
                                // Test if this value is already encrypted by trying to decrypt it
                                CsaPackageSource tempSource = new CsaPackageSource();
                                // Uses the same rule as SetupDisplayValues: a different, non-empty
                                // result from decrypting means the value is already encrypted.
                                string decrypted = tempSource.DecryptPassword(currentValue);
                                // If decryption succeeds and returns a different value, it's encrypted
                                if (decrypted != currentValue && !string.IsNullOrEmpty(decrypted))
                                {
                                    // Already encrypted, store it as-is
                                    apiKeySetting.Value = currentValue;
                                    storedEncryptedValues[source.Name] = currentValue;
                                }
                                else
                                {
                                    // Plain text, encrypt it
                                    CsaPackageSource tempSourceForEncryption = new CsaPackageSource("temp", "temp", "temp", currentValue);
                                    string encryptedValue = tempSourceForEncryption.GetEncryptedPassword();
                                    apiKeySetting.Value = encryptedValue;
                                    storedEncryptedValues[source.Name] = encryptedValue;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Safe to call repeatedly. Each node is reused if present, otherwise created, and its
        /// instructions, validators and widgets are attached again every time.
        /// </summary>
        private void ConfigureSettings()
        {
            string corePath = PluginPaths.MainPluginRepositoryPath;
            // An empty plug-in path leaves the main source disabled instead of left out, so
            // MainSource is never null after this runs.
            MainSource = new CsaPackageSource(corePath, "Main Repository") { IsEnabled = !string.IsNullOrEmpty(corePath), ProtocolVersion = 3 };

            // Goes through the Settings getter, so outside a save this also re-masks keys before
            // the nodes are inspected.
            ConfigurationSetting mainRepositoryKeySetting = this.Settings.Items.GetSetting("Master Repository");
            if (mainRepositoryKeySetting != null)
            {
                this.Settings.RemoveItem(mainRepositoryKeySetting);
            }
            ConfigurationSetting mainRepoSetting = this.Settings.Items.GetSetting("Main Repository");
            if (mainRepoSetting != null)
            {
                this.Settings.RemoveItem(mainRepoSetting);
            }

            // Every collection shares one collection validator, so names and paths must be unique
            // across all three kinds of source, not just within one.
            additional = Settings.Items.GetSetting("Custom Plug-in Sources") ?? Settings.AddItem(new ConfigurationSetting("Custom Plug-in Sources"));
            additional.Instructions = "Alternate plug-in repository sources, e.g. Local folders, networks shares, custom Nuget package feeds etc.\nVisit <AceHyperlink Source=\"https://wiki.example/resources/tools-software/ace/alternativepackagesources\"/> for more details on alternative package sources.";
            additional.SetCollectionInformation(true, true, ConfigurationSettingExtensions.GetAddRowFunction("CustomPluginSource", SourceNameValidationFunction, SourceUriValidationFunction, Widgets.FolderSelect, SourceInstructions), AdditionalSourcesCollectionValidationFunction, false);

            zips = Settings.Items.GetSetting("Zipped Plug-in Sources") ?? Settings.AddItem(new ConfigurationSetting("Zipped Plug-in Sources"));
            zips.Instructions = "ACE zipped plug-in sources. Add custom .acezip files so plug-ins contained in the file can be installed through the plug-in manager.";
            zips.SetCollectionInformation(true, true, ConfigurationSettingExtensions.GetAddRowFunction("ZipPluginSource", SourceNameValidationFunction, AceZipValidationFunction, Widgets.AceZipSelect, ZipInstructions), AdditionalSourcesCollectionValidationFunction, false);

            authenticated = Settings.Items.GetSetting("Authenticated Plug-in Sources") ?? Settings.AddItem(new ConfigurationSetting("Authenticated Plug-in Sources"));
            authenticated.Instructions = "Authenticated NuGet package sources requiring credentials. These are typically private/corporate NuGet feeds.";
            authenticated.SetCollectionInformation(true, true, ConfigurationSettingExtensions.GetAuthenticatedAddRowFunction("AuthenticatedPluginSource", SourceNameValidationFunction, AuthenticatedSourceUriValidationFunction, AuthenticatedSourceInstructions), AdditionalSourcesCollectionValidationFunction, false);

            // The default of Manual applies only when the setting does not exist yet; a stored
            // value is left alone.
            updateType = Settings.Items.GetSetting("Check for Updates") ?? Settings.AddItem(new ConfigurationSetting(@"Check for Updates", PackageUpdateCheck.Manual.ToString()));
            updateType.SetUnserializedProperties(Widgets.DropDownListBox, updateTypeValidator);

            // A new setting defaults to "True", so removing unused dependencies is on until the
            // user clears the check box.
            removeUnusedPackageDependencies = Settings.Items.GetSetting(@"RemoveUnusedPackageDependencies") ?? Settings.AddItem(new ConfigurationSetting(@"RemoveUnusedPackageDependencies", true.ToString()));
            removeUnusedPackageDependencies.DisplayName = "Remove Unused Package Dependencies";
            removeUnusedPackageDependencies.Instructions = "Removes plug-ins on close if they are not used by any other installed plug-in packages.";
            removeUnusedPackageDependencies.SetUnserializedProperties(Widgets.CheckBox, new EmptyValidator<bool>());

            // Rows that already exist get the same name and source validation and the same widget
            // that the add-row function gives new rows.
            SetWidgetsAndValidation(SourceNameValidationFunction, SourceUriValidationFunction, Widgets.FolderSelect, SourceInstructions, additional.Items.ToArray());
            SetWidgetsAndValidation(SourceNameValidationFunction, AceZipValidationFunction, Widgets.AceZipSelect, ZipInstructions, zips.Items.ToArray());

            SetAuthenticatedWidgetsAndValidation(SourceNameValidationFunction, AuthenticatedSourceUriValidationFunction, AuthenticatedSourceInstructions, authenticated.Items.ToArray());
        }

        /// <summary>
        /// Builds a folder source row that is enabled and read-only as a whole, with read-only Name
        /// and Source entries, then appends it to the custom collection.
        /// </summary>
        private ConfigurationSetting AddCustomPluginSource(string name, string path)
        {
            ConfigurationSetting settingsGroup = new ConfigurationSetting(@"CustomPluginSource");
            settingsGroup.AddItem(new ConfigurationSetting(@"Name", name));
            settingsGroup.AddItem(new ConfigurationSetting(@"Source", path));
            settingsGroup.AddItem(new ConfigurationSetting(@"Enabled", bool.TrueString));
            settingsGroup.Items.First(x => x.Name == "Name").Readonly = true;
            settingsGroup.Items.First(x => x.Name == "Source").Readonly = true;
            settingsGroup.Readonly = true;
            SetWidgetsAndValidation(SourceNameValidationFunction, SourceUriValidationFunction, Widgets.FolderSelect, SourceInstructions, settingsGroup);
            additional.AddItem(settingsGroup);
            return settingsGroup;
        }

        /// <summary>
        /// Checks the edited value against the other rows' Name entries across all three
        /// collections, then against their Source entries, ignoring case and skipping the setting
        /// being edited. The same string is tested both ways, so a name that matches another row's
        /// path is also rejected.
        /// </summary>
        private ValidationResult AdditionalSourcesCollectionValidationFunction(ConfigurationSetting setting, string s)
        {
            s = s ?? string.Empty;
            // A null value counts as empty here. For example, "Feed" fails if any other row of any
            // kind is named "feed".
            IEnumerable<ConfigurationSetting> matches = additional.Items.Concat(zips.Items).Concat(authenticated.Items).Select(x => x.Items.GetSetting("Name")).Where(x => !object.Equals(x, setting) && s.EqualsOrdinal(x.Value, ignoreCase: true));
            if (matches.Any())
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.DuplicateError, "There is already a custom, zipped, or authenticated source named \"{0}\".".FormatCurrent(s));
            }

            s = s ?? string.Empty;
            matches = additional.Items.Concat(zips.Items).Concat(authenticated.Items).Select(x => x.Items.GetSetting("Source")).Where(x => !object.Equals(x, setting) && s.EqualsOrdinal(x.Value, ignoreCase: true));
            return matches.Any()
                ? new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueDuplicated, "There is already a custom, zipped, or authenticated source with the path \"{0}\".".FormatCurrent(s))
                : ValidationResult.Success;
        }
    }
}
