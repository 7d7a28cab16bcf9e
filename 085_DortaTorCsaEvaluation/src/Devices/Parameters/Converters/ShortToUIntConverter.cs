/*
 * Converts a parameter value between short and uint by casting in each direction.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class ShortToUIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context a negative short is sign-extended, so -1 becomes 4294967295.
            // A checked context throws OverflowException for negative values.
            UInt32 data = (UInt32)sourceProvider.GetFirst<Int16>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // In an unchecked context only the low 16 bits are kept, so 70000 becomes 4464 and
            // 65535 becomes -1. A checked context throws OverflowException.
            Int16 data = (Int16)targetProvider.GetFirst<UInt32>();
            sourceConsumer.SetFirst(data);
        }
    }
}
