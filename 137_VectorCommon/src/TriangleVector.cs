namespace Vector.Common
{
    using DortaTor.VectorGeneration;
    using DortaTor.VectorGeneration.Generators;

    /// <summary>
    /// Creates a one-tone waveform for a triangle waveform.
    /// </summary>
    /// <seealso cref="BasicVectorBase" />
    /// <seealso cref="DortaTor.Csa.VectorGenerator.VectorBuilderBase{DortaTor.Csa.Evaluation.Data.Interfaces.ISampleData}" />
    /// <seealso cref="DortaTor.Csa.Evaluation.Devices.Parameters.Interfaces.IRequireDeviceParametersProxy" />
    /// <seealso cref="DortaTor.Csa.VectorGenerator.IHasVectorMetaInformation" />
    public class TriangleVector : BasicVectorBase
    {
        /// <inheritdoc/>
        protected override AnalogSignalGenerator GetSignalGenerator(double frequency, double amplitude, double phase)
        {
            // Triangle wave generator for a single tone; frequency in hertz, amplitude as a scalar
            // and phase in degrees are passed through unchanged from the base class.
            var waveGenerator = new TriangleWave
            {
                FrequencyHz = frequency,
                AmplitudeScalar = amplitude,
                PhaseOffsetDegrees = phase,
            };

            return waveGenerator;
        }
    }
}
