/*
 * Converts a parameter value between int and sbyte. ConvertTo narrows and ConvertFrom widens.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class IntToSByteConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context only the low 8 bits are kept, so 200 becomes -56 and 300
            // becomes 44. A checked context throws OverflowException.
            SByte data = (SByte)sourceProvider.GetFirst<Int32>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Every sbyte fits exactly in an int.
            Int32 data = targetProvider.GetFirst<SByte>();
            sourceConsumer.SetFirst(data);
        }
    }
}
