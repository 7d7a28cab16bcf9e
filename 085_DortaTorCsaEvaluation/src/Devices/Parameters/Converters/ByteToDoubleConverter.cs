/*
 * Widens a byte to a double in ConvertTo, exactly, and casts a double back to a byte in
 * ConvertFrom.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class ByteToDoubleConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            double value = sourceProvider.GetFirst<byte>();
            targetConsumer.SetFirst(value);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            // The cast drops the fraction toward zero, so 12.9 gives 12. No range check precedes
            // it, so NaN and values outside 0 to 255 follow the runtime's cast rules.
            byte value = (byte)targetProvider.GetFirst<double>();
            sourceConsumer.SetFirst(value);
        }
    }
}
