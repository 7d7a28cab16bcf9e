/*
 * Estimates the noise floor. It zeroes the cone of every spur in a copy of the spectrum, then
 * averages the non-zero bins that remain across the spectrum iterator. The three getters share one
 * cached calculation. It is redone when the cached value is zero or when an analysis that is not
 * Equal to the cached one is passed.
 */
namespace FFTAnalysis
{
    public class NonBandNoiseFloorCalc<T> : INoiseFloorCalc<T> where T : IHasSpurs
    {
        private double totalNoiseAmplitude { get; set; }
        private double avgBinNoise { get; set; }
        private double nsd { get; set; }
        private T cache { get; set; }

        public double GetTotalNoiseAmplitude(T fftAnalysis)
        {
            if (0.0 == this.totalNoiseAmplitude || !fftAnalysis.Equals(this.cache))
                DoCalculations(fftAnalysis);
            return totalNoiseAmplitude;
        }

        public double GetAvgBinNoise(T fftAnalysis)
        {
            if (0.0 == this.avgBinNoise || !fftAnalysis.Equals(this.cache))
                DoCalculations(fftAnalysis);
            return avgBinNoise;
        }

        public double GetNoiseSpectralDensity(T fftAnalysis)
        {
            if (0.0 == this.nsd || !fftAnalysis.Equals(this.cache))
                DoCalculations(fftAnalysis);
            return nsd;
        }

        private void DoCalculations(T fftAnalysis)
        {
            // Works on a clone, so zeroing bins leaves the analysis's cached spectrum unchanged.
            double[] amplitudeSpectrum = fftAnalysis.PerformanceIntensiveAmplitudeSpectrumClone;
            int length = amplitudeSpectrum.Length;
            foreach (ISpur spur in fftAnalysis.SpursWithoutAmplitudes)
            {
                int left, right;
                fftAnalysis.CalculateSpurAmplitudeCone(spur, out left, out right);
                SpectralAnalysis.SilenceBins(
                    amplitudeSpectrum,
                    left,
                    right
                    );
            }
            double sum = 0.0;
            int nonZeroCount = 0;
            int count = 0;
            foreach (int bin in fftAnalysis.SpectrumIterator)
            {
                // Zeroed bins are left out of the average but still counted. With 100 iterated
                // bins, 10 of them silenced and the other 90 summing to 9, the average is 0.1 and
                // the total is 10.
                if (0.0 != amplitudeSpectrum[bin])
                {
                    sum += amplitudeSpectrum[bin];
                    ++nonZeroCount;
                }
                ++count;
            }
            // If every iterated bin is zero, this is 0/0 and the average becomes NaN.
            this.avgBinNoise = sum / nonZeroCount;
            this.totalNoiseAmplitude = this.avgBinNoise * count;
            // The noise spectral density is the total noise per hertz of the iterated span,
            // expressed in dBFS.
            this.nsd = fftAnalysis.ConvertRawAmplitudeToDBFS(this.totalNoiseAmplitude / fftAnalysis.SpectralLengthInHertz);
            this.cache = fftAnalysis;
        }
    }
}
