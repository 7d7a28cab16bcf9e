namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    using System.Collections.Generic;
    using DortaTor.Csa.Evaluation.Data.Interfaces;
    using DortaTor.Csa.Objects;

    /// <summary>
    /// Provides an interface to the current analysis.
    /// </summary>
    public interface IAnalysis
    {
        /// <summary>
        /// Gets the name of the analysis (its node name).
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the <see cref="IAnalysisRunner"/> instance.
        /// </summary>
        IAnalysisRunner Runner { get; }

        /// <summary>
        /// Gets the <see cref="IDataStore"/> instance.
        /// </summary>
        IDataStore Store { get; }

        /// <summary>
        /// Gets the collection of analyzer ids.
        /// </summary>
        IEnumerable<string> AnalyzerIds { get; }

        /// <summary>
        /// Gets the sub device who's properties govern the settings of the analysis
        /// </summary>
        IObjectNode SettingsSubDevice { get; }

        /// <summary>
        /// Gets a reference to the analyzer instance with the specified id.
        /// </summary>
        /// <param name="analyzerId">The analyzer id.</param>
        /// <returns>The analyzer instance.</returns>
        ISampleAnalyzer GetAnalyzer(string analyzerId);

        /// <summary>
        /// Gets the extension id, if any, for the specified analyzer id.
        /// </summary>
        /// <param name="analyzerId">The collection of analyzer ids.</param>
        /// <returns>The extension id.</returns>
        string GetExtensionId(string analyzerId);

        /// <summary>
        /// Performs a reconfigure of the specified analyzer.
        /// </summary>
        /// <param name="analysisId">The analysis id</param>
        /// <param name="analyzer">The analyzer instance.</param>
        /// <returns>True if the call successfully reconfigured the analyzer, false if otherwise.</returns>
        bool ReconfigureAnalyzer(string analysisId, ISampleAnalyzer analyzer);

        /// <summary>
        /// Performs a reconfigure of the specified analyzer without checking if it was disabled
        /// </summary>
        /// <param name="analysisId">The analyzer id</param>
        /// <param name="analyzer">The analyzer instance</param>
        void FastReconfigureAnalyzer(string analysisId, ISampleAnalyzer analyzer);

        /// <summary>
        /// Checks to see if the specified analyzer is enabled.
        /// </summary>
        /// <param name="analysisId">The analysis id.</param>
        /// <returns>True if it is enabled, false if not.</returns>
        bool CheckEnabled(string analysisId);

        /// <summary>
        /// Disables/enables analyzer by id
        /// </summary>
        /// <param name="analysisId">The analysis id</param>
        /// <param name="isEnabled">Indicates if the analyzer should be disabled/enabled</param>
        void SetEnabled(string analysisId, bool isEnabled);
    }
}
