/*
 * Converts a parameter value between byte and float. ConvertTo widens the byte and ConvertFrom
 * truncates the float back to a byte.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class ByteToFloatConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Every byte value from 0 to 255 is exactly representable as a float.
            float data = sourceProvider.GetFirst<Byte>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // The fraction is truncated toward zero, so 12.9f becomes 12. The result for values
            // outside 0..255 depends on the checked context.
            Byte data = (Byte)targetProvider.GetFirst<float>();
            sourceConsumer.SetFirst(data);
        }
    }
}
