/*
 * Forward and inverse frequency mapping handed to each analysis constructor.
 */
namespace Raldaren.FftAnalysis
{
    public interface IFrequencyTransformer
    {
        double Transform(double frequency);
        double InverseTransform(double transformedFrequency);
    }
}
