namespace DortaTor.Csa.Evaluation.Data.Analysis.Transactions
{
    using System;
    using Csa;
    using Csa.Exceptions;
    using Exceptions;
    using Enumerations;
    using Logging;
    using Objects;
    using Interfaces;
    using Csa.Interfaces;
    using Csa.Transactions;

    /// <summary>
    /// A <see cref="Transaction"/> that waits for an analysis to complete
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "WaitOnAnalysis", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Wait for analysis to complete.")]
    public class WaitOnAnalysisTransaction : Transaction, IContextAware, ITransactionResult<bool>
    {
        /// <summary>
        /// Gets or sets the Name of the DataSet to analyze
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The name of the DataSet to analyze")]
        public string DataSetName { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the Analysis Id
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The analysis ID see IAnalysis.AnalyzerIds", DefaultValue = "All")]
        public string AnalysisId { get; set; } = "All";

        /// <summary>
        /// Gets or sets the wait timeout
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, HelpText = "The time to wait in milliseconds for the analysis to complete", DefaultValue = "-1")]
        public int WaitTimeout { get; set; } = -1;

        /// <summary>
        /// Gets or sets a value indicating if the transaction should block the UI thread while waiting for the analysis to complete
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3, HelpText = "Block on the UI thread", DefaultValue = "true")]
        public bool Blocking { get; set; } = true;

        /// <summary>
        /// Gets the result for this transaction
        /// </summary>
        public bool Result { get; private set; }

        /// <inheritdoc />
        public IObjectNode Context { get; set; }

        /// <inheritdoc />
        protected override void DoInvoke()
        {
            // The context itself, otherwise its nearest ancestor, supplies the analysis node.
            if (!(this.Context is IAnalysis analysis))
            {
                analysis = this.Context?.FirstParentOfType<IAnalysis>();
            }

            analysis.AssertNotNull(nameof(analysis), $"The {nameof(this.Context)} must be an {nameof(IAnalysis)} or must have a parent of {nameof(IAnalysis)}");

            // Wrapped in a delegate so the same call can run directly or through the busy-wait
            // helper.
            Func<int, bool> waitOnAnalysis = (timeout) => analysis.Runner.WaitOnAnalysis(analysis, this.DataSetName, this.AnalysisId, timeout);

            try
            {
                // When Blocking is true the wait runs on the calling thread; otherwise it goes
                // through ExecuteUIBusyWait. The default timeout of -1 is passed unchanged to the
                // runner.
                this.Result = this.Blocking ? waitOnAnalysis(this.WaitTimeout) : waitOnAnalysis.ExecuteUIBusyWait(this.WaitTimeout);
            }
            catch (Exception<AnalysisExceptionArgs> e)
            {
                // An analysis that never started counts as finished, so the result is true instead
                // of an exception; any other analysis error is rethrown.
                if (e.Args.Error == AnalysisError.NotStarted)
                {
                    this.Result = true;
                    return;
                }

                throw;
            }
        }
    }
}
