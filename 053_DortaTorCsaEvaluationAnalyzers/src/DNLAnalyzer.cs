/*
 * Computes DNL from histogram hit counts with the configured truncation and full-code settings,
 * and plots it against the codes.
 */
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    public class DNLAnalyzer : INLAnalyzer
    {
        ILinearAnalysisSettings settings;
        public DNLAnalyzer(ILinearAnalysisSettings settings) : base(settings)
        {
            this.settings = settings;
        }

        protected override void GenerateAnalysis(IDataMetaInformation metaData, IEnumerable<double> codes, IEnumerable<int> histCountData)
        {
            var analyzer = new LinearityAnalysisCalculator(histCountData.ToArray(), settings.Truncation, settings.FullCodes);
            // The plot name is the last dot-separated part of the source path, e.g. "a.b.c" gives
            // "c".
            GenerateXyData(metaData.SourcePath.Split('.').Last(), codes, analyzer.DNLResult);
        }
    }
}
