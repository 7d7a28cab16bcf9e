/*
 * Sets up a FilteredMultiAnalyzerBase named "Waveform" with the given factory and settings, and
 * adds no behaviour of its own.
 */
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    public class FilterableWaveformAnalyzer : FilteredMultiAnalyzerBase
    {
        public FilterableWaveformAnalyzer(IAnalyzerFactory analyzerFactory, WaveformSettings settings) 
            : base("Waveform", analyzerFactory, settings)
        {
        }
    }
}
