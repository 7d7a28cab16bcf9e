/*
 * Maps a bool to a byte and back. ConvertTo writes 1 for true and 0 for false, and ConvertFrom
 * reads a byte from the target side.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class BoolToByteConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            bool sourceValue = (sourceProvider.GetFirst<bool>());
            targetConsumer.SetFirst((byte)(sourceValue ? 1 : 0));
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            byte targetValue = targetProvider.GetFirst<byte>();
            // Any nonzero byte, such as 2 or 255, becomes true, so only 0 and 1 survive a round
            // trip unchanged.
            sourceConsumer.SetFirst(targetValue != 0);
        }
    }
}
