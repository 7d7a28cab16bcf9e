namespace DortaTor.VectorGeneration.Generators
{
    /// <summary>
    ///     A class that produces a digital signal of a square wave
    /// </summary>
    public class SquareWave : CosineWave
    {
        /// <inheritdoc />
        public override double[] GetSamples(ISignalBuilder builder, uint numberOfSamples)
        {
            // Frequency, phase and frame length come from this instance; sample rate, coherency
            // and complex output come from the builder.
            var samples = StaticMath.GetSquareWave(numberOfSamples, this.FrequencyHz, builder.SampleRateHz, AmplitudeScalar,
                this.PhaseOffsetRadians, builder.Coherency, builder.IsComplex, out var coherentFrequency, this.FrameLength);
            // Records the frequency actually used, which coherency tuning may move away from
            // FrequencyHz; only the latest call is kept.
            this.CoherentFrequencyHz = coherentFrequency;
            return samples;
        }
    }
}
