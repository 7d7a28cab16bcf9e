/*
 * Converts a parameter value between ushort and uint. ConvertTo widens and ConvertFrom narrows.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UShortToUIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Every ushort fits exactly in a uint.
            UInt32 data = sourceProvider.GetFirst<UInt16>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // In an unchecked context only the low 16 bits are kept, so 70000 becomes 4464. A
            // checked context throws OverflowException for values above 65535.
            UInt16 data = (UInt16)targetProvider.GetFirst<UInt32>();
            sourceConsumer.SetFirst(data);
        }
    }
}
