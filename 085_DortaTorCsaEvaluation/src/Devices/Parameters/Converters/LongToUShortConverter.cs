/*
 * Converts a parameter value between long and ushort. ConvertTo narrows and ConvertFrom widens.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class LongToUShortConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context only the low 16 bits are kept, so 65536 becomes 0 and -1
            // becomes 65535. A checked context throws OverflowException.
            UInt16 data = (UInt16)sourceProvider.GetFirst<Int64>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Every ushort fits exactly in a long.
            Int64 data = targetProvider.GetFirst<UInt16>();
            sourceConsumer.SetFirst(data);
        }
    }
}
