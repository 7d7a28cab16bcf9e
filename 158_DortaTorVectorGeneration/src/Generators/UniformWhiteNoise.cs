namespace DortaTor.VectorGeneration.Generators
{
    /// <summary>
    ///     A class that produces digital samples of a uniform white noise distribution
    /// </summary>
    /// <remarks>
    ///     This class conforms to the output norm which means that every signal produced by this calls will fall
    ///     within the values [-1,+1) whenever the amplitudeScalar parameter is given the default value of 1
    /// </remarks>
    /// <remarks>
    ///     This class inherits from System.Object
    /// </remarks>
    public class UniformWhiteNoise : AnalogSignalGenerator
    {
        /// <summary>
        ///     Linear scalar representation of the amplitude of the signal
        /// </summary>
        /// <value>
        ///     A <see langword="double"/> value that is the linear scalar representation of the amplitude of the signal
        /// </value>
        public double AmplitudeScalar { get; set; }

        /// <summary>
        ///     Normalized amplitude scalar of the uniform white noise function specified in decibel full scale (dBFS) units
        /// </summary>
        /// <value>
        ///     A <see langword="double" /> that represents the amplitude of the signal specified in dB full scale (dBFS) units
        /// </value>
        /// <remarks>
        ///     For a given <paramref name="amplitudeScalar" /> the AmplitudeDBFS can be specified by the following formula
        ///     AmplitudeDBFS = 2 * 20 * log10( AmplitudeScalar )
        /// </remarks>
        /// <remarks>
        ///     AmplitudeDBFS is a proxy property that uses the value of <paramref name="amplitudeScalar" /> under the hood.
        /// </remarks>
        public double AmplitudeDBFS
        {
            // The getter reports twice the decibel value of AmplitudeScalar rather than a plain
            // conversion, matching GaussianWhiteNoise. A maintainer comparing these figures with
            // the sinusoid generators should allow for that factor of two.
            get => 2 * StaticMath.ScalarToDecibel ( AmplitudeScalar );
            // The setter halves the incoming dB value before converting, mirroring the getter, so
            // a set followed by a get returns the same number. The two factors must change
            // together or the round trip no longer holds.
            set => AmplitudeScalar = StaticMath.DecibelToScalar ( value / 2.0 );
        }

        /// <summary>
        ///     Seed value used to initialize the PseudoRandomNumberGenerator
        /// </summary>
        /// <value>
        ///     <see langword="null" /> if the PRG uses a naturally random seed.
        ///     Otherwise, the <see cref="int" /> value of the seed is given.
        /// </value>
        public int? InPhaseSeed { get; set; }

        /// <summary>
        ///     Seed value used to initialize the PseudoRandomNumberGenerator
        /// </summary>
        /// <value>
        ///     <see langword="null" /> if the PRG uses a naturally random seed.
        ///     Otherwise, the <see cref="int" /> value of the seed is given
        /// </value>
        public int? QuadratureSeed { get; set; }

        /// <inheritdoc />
        public override double[] GetSamples(ISignalBuilder builder, uint numberOfSamples)
        {
            // Both seeds are always handed over; the quadrature seed only matters when
            // builder.IsComplex is true. A null seed lets the helper pick its own starting state,
            // so repeatable output needs both seeds set when the signal is complex.
            return StaticMath.GetUniformNoise(numberOfSamples, AmplitudeScalar, builder.IsComplex, InPhaseSeed,
                QuadratureSeed);
        }
    }
}
