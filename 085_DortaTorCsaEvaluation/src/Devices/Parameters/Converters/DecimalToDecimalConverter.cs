/*
 * Copies a decimal unchanged in both directions, passing each provider's GetFirst<decimal> result
 * straight to the opposite consumer. Neither method rounds or rescales, so 1.50M is handed over as
 * read.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class DecimalToDecimalConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            targetConsumer.SetFirst(sourceProvider.GetFirst<decimal>());
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            sourceConsumer.SetFirst(targetProvider.GetFirst<decimal>());
        }
    }
}
