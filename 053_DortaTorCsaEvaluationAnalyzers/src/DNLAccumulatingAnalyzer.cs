/*
 * Supplies the DNL result and the "DNL" y label to the accumulating linearity analysis in
 * INLAccumulatingAnalyzer.
 */
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    public class DNLAccumulatingAnalyzer : INLAccumulatingAnalyzer
    {
        public DNLAccumulatingAnalyzer(LinearAnalysisSettings settings) : base(settings)
        {
            yLabel = "DNL";
        }

        protected override IEnumerable<double> GetLinearAnalysisResult()
        {
            return LinearityAnalysisCalculator.DNLResult;
        }
    }
}
