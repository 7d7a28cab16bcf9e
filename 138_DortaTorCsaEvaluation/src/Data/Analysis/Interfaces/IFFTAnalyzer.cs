namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// Analyzer extension that generates analyzed data for FFT operations
    /// </summary>
    public interface IFFTAnalyzer : ISampleAnalyzer<double[]>
    {
        /// <summary>
        /// Determines whether or not this analyzer supports complex values (real and imaginary quandrature pairs)
        /// </summary>
        bool IsComplex { get; }
    }
}
