/*
 * Converts a parameter value between long and sbyte. ConvertTo narrows and ConvertFrom widens.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class LongToSByteConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context only the low 8 bits are kept, so 300 becomes 44 and 200
            // becomes -56. A checked context throws OverflowException.
            SByte data = (SByte)sourceProvider.GetFirst<Int64>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Every sbyte fits exactly in a long.
            Int64 data = targetProvider.GetFirst<SByte>();
            sourceConsumer.SetFirst(data);
        }
    }
}
