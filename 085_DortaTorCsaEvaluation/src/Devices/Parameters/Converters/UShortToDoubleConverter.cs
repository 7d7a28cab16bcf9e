/*
 * Converts a parameter value between ushort and double. ConvertTo widens and ConvertFrom
 * truncates.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UShortToDoubleConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Every ushort is exactly representable as a double.
            Double data = sourceProvider.GetFirst<UInt16>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // The fraction is truncated toward zero, so 4.8 becomes 4. The result for NaN or
            // out-of-range values depends on the checked context.
            UInt16 data = (UInt16)targetProvider.GetFirst<Double>();
            sourceConsumer.SetFirst(data);
        }
    }
}
