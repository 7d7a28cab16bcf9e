using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// Converts a parameter value between uint and ushort. ConvertTo narrows and ConvertFrom
    /// widens.
    /// </summary>
    public sealed class UIntToUShortConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context only the low 16 bits are kept, so 65536 becomes 0 and 70000
            // becomes 4464. A checked context throws OverflowException.
            UInt16 data = (UInt16)sourceProvider.GetFirst<UInt32>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Every ushort fits exactly in a uint.
            UInt32 data = targetProvider.GetFirst<UInt16>();
            sourceConsumer.SetFirst(data);
        }
    }
}
