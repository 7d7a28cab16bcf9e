/*
 * Copies a double unchanged in both directions. Neither method inspects, rounds or converts the
 * value it passes between provider and consumer.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class DoubleToDoubleConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            targetConsumer.SetFirst(sourceProvider.GetFirst<double>());
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            sourceConsumer.SetFirst(targetProvider.GetFirst<double>());
        }
    }
}
