namespace DortaTor.VectorGeneration
{
    public abstract class AnalogSignalGenerator
    {
        #region Methods

        /// <summary>
        /// Implementations return sample values built from the given signal description.
        /// </summary>
        public abstract double[] GetSamples(ISignalBuilder builder, uint numberOfSamples);
        #endregion
    }
}
