namespace DortaTor.Csa.Evaluation.Data.Analysis.Settings
{
    using System;
    using DortaTor.Csa.Settings;

    /// <summary>
    /// The analysis settings for the custom analyzer that does not require a validator interface, generally used for post-capture analysis.
    /// </summary>
    public class CustomAnalysisSettings : AnalysisSettingsBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomAnalysisSettings"/> class.
        /// </summary>
        public CustomAnalysisSettings()
            : base(nameof(CustomAnalysisSettings))
        {
            // Settings must exist before the handler is attached and before the first configure
            // call, which both use it.
            this.Settings = new ConfigurationSettings(this.SettingsName);
            // Every settings update reapplies the UI configuration, so it stays in step with the
            // stored values.
            this.Settings.SettingsUpdated += this.OnSettingsUpdated;

            // The first configuration runs once here, since no update event fires at construction.
            this.ConfigureSettings();
        }

        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            this.ConfigureSettings();
        }

        private void ConfigureSettings()
        {
            this.ConfigureUISettings();
        }
    }
}
