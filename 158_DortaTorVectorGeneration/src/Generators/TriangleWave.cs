namespace DortaTor.VectorGeneration.Generators
{
    /// <summary>
    ///     A class that produces a digital signal of a triangle wave
    /// </summary>
    public class TriangleWave : CosineWave
    {
        /// <inheritdoc />
        public override double[] GetSamples(ISignalBuilder builder, uint numberOfSamples)
        {
            // The builder decides sample rate, coherency and complex output; this instance
            // supplies frequency, phase and frame length.
            var samples = StaticMath.GetTriangleWave(numberOfSamples, this.FrequencyHz, builder.SampleRateHz, AmplitudeScalar,
                PhaseOffsetRadians, builder.Coherency, builder.IsComplex, out var coherentFrequency, this.FrameLength);
            // Keeps the frequency actually used, which may be tuned away from FrequencyHz; each
            // call overwrites it.
            this.CoherentFrequencyHz = coherentFrequency;
            return samples;
        }
    }
}
