using Xunit;

namespace DortaTor.Csa.Analysis.Tests
{
    public class FundamentalFinderTests
    {
        [Fact]
        public void SnapsGuessesToTheStrongestTonesNearby()
        {
            var fft = Spectra.Real(1e-5, (0.5, 401), (0.2, 420));
            double guess = Spectra.MHz(410) * 1e6;

            FundamentalFinder.TransformFundamental(guess, fft, Spectra.Fs, 0, 12, out double single);
            // Both windows hold both tones: the second search leaves out the tone the first one found.
            FundamentalFinder.TransformFundamentals(guess, guess, fft, Spectra.Fs, 0, 12, out double fund1, out double fund2);

            Assert.Equal(Spectra.MHz(401), single, 6);
            Assert.Equal(Spectra.MHz(401), fund1, 6);
            Assert.Equal(Spectra.MHz(420), fund2, 6);
        }
    }
}
