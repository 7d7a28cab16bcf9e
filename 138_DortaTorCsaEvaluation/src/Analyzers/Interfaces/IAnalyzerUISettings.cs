namespace DortaTor.Csa.Evaluation.Analyzers.Interfaces
{
    using DortaTor.Csa.Evaluation.Data.Analysis.Enumerations;
    using DortaTor.Csa.Settings;

    /// <summary>
    /// Contract for updating the user assigned custom name
    /// </summary>
    public interface IAnalyzerUISettings : ISettingsProvider
    {
        /// <summary>
        /// Gets or sets the user assigned custom name
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the Graph series style (it uses it for the Chart XAxis as well)
        /// </summary>
        string GraphSeriesStyle { get; set; }

        /// <summary>
        /// Gets or sets the graph plot type, leave default to use suggested type
        /// </summary>
        AnalysisPlotType GraphSeriesType { get; set; }

        /// <summary>
        /// Gets or sets the graph icon (this overrides the default for the analyzer)
        /// </summary>
        string IconOverride { get; set; }

        /// <summary>
        /// Read-only, so implementations decide whether a separate plot per channel is offered;
        /// callers cannot switch it on.
        /// </summary>
        bool AllowPerChannelMultiplot { get; }
    }
}
