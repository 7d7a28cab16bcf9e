using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    /// <summary>
    /// Dnl Averaging Analyzer Class analyzes the average of single channel DNL values by accumulating them
    /// </summary>
    /// <seealso cref="INLAveragingAnalyzer" />
    [Obsolete("Doesn't work well with high resolution parts (24-bit). Replaced by DNLAccumulatingAnalyzer")]
    public class DNLAveragingAnalyzer : INLAveragingAnalyzer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DNLAveragingAnalyzer" /> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public DNLAveragingAnalyzer(ILinearAnalysisSettings settings)
            : base(settings)
        {
        }

        /// <summary>
        /// Queues the latest dnl capture for averaging calculation.
        /// </summary>
        /// <param name="calculator">The calculator.</param>
        /// <param name="queue">The queue.</param>
        protected override void QueueLatestCapture(LinearityAnalysisCalculator calculator, ref Queue<IEnumerable<double>> queue)
        {
            // Queues DNL in place of INL, so the inherited averaging runs over step-size errors.
            queue.Enqueue(calculator.DNLResult);
        }
    }
}
