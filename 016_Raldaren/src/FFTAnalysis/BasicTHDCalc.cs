using System;

namespace FFTAnalysis
{
    /// <summary>
    /// this is a point source calculator in the performance specification library.
    /// <see cref="IPerformanceSpecCalc{T}">IPerformanceSpecCalc</see>
    /// </summary>
    /// <typeparam name="T">The noise concept of the calculation</typeparam>
    public class BasicTHDCalc<T> : IPerformanceSpecCalc<T> where T : IHasSpurs
    {
        /// <inheritdoc/>
        public string Label { get { return "Total Harmonic Distortion"; } }

        /// <inheritdoc/>
        public double Calculate(T fftAnalysis)
        {
            //initialize the answer
            double THD = 0.0;

            //summate all the non-fundamental and non-DC spurs
            foreach (Spur s in fftAnalysis.Spurs)
            {
                // Fundamentals and the DC spur are skipped, so only harmonic and other spur
                // amplitudes are summed; the result is a raw amplitude, not a ratio.
                if (SpurTypes.Fundamental != s.Type && fftAnalysis.DCFrequency != s.Frequency)
                {
                    THD += s.AmplitudeRaw;
                }
            }
            return THD;
        }
    }
}
