/*
 * Converts a parameter value between uint and long. ConvertTo widens and ConvertFrom narrows.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UIntToLongConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Every uint fits exactly in a long.
            Int64 data = sourceProvider.GetFirst<UInt32>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // In an unchecked context only the low 32 bits are kept, so 4294967296 becomes 0 and
            // -1 becomes 4294967295. A checked context throws OverflowException.
            UInt32 data = (UInt32)targetProvider.GetFirst<Int64>();
            sourceConsumer.SetFirst(data);
        }
    }
}
