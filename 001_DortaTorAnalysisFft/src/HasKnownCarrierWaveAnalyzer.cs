/*
 * Caches the largest spur and raw inconstant error for an analysis with a known carrier, computing
 * each through its injected calculator on first read, and converts raw amplitudes to levels
 * relative to the carrier.
 */
namespace DortaTor.Analysis.Fft
{
    internal class HasKnownCarrierWaveAnalyzer<T> where T : IHasKnownCarrierWave
    {
        private T HasKnownCarrierWaveInstance { get; }
        private ILargestSpurCalc<T> LargestSpurCalculator { get; }
        private IPerformanceSpecCalc<T> InconstantErrorCalculator { get; }

        public HasKnownCarrierWaveAnalyzer(T hasKnownCarrierWaveInstance, ILargestSpurCalc<T> largestSpurCalc, IPerformanceSpecCalc<T> inconstantErrorCalculator)
        {
            HasKnownCarrierWaveInstance = hasKnownCarrierWaveInstance;
            LargestSpurCalculator = largestSpurCalc;
            InconstantErrorCalculator = inconstantErrorCalculator;
        }

        public Spur LargestSpur
        {
            get
            {
                if (_largestSpur == null)
                    _largestSpur = LargestSpurCalculator.Calculate(HasKnownCarrierWaveInstance);

                return _largestSpur;
            }
        }

        public double InconstantErrorRaw
        {
            get
            {
                // A result of exactly 0.0 is treated as missing and recomputed on the next read.
                if (0.0 == _inconstantErrorRaw)
                    _inconstantErrorRaw = InconstantErrorCalculator.Calculate(HasKnownCarrierWaveInstance);

                return _inconstantErrorRaw;
            }
        }

        /// <summary>
        /// Divides by the instance's carrier amplitude before SpectralAnalysis.dB, so an amplitude
        /// equal to the carrier gives the dB of a ratio of 1.
        /// </summary>
        public double ConvertRawAmplitudeToDBc(double rawAmplitude)
        {
            return SpectralAnalysis.dB(rawAmplitude / HasKnownCarrierWaveInstance.CarrierWaveAmplitudeRaw);
        }

        private Spur _largestSpur { get; set; }
        private double _inconstantErrorRaw { get; set; }
    }
}
