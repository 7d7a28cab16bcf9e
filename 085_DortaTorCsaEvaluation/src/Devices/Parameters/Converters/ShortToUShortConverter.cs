/*
 * Converts a parameter value between short and ushort by casting in each direction.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class ShortToUShortConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context the bits are reinterpreted, so -1 becomes 65535. A checked
            // context throws OverflowException for negative values.
            UInt16 data = (UInt16)sourceProvider.GetFirst<Int16>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // In an unchecked context 40000 becomes -25536. A checked context throws
            // OverflowException for values above 32767.
            Int16 data = (Int16)targetProvider.GetFirst<UInt16>();
            sourceConsumer.SetFirst(data);
        }
    }
}
