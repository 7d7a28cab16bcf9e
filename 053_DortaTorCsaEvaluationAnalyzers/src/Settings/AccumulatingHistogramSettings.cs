namespace DortaTor.Csa.Evaluation.Analyzers.Settings
{
    using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
    using DortaTor.Csa.Settings;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Validation;
    using System;

    /// <summary>
    /// Settings for Accumulating Histograms.
    /// </summary>
    public class AccumulatingHistogramSettings : HistogramSettings, IAccumulatingHistogramSettings
    {
        private ConfigurationSetting numberOfCaptures;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccumulatingHistogramSettings"/> class.
        /// </summary>
        public AccumulatingHistogramSettings()
            : base("AccumulatingHistogramSettings")
        {
            // The setting is configured before the handler is attached, so this first configure
            // does not also run through the event.
            this.ConfigureSettings();
            this.Settings.SettingsUpdated += this.OnSettingsUpdated;
        }

        /// <summary>
        /// Gets the number of captures for FFT analysis.
        /// </summary>
        public int NumberOfCaptures
        {
            get
            {
                // The 5 is discarded because TryParse sets captures to 0 on failure, so an
                // unparsable value yields 0, not 5.
                int captures = 5;
                int.TryParse(this.numberOfCaptures.Value, out captures);
                return captures;
            }

            set => this.numberOfCaptures.Value = value.ToString();
        }

        /// <summary>
        /// Called when [settings updated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            // After the settings are reloaded, the field is bound again to the current
            // "NumberOfCaptures" item, so it does not point at a stale object.
            this.ConfigureSettings();
        }

        /// <summary>
        /// Configures the settings from opened project.
        /// </summary>
        private void ConfigureSettings()
        {
            // The editor limits captures to 1 through 100 in steps of 1.
            var runCaptures = new VirtualRangeValidator<int>(1, 100, 1);

            // The default of "5" is used only when no saved value exists.
            this.numberOfCaptures = this.Settings.Items.GetSetting("NumberOfCaptures")
                                    ?? this.Settings.AddItem(new ConfigurationSetting("NumberOfCaptures", "5"));
            this.numberOfCaptures.SetUnserializedProperties<int>(Widgets.TextBox, runCaptures);
        }
    }
}
