using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// A sample data target that can generate analyzed data
    /// </summary>
    public interface ISampleAnalyzer : IDataTarget<ISampleData>
    {
        /// <summary>
        /// Generic ISettingsProvider for analyzer settings
        /// </summary>
        ISettingsProvider Settings { get; }

        /// <summary>
        /// Gets the results of the analysis.
        /// </summary>
        /// <returns>A device parameter collection.</returns>
        IDeviceParameterCollection GetAnalysisResults();

        /// <summary>
        /// Untyped form of the analyzed data; typed analyzers shadow it with
        /// ISampleAnalyzer&lt;TData&gt;.GetAnalyzedData, so callers holding only ISampleAnalyzer
        /// get an object to cast.
        /// </summary>
        object GetAnalyzedData();
    }

    /// <summary>
    /// A sample analyzer that returns analyzed data of a specific type
    /// </summary>
    public interface ISampleAnalyzer<TData> : ISampleAnalyzer
    {
        /// <summary>
        /// Hides the untyped member; callers holding this interface get TData without a cast.
        /// </summary>
        new TData GetAnalyzedData();
    }
}
