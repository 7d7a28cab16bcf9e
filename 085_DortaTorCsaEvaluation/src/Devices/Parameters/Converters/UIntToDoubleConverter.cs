/*
 * Converts a parameter value between uint and double. ConvertTo widens and ConvertFrom truncates.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UIntToDoubleConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Every uint is exactly representable as a double.
            Double data = sourceProvider.GetFirst<UInt32>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // The fraction is truncated toward zero, so 3.7 becomes 3. The result for NaN or
            // out-of-range values depends on the checked context.
            UInt32 data = (UInt32)targetProvider.GetFirst<Double>();
            sourceConsumer.SetFirst(data);
        }
    }
}
