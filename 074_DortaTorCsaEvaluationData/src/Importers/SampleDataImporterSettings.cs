using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Data.Importers
{
    /// <summary>
    /// Adds metadata, complex-data, sample-rate and multi-capture options to the persisted file
    /// location and format, all under the SettingsName store.
    /// </summary>
    public class SampleDataImporterSettings : FileImporterSettings
    {
        private ConfigurationSetting useMetaData;
        private ConfigurationSetting isComplexOverride;
        private ConfigurationSetting sampleFrequencyOverride;
        private ConfigurationSetting isMultiImport;

        /// <summary>
        /// All settings fields are bound inside the base constructor, so this body runs after they
        /// already exist.
        /// </summary>
        public SampleDataImporterSettings()
            : base()
        {
        }

        /// <summary>
        /// Read by the base constructor before this class's constructor body runs, so it must
        /// return a constant and not depend on instance state.
        /// </summary>
        public override string SettingsName
        {
            get
            {
                return "SampleDataImporterSettings";
            }
        }

        /// <summary>
        /// Determines if the metadata included with a sample should always be used instead of overriden
        /// </summary>
        public bool UseMetaData
        {
            get
            {
                return useMetaData.Value.SafeCast(true);
            }

            set
            {
                useMetaData.Value = value.ToString();
            }
        }

        /// <summary>
        /// Overrides whether the data provided is considered complex
        /// </summary>
        public bool? IsComplexOverride
        {
            get
            {
                // TryParse overwrites this value, so the initial value never reaches a caller.
                var result = false;
                // An empty or unparsable stored value means "no override" and yields null, e.g. ""
                // -> null, "True" -> true.
                if (!bool.TryParse(isComplexOverride.Value, out result))
                {
                    return null;
                }

                return result;
            }
            set
            {
                // Null is stored as an empty string, which the getter reads back as null.
                isComplexOverride.Value = value?.ToString() ?? string.Empty;
            }
        }

        /// <summary>
        /// The complex option provided which will be used for imported sample data
        /// </summary>
        public string ComplexOption { get; set; }

        /// <summary>
        /// The secondary file path, this should only be used if a file requires another file for importing
        /// </summary>
        public string SecondFilePath { get; set; }

        /// <summary>
        /// Overrides the provided sample frequency
        /// </summary>
        public decimal? SampleFrequencyOverride
        {
            get
            {
                var result = -1m;
                // Parses with the current culture, matching the culture ToString used when the
                // value was saved; e.g. "48000" -> 48000, "" -> null.
                if (!decimal.TryParse(sampleFrequencyOverride.Value, out result))
                {
                    return null;
                }

                return result;
            }
            set
            {
                sampleFrequencyOverride.Value = value?.ToString() ?? string.Empty;
            }
        }

        /// <summary>
        /// Determines if data should be imported as multiple captures. If false will import as a single capture with multiple data series.
        /// </summary>
        public bool IsMultiImport
        {
            get
            {
                return isMultiImport.Value.SafeCast(true);
            }

            set
            {
                isMultiImport.Value = value.ToString();
            }
        }

        /// <summary>
        /// Runs from the base constructor and again after every settings update. Each field is
        /// either reused from the loaded items or created with its default.
        /// </summary>
        protected override void DoConfigureSettings()
        {
            // Get some configuration settings
            useMetaData = this.Settings.Items.GetSetting("UseMetaData") ?? this.Settings.AddItem(new ConfigurationSetting("UseMetaData", true.ToString()));
            isComplexOverride = this.Settings.Items.GetSetting("IsComplexOverride") ?? this.Settings.AddItem(new ConfigurationSetting("IsComplexOverride", string.Empty));
            sampleFrequencyOverride = this.Settings.Items.GetSetting("SampleFrequencyOverride") ?? this.Settings.AddItem(new ConfigurationSetting("SampleFrequencyOverride", string.Empty));
            // New stores default to a multi-capture import.
            isMultiImport = this.Settings.Items.GetSetting("IsMultiImport") ?? this.Settings.AddItem(new ConfigurationSetting("IsMultiImport", bool.TrueString));
        }
    }
}
