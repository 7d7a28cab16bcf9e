/*
 * Produces a cosine tone for the signal builder. GetSamples reads the builder's sample rate,
 * coherency mode and real/complex flag. It passes them, with this object's amplitude, frequency,
 * phase and frame length, to StaticMath.GetCosineWave, then records the frequency that was
 * actually used.
 */
namespace DortaTor.VectorGeneration
{
    public class CosineWave : AnalogSignalGenerator
    {
        public double AmplitudeScalar { get; set; }

        public double AmplitudeDBFS
        {
            // The dB value is doubled from StaticMath's 10·log10, so the amplitude follows the
            // 20·log10 rule: a scalar of 0.5 reads back as about −6.02 dBFS.
            get { return 2.0 * StaticMath.ScalarToDecibel(AmplitudeScalar); }
            set { AmplitudeScalar = StaticMath.DecibelToScalar(value / 2.0); }
        }

        public double FrequencyHz { get; set; }

        /// <summary>
        /// Only GetSamples sets this, so it holds the adjusted frequency from the most recent
        /// GetSamples call and is meaningless before the first one.
        /// </summary>
        public double CoherentFrequencyHz { get; protected set; }

        public double PhaseOffsetDegrees
        {
            get { return StaticMath.RadiansToDegrees(PhaseOffsetRadians); }
            set { PhaseOffsetRadians = StaticMath.DegreesToRadians(value); }
        }

        public double PhaseOffsetRadians { get; set; }

        /// <summary>
        /// Zero makes StaticMath use the requested sample count as the frame.
        /// </summary>
        public uint FrameLength { get; set; }

        public override double[] GetSamples(ISignalBuilder builder, uint numberOfSamples)
        {
            double coherentFrequencyHz;
            var cosineWave = StaticMath.GetCosineWave(
                numberOfSamples,
                FrequencyHz,
                builder.SampleRateHz,
                AmplitudeScalar,
                PhaseOffsetRadians,
                builder.Coherency,
                builder.IsComplex,
                out coherentFrequencyHz,
                FrameLength
            );

            CoherentFrequencyHz = coherentFrequencyHz;

            return cosineWave;
        }
    }
}
