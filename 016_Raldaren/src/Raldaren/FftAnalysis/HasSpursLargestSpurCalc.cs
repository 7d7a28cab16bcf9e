namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// Calculates the largest spur with the FFT as defined by IHasSpurs, which is by definition the largest "other", in an IHasSpurs based-FFT
    /// </summary>
    public class HasSpursLargestSpurCalc<T> : ILargestSpurCalc<T> where T : IHasSpurs
    {
        /// <summary>
        /// Finds the largest spur
        /// </summary>
        /// <param name="fftAnalysis">The obect to perform the calculation in</param>
        /// <returns>The largest "other" (IHasSpurs definition, in the code- "unknown" definition)</returns>
        public Spur Calculate(T fftAnalysis)
        {
            // Make an array of all bins on the spectrum of all known spurs

            var exceptions = new ISpur[fftAnalysis.Fundamentals.Length + 1];
            // DC goes first and the fundamentals follow, so the exclusion list has
            // Fundamentals.Length + 1 entries.
            exceptions[0] = fftAnalysis.DCSpur;
            fftAnalysis.Fundamentals.CopyTo(exceptions, 1);

            // Put value of largest unknown bin in lValue
            int lValue = SpectralAnalysis.IndexOfMaxExcept(fftAnalysis, exceptions);

            // if a known spur covers this bin, return that spur
            foreach (var bin in fftAnalysis.Spurs)
            {
                // If the peak lies inside a known band (ends inclusive), that band's spur is
                // reported instead of a bare bin. The `as` cast yields null for a non-Spur
                // implementation.
                if (bin.LeftBin <= lValue && lValue <= bin.RightBin)
                    return bin as Spur;
            }

            // turn this index into an actual spur
            return new Spur(fftAnalysis, fftAnalysis.BinLocationToFrequency(lValue), "Largest Spur", SpurTypes.None);
        }
    }
}
