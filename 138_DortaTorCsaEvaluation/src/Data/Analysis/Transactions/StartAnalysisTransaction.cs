namespace DortaTor.Csa.Evaluation.Data.Analysis.Transactions
{
    using System;
    using System.Linq;
    using Objects;
    using Interfaces;
    using Csa.Interfaces;
    using Logging;
    using Csa.Transactions;

    /// <summary>
    /// A <see cref="Transaction"/> that performs analysis on captured data.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "StartAnalysis", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Run an analysis on captured/loaded data.")]
    public class StartAnalysisTransaction : Transaction, IContextAware
    {
        /// <summary>
        /// Gets or sets the Name of the DataSet to analyze
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The name of the DataSet to analyze")]
        public string DataSetName { get; set; }

        /// <summary>
        /// Gets or sets the Analysis Id
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The analysis ID see IAnalysis.AnalyzerIds", DefaultValue = "All")]
        public string AnalysisId { get; set; } = "All";

        /// <summary>
        /// Gets or sets a value indicating if we are to just refresh the analysis or strictly perform analysis. DEFAULT: FALSE
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, HelpText = "Set refresh to true to re-execute analysis even if it was already done.", DefaultValue = "false")]
        public bool Refresh { get; set; }

        /// <summary>
        /// Gets or sets the node name to start analysis on, this allows you to resolve an Analysis node that is not the direct child of the given context. Optional if only analysis node in hierarchy
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3, HelpText = "Specific analysis node ID to search for if the context is set the parent of the analysis node. By default the first detected analysis node will be used if this is not supplied.", DefaultValue = "")]
        public string AnalysisNodeName { get; set; } = string.Empty;

        /// <inheritdoc />
        public IObjectNode Context { get; set; }

        /// <inheritdoc />
        protected override void DoInvoke()
        {
            // Unlike the other transactions this searches downward: the context itself, else its
            // direct children only, matched by exact name when AnalysisNodeName is set or else the
            // first analysis child. Ancestors and deeper descendants are not searched.
            var analysis = this.Context as IAnalysis ?? (!string.IsNullOrEmpty(this.AnalysisNodeName) ? this.Context?.Children.OfType<IAnalysis>().FirstOrDefault(child => child.Name.EqualsOrdinal(this.AnalysisNodeName)) : this.Context?.Children.OfType<IAnalysis>().FirstOrDefault());

            if (analysis == null)
            {
                // The log message says whether a named lookup or the first-child lookup failed,
                // while the exception text stays generic and points to the trace log.
                string message = string.IsNullOrEmpty(this.AnalysisNodeName)
                    ? $"No IAnalysisNode was found in the selected context hierarchy, selected context is " +
                      $"{this.Context?.Name}."
                    : $"No IAnalysisNode with the name {this.AnalysisNodeName} was found for the given context " +
                      $"{this.Context?.Name}.";
                TraceLogger.WriteLine($"The context must be able to resolve an {nameof(IAnalysis)} node. " + message);
                throw new ArgumentException($"No {nameof(IAnalysis)} node could be resolved for the given context when executing StartAnalysis! See AppTrace.log for additional details.");
            }

            // DataSetName has no default here and may be null when not scripted; it goes to the
            // runner as is. Refresh asks for the analysis to run again even if it was already
            // done.
            analysis.Runner.StartAnalysis(analysis, this.DataSetName, this.AnalysisId, this.Refresh);
        }
    }
}
