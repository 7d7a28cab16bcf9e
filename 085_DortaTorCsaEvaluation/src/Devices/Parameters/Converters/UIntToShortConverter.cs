/*
 * Converts a parameter value between uint and short by casting in each direction.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UIntToShortConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context only the low 16 bits are kept, so 40000 becomes -25536. A
            // checked context throws OverflowException for values above 32767.
            Int16 data = (Int16)sourceProvider.GetFirst<UInt32>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // In an unchecked context a negative short is sign-extended, so -1 becomes 4294967295.
            // A checked context throws OverflowException.
            UInt32 data = (UInt32)targetProvider.GetFirst<Int16>();
            sourceConsumer.SetFirst(data);
        }
    }
}
