using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Analyzers.Interfaces
{
    /// <summary>
    /// Settings of a logic analyzer.
    /// </summary>
    public interface ILogicAnalysisSettings : ISettingsProviderDetails
    {
    }
}
