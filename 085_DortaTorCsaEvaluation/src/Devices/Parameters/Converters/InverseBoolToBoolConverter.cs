/*
 * Negates a bool in both directions, so true on one side is false on the other. Because both
 * methods negate, a value sent through ConvertTo and then ConvertFrom comes back as it started.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class InverseBoolToBoolConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            bool sourceValue = sourceProvider.GetFirst<bool>();
            targetConsumer.SetFirst(!sourceValue);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            bool sourceValue = targetProvider.GetFirst<bool>();
            sourceConsumer.SetFirst(!sourceValue);
        }
    }
}
