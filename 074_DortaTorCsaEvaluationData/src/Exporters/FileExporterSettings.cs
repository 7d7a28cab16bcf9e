using System;

using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Settings;


using CsaConfigurationSettings = DortaTor.Csa.Settings.ConfigurationSettings;
using CsaConfigurationSetting = DortaTor.Csa.Settings.ConfigurationSetting;


namespace DortaTor.Csa.Evaluation.Data.Exporters
{
    /// <summary>
    /// Settings implementation for the <see cref="FileExporterBase{T}"/> class.
    /// </summary>
    public class FileExporterSettings : IFileExporterSettings
    {
        #region Properties
        /// <summary>
        /// Gets a string representing the programmatic name of the settings provider, consistent across builds.
        /// </summary>
        public virtual string SettingsName => nameof(FileExporterSettings);


        /// <summary>
        /// Gets the settings collection backing this provider.
        /// </summary>
        public CsaConfigurationSettings Settings { get; private set; }
        #endregion


        #region Setting Implementations
        /// <summary>
        /// Gets/sets the file path to write files to (if any).
        /// </summary>
        public string Path { get => path.Value; set => path.Value = value; }


        /// <summary>
        /// Gets/sets the file name to use regardless of everything else.
        /// </summary>
        public string FileNameOverride { get => fileNameOverride.Value; set => fileNameOverride.Value = value; }


        /// <summary>
        /// Gets/sets whether the data stream should be compressed when written to file.
        /// </summary>
        public CompressionMode Compress { get => (CompressionMode)Enum.Parse(typeof(CompressionMode), compress.Value, true); set => compress.Value = value.ToString("G"); }


        /// <summary>
        /// Gets/sets how exports are done (<see cref="ExportMode.Create"/> to make new files, <see cref="ExportMode.Append"/> to append if possible.
        /// </summary>
        public ExportMode Mode { get => (ExportMode)Enum.Parse(typeof(ExportMode), mode.Value, true); set => mode.Value = value.ToString("G"); }


        /// <summary>
        /// Free-form format name; defaults to an empty string when the setting is first created.
        /// </summary>
        public string Format { get => format.Value; set => format.Value = value; }
        #endregion


        #region IFileExporterSettings Implementation
        public string SettingsHeader => "File Exporter";


        public string SettingsDescription => "Configuration settings for exporting various file types from ACE, generally used for capture/analysis data export.";
        #endregion


        #region FileExporterSettings Class
        #region Constructor
        /// <summary>
        /// Creates a new <see cref="FileExporterSettings"/> object.
        /// </summary>
        public FileExporterSettings()
        {
            // Settings must exist before the handler is attached and before ConfigureSettings
            // runs, since ConfigureSettings reads and adds items on it.
            Settings = new CsaConfigurationSettings(SettingsName);
            // Any update to the collection rebinds every field, so a reloaded collection replaces
            // the cached setting objects rather than leaving them pointing at stale items.
            Settings.SettingsUpdated += OnSettingsUpdated;


            // Runs in the constructor, so a derived DoConfigureSettings override executes before
            // the derived constructor body has run.
            ConfigureSettings();
        }
        #endregion


        #region Methods
        /// <summary>
        /// Hook for derived classes to fetch or add their own settings; called after the base
        /// settings are bound, on construction and on every settings update.
        /// </summary>
        protected virtual void DoConfigureSettings()
        { }
        #endregion


        #region Event Handlers
        private void OnSettingsUpdated(object sender, EventArgs eventArgs) => ConfigureSettings();
        #endregion


        #region Support Code
        /// <summary>
        /// Each setting is reused if already present, otherwise added with its default, so calling
        /// this repeatedly never duplicates items.
        /// </summary>
        private void ConfigureSettings()
        {
            path = Settings.Items.GetSetting(nameof(Path)) ?? Settings.AddItem(new ConfigurationSetting(nameof(Path), string.Empty));
            fileNameOverride = Settings.Items.GetSetting(nameof(FileNameOverride)) ?? Settings.AddItem(new ConfigurationSetting(nameof(FileNameOverride), string.Empty));
            // Compress and Mode are stored as enum names ("G" format) and parsed
            // case-insensitively on read; a stored value that is not a valid name makes the getter
            // throw.
            compress = Settings.Items.GetSetting(nameof(Compress)) ?? Settings.AddItem(new ConfigurationSetting(nameof(Compress), CompressionMode.None.ToString("G")));
            mode = Settings.Items.GetSetting(nameof(Mode)) ?? Settings.AddItem(new ConfigurationSetting(nameof(Mode), ExportMode.Create.ToString("G")));
            format = Settings.Items.GetSetting(nameof(Format)) ?? Settings.AddItem(new ConfigurationSetting(nameof(Format), string.Empty));


            // Called last so overrides see the base fields already bound.
            DoConfigureSettings();
        }
        #endregion
        #endregion


        #region Fields
        private CsaConfigurationSetting path;
        private CsaConfigurationSetting fileNameOverride;
        private CsaConfigurationSetting compress;
        private CsaConfigurationSetting mode;
        private CsaConfigurationSetting format;
        #endregion
    }
}
