/*
 * Narrows a decimal to a byte in ConvertTo and widens a byte back to a decimal, exactly, in
 * ConvertFrom.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class DecimalToByteConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            // The cast truncates toward zero, so 200.7M gives 200. It throws OverflowException
            // when the truncated value lies outside 0 to 255, as with 256M or -1M.
            byte value = (byte)sourceProvider.GetFirst<decimal>();
            targetConsumer.SetFirst(value);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            Decimal value = targetProvider.GetFirst<byte>();
            sourceConsumer.SetFirst(value);
        }
    }
}
