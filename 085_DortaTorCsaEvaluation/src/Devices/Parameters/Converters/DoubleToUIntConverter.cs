/*
 * Converts a parameter value between double and uint. ConvertTo truncates the double and
 * ConvertFrom widens the uint.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class DoubleToUIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // The fraction is truncated toward zero, so 7.99 becomes 7. The result for NaN or
            // out-of-range values depends on the checked context.
            UInt32 data = (UInt32)sourceProvider.GetFirst<Double>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Every uint is exactly representable as a double.
            Double data = targetProvider.GetFirst<UInt32>();
            sourceConsumer.SetFirst(data);
        }
    }
}
