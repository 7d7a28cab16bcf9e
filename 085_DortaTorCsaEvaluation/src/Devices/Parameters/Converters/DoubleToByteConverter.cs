/*
 * Narrows a double to a byte in ConvertTo and widens a byte back to a double, exactly, in
 * ConvertFrom.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class DoubleToByteConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            // The fraction is truncated toward zero, so 254.9 gives 254. No range check precedes
            // the cast, so NaN and values outside 0 to 255 follow the runtime's conversion rules.
            byte value = (byte)sourceProvider.GetFirst<double>();
            targetConsumer.SetFirst(value);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            double value = targetProvider.GetFirst<byte>();
            sourceConsumer.SetFirst(value);
        }
    }
}
