/*
 * Passes its constructor arguments to the async data set base and, when the UI settings also carry
 * range settings, seeds the default X and Y axis ranges from them.
 */
using System.Windows;
using SciChart.Data.Model;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public class CustomAnalysisViewModel : AsyncDataSetViewModelBase<ISampleAnalyzer<IXyAnalysisData>>
    {
        public CustomAnalysisViewModel(AnalysisViewModel parent, DortaTor.Csa.Events.EventMediator mediator, string analysisId, IAnalyzerUISettings settings)
            : base(parent, mediator, analysisId, settings)
        {
            // The ranges are set only if the settings object implements IAnalyzerRangeSettings;
            // otherwise this constructor leaves them untouched.
            settings.RunIfType<IAnalyzerRangeSettings>(rngSettings =>
            {
                // Each min and max is cast to double for DoubleRange, so settings of 0 and 100
                // give an X range from 0 to 100.
                this.XDefaultRange = new DoubleRange((double)rngSettings.DefaultRangeXMin, (double)rngSettings.DefaultRangeXMax);
                this.YDefaultRange = new DoubleRange((double)rngSettings.DefaultRangeYMin, (double)rngSettings.DefaultRangeYMax);
            });
        }
    }
}
