using System;
using System.Linq;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Evaluation.Data.Analysis;

namespace DortaTor.Csa.Evaluation.Analyzers.Settings
{
    /// <summary>
    /// Settings associated with the custom analysis plugin.
    /// </summary>
    public class CustomAnalysisSettings : AnalysisSettingsBase
    {
        /// <summary>
        /// Required by plugin derived from AnalysisSettings base, which requires the name of the settings file.
        /// </summary>
        public CustomAnalysisSettings()
            : base("CustomAnalysisSettings")
        {
            Settings = new ConfigurationSettings(SettingsName);
            // Subscribe before the first configuration pass so any later change to the stored
            // settings re-runs it.
            Settings.SettingsUpdated += new EventHandler(OnSettingsUpdated);
            ConfigureSettings();
            ConfigureUISettings();


        }
        /// <summary>
        /// Runs on every store update, keeping the configuration in step with the stored values.
        /// </summary>
        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            ConfigureSettings();
        }

        /// <summary>
        /// Configuring here consists only of refreshing the user-interface settings.
        /// </summary>
        private void ConfigureSettings()
        {
            ConfigureUISettings();
        }
    }
}
