/*
 * Converts a parameter value between uint and sbyte by casting in each direction.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UIntToSByteConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context only the low 8 bits are kept, so 200 becomes -56. A checked
            // context throws OverflowException for values above 127.
            SByte data = (SByte)sourceProvider.GetFirst<UInt32>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // In an unchecked context a negative sbyte is sign-extended, so -1 becomes 4294967295.
            // A checked context throws OverflowException.
            UInt32 data = (UInt32)targetProvider.GetFirst<SByte>();
            sourceConsumer.SetFirst(data);
        }
    }
}
