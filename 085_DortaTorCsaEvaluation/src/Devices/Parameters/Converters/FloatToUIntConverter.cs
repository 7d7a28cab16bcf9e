/*
 * Converts a parameter value between float and uint. ConvertTo truncates the float and ConvertFrom
 * converts the uint to float.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class FloatToUIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // The fraction is truncated toward zero, so 2.5f becomes 2. The result for NaN or
            // out-of-range values depends on the checked context.
            UInt32 data = (UInt32)sourceProvider.GetFirst<float>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Float has a 24-bit significand, so large values round; 16777217 becomes 16777216.
            float data = targetProvider.GetFirst<UInt32>();
            sourceConsumer.SetFirst(data);
        }
    }
}
