namespace DortaTor.VectorGeneration.Generators
{
    /// <summary>
    ///     A class that produces digital samples of a gaussian random distribution
    /// </summary>
    /// <remarks>
    ///     This class conforms to the output norm which means that every signal produced by this class will fall
    ///     within the values [-1,+1) whenever the amplitudeScalar parameter is given the default value of 1
    /// </remarks>
    /// <remarks>
    ///     This class inherits from System.Object
    /// </remarks>
    public class GaussianWhiteNoise : AnalogSignalGenerator
    {
        /// <summary>
        ///     Linear scalar representation of the amplitude of the signal
        /// </summary>
        /// <value>
        ///     A <see langword="double"/> value that is the linear scalar representation of the amplitude of the signal
        /// </value>
        public double AmplitudeScalar { get; set; }

        /// <summary>
        ///     Normalized amplitude scalar of the gaussian white noise function specified in decibel full scale (dBFS) units
        /// </summary>
        /// <value>
        ///     A <see langword="double" /> that represents the amplitude of the signal specified in dB full scale (dBFS) units
        /// </value>
        /// <remarks>
        ///     For a given <paramref name="AmplitudeScalar" /> the AmplitudeDBFS can be specified by the following formula
        ///     AmplitudeDBFS = 2 * 20 * log10( AmplitudeScalar )
        /// </remarks>
        /// <remarks>
        ///     AmplitudeDBFS is a proxy property that uses the value of <paramref name="amplitudeScalar" /> under the hood.
        /// </remarks>
        public double AmplitudeDBFS
        {
            // The getter doubles the decibel value returned for the scalar, so it always reads
            // back twice what a plain conversion of AmplitudeScalar would give. For a scalar of
            // 0.5 this reports twice the dB figure of 0.5.
            get => 2 * StaticMath.ScalarToDecibel ( AmplitudeScalar );
            // The setter halves the dB value before converting, the inverse of the getter, so
            // setting a value and reading it back returns the same figure. Keep the two factors
            // matched; changing one alone breaks that round trip.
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
        ///     Otherwise, the <see cref="int" /> value of the seed is given.
        /// </value>
        public int? QuadratureSeed { get; set; }

        /// <inheritdoc />
        public override double[] GetSamples(ISignalBuilder builder, uint numberOfSamples)
        {
            // Both seeds are always passed, even for a real signal; whether the quadrature seed is
            // used depends on builder.IsComplex inside the helper. A null seed leaves the helper
            // to choose its own starting state, so output then differs from run to run.
            return StaticMath.GetGaussianWhiteNoise(numberOfSamples, AmplitudeScalar, builder.IsComplex, InPhaseSeed, QuadratureSeed);
        }
    }
}
