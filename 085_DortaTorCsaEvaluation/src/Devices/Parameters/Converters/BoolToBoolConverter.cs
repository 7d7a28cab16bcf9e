/*
 * Passes a bool through unchanged in both directions. ConvertTo hands the source provider's
 * GetFirst<bool> result to the target consumer, and ConvertFrom hands the target provider's value
 * back to the source consumer.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class BoolToBoolConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            bool sourceValue = sourceProvider.GetFirst<bool>();
            targetConsumer.SetFirst(sourceValue);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            bool sourceValue = targetProvider.GetFirst<bool>();
            sourceConsumer.SetFirst(sourceValue);
        }
    }
}
