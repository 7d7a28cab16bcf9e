/*
 * Converts a parameter value between uint and decimal. ConvertTo widens and ConvertFrom narrows.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UIntToDecimalConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Every uint is exactly representable as a decimal.
            Decimal data = sourceProvider.GetFirst<UInt32>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // The fraction is truncated toward zero, so 2.5m becomes 2. Results outside
            // 0..4294967295, such as -1m, always throw OverflowException for decimal.
            UInt32 data = (UInt32)targetProvider.GetFirst<Decimal>();
            sourceConsumer.SetFirst(data);
        }
    }
}
