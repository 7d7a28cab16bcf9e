using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Settings;


namespace DortaTor.Csa.Evaluation.Chips.Data.Interfaces
{
    /// <summary>
    /// Defines the <see cref="IAnalysisSettingsSubDevice" />.
    /// </summary>
    public interface IAnalysisSettingsSubDevice :
        IAnalysisSettingsManager,
        ISubDeviceNode,
        IDevice
    {
        /// <summary>
        /// Loads analysis settings.
        /// </summary>
        /// <param name="analyzerId">Analyzer ID</param>
        /// <param name="settings">Settings.</param>
        void LoadSettings(string analyzerId, ISettingsProvider settings);

        /// <summary>
        /// Adds new settings.
        /// </summary>
        /// <param name="analyzerId">Analyzer ID</param>
        /// <param name="settings">Configuration settings.</param>
        void AddNewSettings(string analyzerId, ConfigurationSettings settings);
    }
}
