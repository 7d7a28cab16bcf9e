/*
 * Converts a parameter value between ushort and long. ConvertTo widens and ConvertFrom narrows.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UShortToLongConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Every ushort fits exactly in a long.
            Int64 data = sourceProvider.GetFirst<UInt16>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // In an unchecked context only the low 16 bits are kept, so 65536 becomes 0 and -1
            // becomes 65535. A checked context throws OverflowException.
            UInt16 data = (UInt16)targetProvider.GetFirst<Int64>();
            sourceConsumer.SetFirst(data);
        }
    }
}
