/*
 * Holds the settings for custom frequency bands: two fundamental frequencies, four leakage bin
 * counts and a collection of user-defined spurs, each kept as a string-valued ConfigurationSetting
 * under one parent setting. The constructor calls ConfigureSettings, which looks up each child
 * entry by key and adds it with a default only if missing, so values already loaded from a project
 * are kept. The typed properties parse and format those strings. OnWindowSettingsChanged
 * overwrites the four bin counts with defaults for the new window, and Settings wraps the entries
 * captured at construction in a new ConfigurationSettings on every read.
 */
namespace DortaTor.Csa.Evaluation.Analyzers.Settings
{
    using DortaTor.Csa.Analysis;
    using DortaTor.Csa.Analysis.Enumerations;
    using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
    using DortaTor.Csa.Numerics;
    using DortaTor.Csa.Settings;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Validation;
    using System.Collections.Generic;

    /// <summary>
    /// Configuration settings for custom frequency bands.
    /// </summary>
    public class CustomBandSettings : ICustomBandSettings
    {
        /// <summary>
        /// Holds the seven entry instances present when the constructor ran; the parent is not
        /// included, and a later ConfigureSettings call updates the fields but not this array.
        /// </summary>
        private readonly IEnumerable<ConfigurationSetting> settings;
        private ConfigurationSetting fundamental1;
        private ConfigurationSetting fundamental2;
        private ConfigurationSetting parent;
        private ConfigurationSetting fundamentalBins;
        private ConfigurationSetting harmonicBins;
        private ConfigurationSetting dcBins;
        private ConfigurationSetting worstOtherBins;
        private ConfigurationSetting userDefinedSpurs;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomBandSettings"/> class.
        /// </summary>
        /// <param name="parent">The configuration setting.</param>
        /// <param name="window">The window.</param>
        /// <param name="name">The name.</param>
        public CustomBandSettings(ConfigurationSetting parent, SignalWindowingMode window, string name)
        {
            // Validated before anything else so the name passed on to UserDefinedSpurs in
            // ConfigureSettings is set.
            name.AssertNotNullOrEmpty(nameof(name));
            this.SettingsName = name;
            this.ConfigureSettings(parent, window);

            // Built only after ConfigureSettings, because the fields are null until that call
            // assigns them.
            this.settings = new[]
            {
                this.fundamental1,
                this.fundamental2,
                this.fundamentalBins,
                this.harmonicBins,
                this.dcBins,
                this.worstOtherBins,
                this.userDefinedSpurs,
            };
        }

        /// <summary>
        /// Gets or sets the first fundamental.
        /// </summary>
        /// <value>The first fundamental.</value>
        public double Fundamental1
        {
            get
            {
                // double.TryParse writes 0 to the out value when parsing fails, so an unparseable
                // string such as "abc" reads as 0.
                double fund = 0;
                double.TryParse(this.fundamental1.Value, out fund);
                return fund;
            }

            // Formatted with the current culture, matching the culture the getter parses with.
            set => this.fundamental1.Value = value.ToString();
        }

        /// <summary>
        /// Gets or sets the second fundamental.
        /// </summary>
        /// <value>The second fundamental.</value>
        public double Fundamental2
        {
            get
            {
                double fund = 0;
                double.TryParse(this.fundamental2.Value, out fund);
                return fund;
            }

            set => this.fundamental2.Value = value.ToString();
        }

        /// <summary>
        /// Gets the fundamental frequency bins.
        /// </summary>
        public int FundamentalBins
        {
            get
            {
                int bins = 0;
                // A stored value that is not a whole number, such as "3.5", fails int.TryParse and
                // reads as 0.
                int.TryParse(this.fundamentalBins.Value, out bins);
                return bins;
            }

            set => this.fundamentalBins.Value = value.ToString();
        }

        /// <summary>
        /// Gets the harmonic frequency bins.
        /// </summary>
        public int HarmonicBins
        {
            get
            {
                int bins = 0;
                int.TryParse(this.harmonicBins.Value, out bins);
                return bins;
            }

            set => this.harmonicBins.Value = value.ToString();
        }

        /// <summary>
        /// Gets the Dc frequency bins.
        /// </summary>
        public int DcBins
        {
            get
            {
                int bins = 0;
                int.TryParse(this.dcBins.Value, out bins);
                return bins;
            }

            set => this.dcBins.Value = value.ToString();
        }

        /// <summary>
        /// Gets the worst other frequency bins.
        /// </summary>
        public int WorstOtherBins
        {
            get
            {
                int bins = 0;
                int.TryParse(this.worstOtherBins.Value, out bins);
                return bins;
            }

            set => this.worstOtherBins.Value = value.ToString();
        }

        /// <inheritdoc/>
        public string SettingsName { get; }

        /// <inheritdoc/>
        public ConfigurationSettings Settings => new ConfigurationSettings(this.SettingsName, this.settings);

        /// <inheritdoc/>
        public string SettingsHeader => "Custom Frequency Bands";

        /// <inheritdoc/>
        public string SettingsDescription => "Configuration settings for custom frequency bands.";

        /// <summary>
        /// Replaced by a new instance on every ConfigureSettings call, wrapping the current
        /// UserDefinedSpurs entry.
        /// </summary>
        internal UserDefinedSpurs UserDefinedSpurs { get; private set; }

        /// <inheritdoc />
        public void ConfigureSettings(ConfigurationSetting parent, SignalWindowingMode window)
        {
            // Kept so that every child entry below is looked up and added under this setting.
            this.parent = parent;

            // Set collection information.
            this.parent.SetCollectionInformation(false, false, null);

            // Frequencies are entered in MHz, with any double accepted and a step of 1.0.
            var freqRange = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, 1.0, Prefixes.Mega, Units.Hz);
            // Bin counts may be zero but not negative.
            var bins = new VirtualRangeValidator<int>(0, int.MaxValue, 1);

            // Reuses an existing entry under this key, so a stored value survives; only a missing
            // entry is added with the default "0".
            this.fundamental1 = this.parent.Items.GetSetting("UserInputFund1MHz") ?? this.parent.AddItem(new ConfigurationSetting("UserInputFund1MHz", "0"));
            this.fundamental1.SetUnserializedProperties<double>(Widgets.TextBox, freqRange);
            this.fundamental1.DisplayName = "First Fundamental";

            this.fundamental2 = this.parent.Items.GetSetting("UserInputFund2MHz") ?? this.parent.AddItem(new ConfigurationSetting("UserInputFund2MHz", "0"));
            this.fundamental2.SetUnserializedProperties<double>(Widgets.TextBox, freqRange);
            this.fundamental2.DisplayName = "Second Fundamental";

            // The default for a newly added entry depends on the window, for example the
            // fundamental leakage BinConstants gives for the window passed in; an entry that
            // already exists keeps its stored count.
            this.fundamentalBins = this.parent.Items.GetSetting("FundamentalBins") ?? this.parent.AddItem(new ConfigurationSetting("FundamentalBins", BinConstants.GetDefaultLeakage(window, SpurType.Fundamental).ToString()));
            this.fundamentalBins.SetUnserializedProperties<int>(Widgets.TextBox, bins);
            this.fundamentalBins.DisplayName = "Fundamental Bins";

            this.harmonicBins = this.parent.Items.GetSetting("HarmonicBins") ?? this.parent.AddItem(new ConfigurationSetting("HarmonicBins", BinConstants.GetDefaultLeakage(window, SpurType.Harmonic).ToString()));
            this.harmonicBins.SetUnserializedProperties<int>(Widgets.TextBox, bins);
            this.harmonicBins.DisplayName = "Harmonic Bins";

            this.dcBins = this.parent.Items.GetSetting("DcBins") ?? this.parent.AddItem(new ConfigurationSetting("DcBins", BinConstants.GetDefaultLeakage(window, SpurType.DC).ToString()));
            this.dcBins.SetUnserializedProperties<int>(Widgets.TextBox, bins);
            this.dcBins.DisplayName = "DC Bins";

            this.worstOtherBins = this.parent.Items.GetSetting("WorstOtherBins") ?? this.parent.AddItem(new ConfigurationSetting("WorstOtherBins", BinConstants.GetDefaultLeakage(window, SpurType.WorstOther).ToString()));
            this.worstOtherBins.SetUnserializedProperties<int>(Widgets.TextBox, bins);
            this.worstOtherBins.DisplayName = "Worst Other Bins";

            // Added without a default value; its contents are managed through the UserDefinedSpurs
            // wrapper built on the next line.
            this.userDefinedSpurs = this.parent.Items.GetSetting("UserDefinedSpurs") ?? this.parent.AddItem(new ConfigurationSetting("UserDefinedSpurs"));
            this.UserDefinedSpurs = new UserDefinedSpurs(this.userDefinedSpurs, this.SettingsName);
        }

        /// <inheritdoc />
        public void OnWindowSettingsChanged(SignalWindowingMode window)
        {
            // Overwrites any counts the user entered, writing each default through the property
            // setter as a string, so all four bins follow the new window.
            this.FundamentalBins = BinConstants.GetDefaultLeakage(window, SpurType.Fundamental);
            this.HarmonicBins = BinConstants.GetDefaultLeakage(window, SpurType.Harmonic);
            this.DcBins = BinConstants.GetDefaultLeakage(window, SpurType.DC);
            this.WorstOtherBins = BinConstants.GetDefaultLeakage(window, SpurType.WorstOther);
        }
    }
}
