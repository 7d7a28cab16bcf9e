/*
 * Converts a parameter value between ushort and float. ConvertTo widens and ConvertFrom truncates.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UShortToFloatConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Every ushort is exactly representable as a float, since 65535 is well below 2^24.
            float data = sourceProvider.GetFirst<UInt16>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // The fraction is truncated toward zero, so 4.8f becomes 4. The result for NaN or
            // out-of-range values depends on the checked context.
            UInt16 data = (UInt16)targetProvider.GetFirst<float>();
            sourceConsumer.SetFirst(data);
        }
    }
}
