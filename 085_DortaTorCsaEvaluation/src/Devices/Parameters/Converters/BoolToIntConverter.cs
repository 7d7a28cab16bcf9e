/*
 * Maps a bool to an int, 1 or 0, in ConvertTo, and an int back to a bool in ConvertFrom.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class BoolToIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            bool sourceValue = sourceProvider.GetFirst<bool>();
            targetConsumer.SetFirst(sourceValue ? 1 : 0);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            int sourceValue = targetProvider.GetFirst<int>();
            // Any nonzero int, including a negative one such as -1, becomes true. A round trip
            // therefore turns 7 into true and then 1.
            sourceConsumer.SetFirst(sourceValue != 0);
        }
    }
}
