/*
 * Adds access to the sampled time-domain data as a double array.
 */
namespace FFTAnalysis
{
    public interface IHasTimeDomainData : IFFTAnalysisWrapper
    {
        double[] TimeDomainData { get; }
    }
}
