namespace DortaTor.Csa.Evaluation.Data.Analysis.Transactions
{
    using Objects;
    using Interfaces;
    using Csa.Interfaces;
    using Csa.Transactions;

    /// <summary>
    /// A <see cref="Transaction"/> that stops an analysis that is running
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "StopAnalysis", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Stop and cancel analysis that is running.")]
    public class StopAnalysisTransaction : Transaction, IContextAware
    {
        /// <summary>
        /// Gets or sets the Name of the DataSet to stop
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The name of the DataSet to stop analyzing")]
        public string DataSetName { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the Analysis Id
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The analysis ID see IAnalysis.AnalyzerIds", DefaultValue = "All")]
        public string AnalysisId { get; set; } = "All";

        /// <inheritdoc />
        public IObjectNode Context { get; set; }

        /// <inheritdoc />
        protected override void DoInvoke()
        {
            // Resolves the analysis node the same way as the other analysis transactions: the
            // context itself, otherwise its nearest ancestor.
            if (!(this.Context is IAnalysis analysis))
            {
                analysis = this.Context?.FirstParentOfType<IAnalysis>();
            }

            // A null context also fails here, since the ancestor lookup then yields null.
            analysis.AssertNotNull(nameof(analysis), $"The {nameof(this.Context)} must be an {nameof(IAnalysis)} or must have a parent of {nameof(IAnalysis)}");
            // The data set name and id are passed as given; an empty data set name is the default.
            analysis.Runner.StopAnalysis(analysis, this.DataSetName, this.AnalysisId);
        }
    }
}
