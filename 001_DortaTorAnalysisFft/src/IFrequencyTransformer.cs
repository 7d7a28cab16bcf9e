namespace DortaTor.Analysis.Fft
{
    /// <summary>
    /// Transform and InverseTransform must undo each other, or spurs will be placed at the wrong
    /// frequencies.
    /// </summary>
    public interface IFrequencyTransformer
    {
        /// <summary>
        /// Applies a frequency transformation, such as moving to another Nyquist zone.
        /// </summary>
        /// <param name="frequency">The frequency to be transformed.</param>
        /// <returns>The transformed frequency.</returns>
        double Transform(double frequency);

        /// <summary>
        /// Reverses the transformation of the given frequency.
        /// </summary>
        /// <param name="transformedFrequency">The frequency to transform back.</param>
        /// <returns>The untransformed frequency.</returns>
        double InverseTransform(double transformedFrequency);
    }
}
