namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// Calculates the amplitude of a spur by taking a cone around the center bin of the spur
    /// between one fixed radius of bins to the left, and one fixed radius of bins to the right.
    /// </summary>
    public class SpectralSpreadingSpurAmplitudeCalc<T> : ISpurAmplitudeCalc<T> where T : IHasNoiseConcept
    {
        private uint spectralSpreadingRadius { get; }

        /// <summary>
        /// Constructor. Takes the spectral spreading parameter
        /// </summary>
        /// <param name="spectralSpreadingRadius">See description</param>
        public SpectralSpreadingSpurAmplitudeCalc(uint spectralSpreadingRadius)
        {
            this.spectralSpreadingRadius = spectralSpreadingRadius;
        }

        #region ISpurAmplitudeCalc<T> Members

        /// <summary>
        /// SEE PARENT
        /// </summary>
        /// <param name="fftAnalysis"></param>
        /// <param name="spur"></param>
        /// <param name="leftBin"></param>
        /// <param name="rightBin"></param>
        public void AmplitudeCone(T fftAnalysis, ISpur spur, out int leftBin, out int rightBin)
        {
            // Example: with radius 4 and center bin 100, the cone is 96..104, which is nine bins.
            // Near the edges the bounds can fall below 0 or past the last bin.
            leftBin = spur.CenterBin - (int)this.spectralSpreadingRadius;
            rightBin = spur.CenterBin + (int)this.spectralSpreadingRadius;
        }
        #endregion
    }
}
