/*
 * Converts a parameter value between ushort and sbyte by casting in each direction.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UShortToSByteConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context only the low 8 bits are kept, so 200 becomes -56. A checked
            // context throws OverflowException for values above 127.
            SByte data = (SByte)sourceProvider.GetFirst<UInt16>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // In an unchecked context a negative sbyte is sign-extended, so -1 becomes 65535. A
            // checked context throws OverflowException.
            UInt16 data = (UInt16)targetProvider.GetFirst<SByte>();
            sourceConsumer.SetFirst(data);
        }
    }
}
