/*
 * Produces a linear frequency sweep for the signal builder. It passes its start and end
 * frequencies, amplitude, phase and frame length, with the builder's sample rate and complex flag,
 * to StaticMath.GetChirpWave. The builder's coherency setting is not used.
 */
namespace DortaTor.VectorGeneration.Generators
{
    public class ChirpWave : AnalogSignalGenerator
    {
        public double AmplitudeScalar { get; set; }

        public double AmplitudeDBFS
        {
            get { return 2.0 * StaticMath.ScalarToDecibel(AmplitudeScalar); }
            set { AmplitudeScalar = StaticMath.DecibelToScalar(value / 2.0); }
        }

        public double StartFrequencyHz { get; set; }

        public double EndFrequencyHz { get; set; }

        public double PhaseOffsetDegrees
        {
            get { return StaticMath.RadiansToDegrees(PhaseOffsetRadians); }
            set { PhaseOffsetRadians = StaticMath.DegreesToRadians(value); }
        }

        public double PhaseOffsetRadians { get; set; }

        /// <summary>
        /// Number of samples over which the sweep moves from the start frequency to the end
        /// frequency; 0 means the requested sample count.
        /// </summary>
        public uint FrameLength { get; set; }

        public override double[] GetSamples(ISignalBuilder builder, uint numberOfSamples)
        {
            return StaticMath.GetChirpWave(
                numberOfSamples,
                StartFrequencyHz,
                EndFrequencyHz,
                builder.SampleRateHz,
                AmplitudeScalar,
                PhaseOffsetRadians,
                builder.IsComplex,
                FrameLength
            );
        }
    }
}
