/*
 * Copies an int unchanged in both directions: from source provider to target consumer in
 * ConvertTo, and from target provider to source consumer in ConvertFrom.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class IntToIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            targetConsumer.SetFirst(sourceProvider.GetFirst<int>());
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            sourceConsumer.SetFirst(targetProvider.GetFirst<int>());
        }
    }
}
