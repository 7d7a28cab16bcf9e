namespace DortaTor.VectorGeneration.Generators
{
    /// <summary>
    ///     A class that produces an analog signal of a sine wave
    /// </summary>
    /// <remarks>
    ///     This class conforms to the output norm which means that every signal produced by this class will fall
    ///     within the values [-1,+1) whenever the amplitudeScalar parameter is given the default value of 1
    /// </remarks>
    /// <remarks>
    ///     This class inherits from
    ///     <see>
    ///         <cref>DortaTor.VectorGeneration.Generators.CosineWave</cref>
    ///     </see>
    /// </remarks>
    public class SineWave : CosineWave
    {
        /// <inheritdoc />
        public override double[] GetSamples(ISignalBuilder builder, uint numberOfSamples)
        {
            // The sample rate, coherency mode and complex flag always come from the builder, so
            // the same SineWave gives different output under different builders.
            var samples = StaticMath.GetSineWave(numberOfSamples, this.FrequencyHz, builder.SampleRateHz,
                AmplitudeScalar, PhaseOffsetRadians, builder.Coherency, builder.IsComplex, out var coherentFrequency,
                FrameLength);
            // Overwritten on every call with the frequency the helper actually used. With
            // NoCoherencyEnforced it can match FrequencyHz; otherwise it holds the tuned value,
            // and it reflects only the most recent call.
            this.CoherentFrequencyHz = coherentFrequency;
            return samples;
        }
    }
}
