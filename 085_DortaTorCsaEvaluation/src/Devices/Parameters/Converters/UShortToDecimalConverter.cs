/*
 * Converts a parameter value between ushort and decimal. ConvertTo widens and ConvertFrom narrows.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UShortToDecimalConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Every ushort is exactly representable as a decimal.
            Decimal data = sourceProvider.GetFirst<UInt16>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // The fraction is truncated toward zero, so 9.9m becomes 9. Results outside 0..65535,
            // such as 65536m, always throw OverflowException for decimal.
            UInt16 data = (UInt16)targetProvider.GetFirst<Decimal>();
            sourceConsumer.SetFirst(data);
        }
    }
}
