namespace DortaTor.Csa.Evaluation.Analyzers.Settings
{
    using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
    using DortaTor.Csa.Evaluation.Data.Analysis;
    using DortaTor.Csa.Settings;
    using System;

    /// <summary>
    /// Class LogicAnalysisSettings.
    /// Implements the <see cref="DortaTor.Csa.Evaluation.Data.Analysis.AnalysisSettingsBase" />
    /// Implements the <see cref="DortaTor.Csa.Evaluation.Analyzers.Interfaces.ILogicAnalysisSettings" />.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Evaluation.Data.Analysis.AnalysisSettingsBase" />
    /// <seealso cref="DortaTor.Csa.Evaluation.Analyzers.Interfaces.ILogicAnalysisSettings" />
    public class LogicAnalysisSettings : AnalysisSettingsBase, ILogicAnalysisSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LogicAnalysisSettings" /> class.
        /// </summary>
        public LogicAnalysisSettings()
            : base("LogicAnalysisSettings")
        {
            // The settings collection is created here and starts empty.
            this.Settings = new ConfigurationSettings(this.SettingsName);
            // The handler is attached before the UI is configured, so later updates reconfigure
            // the UI the same way.
            this.Settings.SettingsUpdated += this.OnSettingsUpdated;

            // Builds the UI for the new, empty settings collection.
            this.ConfigureUISettings();
        }

        /// <inheritdoc/>
        public string SettingsHeader => "Logic Analyzer Settings";

        /// <inheritdoc/>
        public string SettingsDescription => "Analyzer configuration settings for logic analyzers.";

        /// <summary>
        /// Called when [settings updated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            // Rebuilds the UI whenever the settings collection reports an update, for example
            // after a project is loaded.
            this.ConfigureUISettings();
        }
    }
}
