/*
 * Converts a parameter value between uint and byte. ConvertTo narrows and ConvertFrom widens.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UIntToByteConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context only the low 8 bits are kept, so 300 becomes 44. A checked
            // context throws OverflowException for values above 255.
            Byte data = (Byte)sourceProvider.GetFirst<UInt32>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Every byte fits exactly in a uint.
            UInt32 data = targetProvider.GetFirst<Byte>();
            sourceConsumer.SetFirst(data);
        }
    }
}
