namespace DortaTor.VectorGeneration.Generators
{
    /// <summary>
    ///     A class that produces a digital signal of a sawtooth wave
    /// </summary>
    public class SawtoothWave : CosineWave
    {
        /// <inheritdoc />
        public override double[] GetSamples(ISignalBuilder builder, uint numberOfSamples)
        {
            // The builder supplies sample rate, coherency and whether the output is complex, while
            // the frequency, phase and frame length come from this instance.
            var samples = StaticMath.GetSawtoothWave(numberOfSamples, this.FrequencyHz, builder.SampleRateHz,
                AmplitudeScalar, this.PhaseOffsetRadians, builder.Coherency, builder.IsComplex, out var coherentFrequency,
                this.FrameLength);
            // Stored after each call so callers can read the frequency the samples were actually
            // made at, which may differ from FrequencyHz when coherency is enforced.
            this.CoherentFrequencyHz = coherentFrequency;
            return samples;
        }
    }
}
