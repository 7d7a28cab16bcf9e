/*
 * Supplies BasicVectorBase with a sine-wave generator configured from the frequency, amplitude and
 * phase it passes in.
 */
namespace Vector.Common
{
    using DortaTor.VectorGeneration;
    using DortaTor.VectorGeneration.Generators;

    /// <summary>
    /// Creates a one-tone sine wave.
    /// </summary>
    /// <seealso cref="BasicVectorBase" />
    /// <seealso cref="DortaTor.Csa.VectorGenerator.VectorBuilderBase{DortaTor.Csa.Evaluation.Data.Interfaces.ISampleData}" />
    /// <seealso cref="DortaTor.Csa.Evaluation.Devices.Parameters.Interfaces.IRequireDeviceParametersProxy" />
    /// <seealso cref="DortaTor.Csa.VectorGenerator.IHasVectorMetaInformation" />
    public sealed class SingleToneVector : BasicVectorBase
    {
        /// <inheritdoc/>
        protected override AnalogSignalGenerator GetSignalGenerator(double frequency, double amplitude, double phase)
        {
            // The phase is given in degrees, and the amplitude is used as the generator's scalar.
            var waveGenerator = new SineWave
            {
                FrequencyHz = frequency,
                AmplitudeScalar = amplitude,
                PhaseOffsetDegrees = phase,
            };

            return waveGenerator;
        }
    }
}
