/*
 * Turns one analyzer, or every analyzer, of an analysis node on or off. DoInvoke first finds the
 * node from Context, then checks it for null. It then calls SetEnabled once per selected id,
 * passing the same IsEnabled value each time.
 */
namespace DortaTor.Csa.Evaluation.Data.Analysis.Transactions
{
    using System.Linq;
    using Objects;
    using Interfaces;
    using Csa.Interfaces;
    using Csa.Transactions;

    /// <summary>
    /// A <see cref="Transaction"/> that sets an analysis enabled or disabled
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetAnalysisEnabled", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Set whether an analysis is enabled.")]
    public class SetAnalysisEnabledTransaction : Transaction, IContextAware
    {
        /// <summary>
        /// Gets or sets a value indicating whether the analysis is enabled
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "A value indicating whether the analysis is enabled")]
        public bool IsEnabled { get; set; }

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
            // If Context is itself an IAnalysis it is used directly; otherwise the nearest
            // ancestor of that type is looked up.
            if (!(this.Context is IAnalysis analysisNode))
            {
                // A null Context leaves analysisNode null here, and the check below reports that
                // case.
                analysisNode = this.Context?.FirstParentOfType<IAnalysis>();
            }

            // The message names both accepted shapes: Context as the analysis node or as one of
            // its descendants.
            analysisNode.AssertNotNull(nameof(analysisNode), $"The {nameof(this.Context)} must be an {nameof(IAnalysis)} or must have a parent of {nameof(IAnalysis)}");

            var analysisEnabledConfiguration = analysisNode?.SettingsSubDevice;

            // The match against "All" is ordinal and case-sensitive, so "all" is treated as one
            // analyzer id named "all". Any value other than "All" becomes a one-element sequence
            // holding just that id.
            var analysisIds = "All".EqualsOrdinal(this.AnalysisId) ? analysisNode.AnalyzerIds : Enumerable.Repeat(this.AnalysisId, 1);
            foreach (var analysisId in analysisIds)
            {
                // Every selected id receives the same IsEnabled value; with "All" this covers each
                // id in AnalyzerIds.
                analysisNode?.SetEnabled(analysisId, this.IsEnabled);
            }
        }
    }
}
