/*
 * Abstract base that leaves all sample generation to derived classes.
 */
namespace DortaTor.VectorGeneration
{
    public abstract class AnalogSignalGenerator : IAnalogSignalGenerator
    {
        #region Methods

        /// <summary>
        /// Each subclass decides how the builder and requested count produce samples.
        /// </summary>
        public abstract double[] GetSamples(ISignalBuilder builder, uint numberOfSamples);
        #endregion
    }
}
