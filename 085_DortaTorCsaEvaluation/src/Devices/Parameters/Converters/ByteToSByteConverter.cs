/*
 * Converts a parameter value between byte and sbyte by casting in each direction.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class ByteToSByteConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context the bits are reinterpreted, so 200 becomes -56. A checked
            // context throws OverflowException for values 128..255.
            SByte data = (SByte)sourceProvider.GetFirst<Byte>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // In an unchecked context -1 becomes 255 and -128 becomes 128. A checked context
            // throws OverflowException for negative values.
            Byte data = (Byte)targetProvider.GetFirst<SByte>();
            sourceConsumer.SetFirst(data);
        }
    }
}
