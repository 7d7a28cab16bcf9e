/*
 * Pairs a frequency mapping with its inverse, so transformed values map back.
 */
namespace FFTAnalysis
{
    public interface IFrequencyTransformer
    {
        double Transform(double frequency);
        double InverseTransform(double transformedFrequency);
    }
}
