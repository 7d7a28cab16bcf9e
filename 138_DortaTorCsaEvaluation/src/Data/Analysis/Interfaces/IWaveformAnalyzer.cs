namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    using DortaTor.Csa.Evaluation.Data.Interfaces;

    /// <summary>
    /// A waveform analyzer: its analyzed data is the (converted) sample data itself.
    /// </summary>
    public interface IWaveformAnalyzer : ISampleAnalyzer<ISampleData>
    {
    }
}
