/*
 * Provides the graph view model for DNL analysis by reusing INLAnalysisViewModel entirely. Axis
 * setup, data retrieval and plotting all come from that base class.
 */
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.UI.Graphing;
using DortaTor.Csa.Events;
using DortaTor.Csa.Evaluation.Analyzers;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Evaluation.Data.Enumerations;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels;

/// <summary>
/// Graph view model for DNL analysis applied to an analog input source.
/// </summary>
public class DNLAnalysisViewModel : INLAnalysisViewModel
{
    /// <summary>
    /// Hands every argument to the base constructor unchanged. The analyzer supplied here decides
    /// what gets plotted.
    /// </summary>
    public DNLAnalysisViewModel(AnalysisViewModel parent,
                                EventMediator mediator,
                                string analysisId,
                                ISampleAnalyzer analyzer,
                                IAnalyzerUISettings settings) : base(parent, mediator, analysisId, analyzer, settings)
    {
    }
}
