namespace Vector.Common
{
    using DortaTor.VectorGeneration;
    using DortaTor.VectorGeneration.Generators;

    /// <summary>
    /// Creates a one-tone waveform for a square waveform.
    /// </summary>
    /// <seealso cref="BasicVectorBase" />
    /// <seealso cref="DortaTor.Csa.VectorGenerator.VectorBuilderBase{DortaTor.Csa.Evaluation.Data.Interfaces.ISampleData}" />
    /// <seealso cref="DortaTor.Csa.Evaluation.Devices.Parameters.Interfaces.IRequireDeviceParametersProxy" />
    /// <seealso cref="DortaTor.Csa.VectorGenerator.IHasVectorMetaInformation" />
    public class SquareVector : BasicVectorBase
    {
        /// <inheritdoc/>
        protected override AnalogSignalGenerator GetSignalGenerator(double frequency, double amplitude, double phase)
        {
            // Square wave generator for a single tone; frequency in hertz, amplitude scalar and
            // phase in degrees come straight from the base class unchanged.
            var waveGenerator = new SquareWave
            {
                FrequencyHz = frequency,
                AmplitudeScalar = amplitude,
                PhaseOffsetDegrees = phase,
            };

            return waveGenerator;
        }
    }
}
