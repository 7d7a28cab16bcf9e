/*
 * Maps a byte on the source side to a bool on the target side, and maps a bool back to a byte, 1
 * for true and 0 for false.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class ByteToBoolConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            // Only 0 gives false; every value from 1 through 255 gives true, so 200 returns from a
            // round trip as 1.
            bool sourceValue = (sourceProvider.GetFirst<byte>() != 0);
            targetConsumer.SetFirst(sourceValue);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            bool sourceValue = targetProvider.GetFirst<bool>();
            sourceConsumer.SetFirst((byte)(sourceValue ? 1 : 0));
        }
    }
}
