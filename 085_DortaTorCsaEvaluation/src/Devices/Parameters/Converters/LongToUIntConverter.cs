/*
 * Converts a parameter value between long and uint. ConvertTo narrows and ConvertFrom widens.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class LongToUIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context only the low 32 bits are kept, so 4294967296 becomes 0 and
            // -1 becomes 4294967295. A checked context throws OverflowException.
            UInt32 data = (UInt32)sourceProvider.GetFirst<Int64>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Every uint fits exactly in a long.
            Int64 data = targetProvider.GetFirst<UInt32>();
            sourceConsumer.SetFirst(data);
        }
    }
}
