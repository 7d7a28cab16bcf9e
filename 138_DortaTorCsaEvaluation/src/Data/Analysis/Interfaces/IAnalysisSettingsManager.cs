namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    using DortaTor.Csa.Settings;

    /// <summary>
    /// Interface for reading/restoring analysis settings for analyzers within an <see cref="IAnalysis"/> instance.
    /// </summary>
    public interface IAnalysisSettingsManager
    {
        /// <summary>
        /// Gets the setting for the given id.
        /// </summary>
        /// <param name="id">The analyzer id.</param>
        /// <returns><see cref="ConfigurationSettings"/>.</returns>
        ConfigurationSettings GetSettings(string id);

        /// <summary>
        /// Restores the settings for all configurations to default values.
        /// </summary>
        void RestoreToDefaults();

        /// <summary>
        /// Checks the stored settings, rather than the object node properties, to determine whether the analysis is enabled.
        /// </summary>
        /// <param name="analysisId">the analysis id</param>
        /// <returns>true if the analysis is enabled, else false</returns>
        bool CheckEnabled(string analysisId);
    }
}
