/*
 * Names the two ways a spectrum may mirror: about DC or about Nyquist.
 */
namespace FFTAnalysis.Singletons
{
    public enum Symmetries { SymmetricAboutDC, SymmetricAboutNyquist }
}
