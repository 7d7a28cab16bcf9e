/*
 * Widens a byte to a decimal in ConvertTo, exactly for every value from 0 to 255, and narrows a
 * decimal back to a byte in ConvertFrom.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class ByteToDecimalConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            decimal value = sourceProvider.GetFirst<byte>();
            targetConsumer.SetFirst(value);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            // The cast truncates toward zero, so 12.9M gives 12. It throws OverflowException when
            // the truncated value lies outside 0 to 255.
            byte value = (byte)targetProvider.GetFirst<decimal>();
            sourceConsumer.SetFirst(value);
        }
    }
}
