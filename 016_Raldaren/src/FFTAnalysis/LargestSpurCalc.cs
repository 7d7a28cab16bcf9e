using FFTAnalysis.Interfaces;

namespace FFTAnalysis
{
    /// <summary>
    /// this is a point source calculator in the performance specification library.
    /// <see cref="IPerformanceSpecCalc{T}">IPerformanceSpecCalc</see>
    /// </summary>
    /// <typeparam name="T">The noise concept of the calculation</typeparam>
    public class LargestSpurCalc<T> : ILargestSpurCalc<T> where T : IHasSpurs
    {
        public Spur Calculate(T fftAnalysis)
        {
            //clone the performance intensive amplitude spectrum
            double[] amplitudeSpectrumClone = fftAnalysis.PerformanceIntensiveAmplitudeSpectrumClone;

            //silence the DC bins, we're not interested in DC
            SpectralAnalysis.SilenceBins(amplitudeSpectrumClone, fftAnalysis.DCSpur.LeftBin, fftAnalysis.DCSpur.RightBin);

            // silence the fundamental amplitudes, we're not interested in the fundamental in this calculation
            foreach (ISpur fundamental in fftAnalysis.Fundamentals)
            {
                // Only fundamentals and DC are zeroed here, so harmonics remain candidates for the
                // largest spur.
                int lowerAmplitudeSilence;
                int upperAmplitudeSilence;
                fftAnalysis.CalculateSpurAmplitudeCone(fundamental, out lowerAmplitudeSilence, out upperAmplitudeSilence);
                SpectralAnalysis.SilenceBins(amplitudeSpectrumClone, lowerAmplitudeSilence, upperAmplitudeSilence);
            }

            var largestSpurIndex = SpectralAnalysis.IndexOfMaxValue(amplitudeSpectrumClone, fftAnalysis.SpectrumIterator);

            //search the spurs in the FFTAnalysis for any whose cones enclose the largest amplitude not silenced.
            foreach (Spur spur in fftAnalysis.Spurs)
            {
                // A known spur whose cone holds the peak bin is returned as is, keeping its type
                // and label.
                if (spur.LeftBin <= largestSpurIndex && largestSpurIndex <= spur.RightBin)
                {
                    return spur;
                }
            }

            // just in case we didn't find a spur whose cone contains the largest spur we know of calculate it.
            return new Spur(fftAnalysis, fftAnalysis.BinLocationToFrequency(largestSpurIndex), "Largest Spur");
        }
    }
}
