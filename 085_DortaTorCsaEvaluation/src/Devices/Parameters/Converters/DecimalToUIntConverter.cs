/*
 * Converts a parameter value between decimal and uint. ConvertTo narrows the decimal and
 * ConvertFrom widens the uint.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class DecimalToUIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // The fraction is truncated toward zero, so 3.9m becomes 3. Results outside
            // 0..4294967295 always throw OverflowException for decimal.
            UInt32 data = (UInt32)sourceProvider.GetFirst<Decimal>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Every uint fits exactly in a decimal.
            Decimal data = targetProvider.GetFirst<UInt32>();
            sourceConsumer.SetFirst(data);
        }
    }
}
