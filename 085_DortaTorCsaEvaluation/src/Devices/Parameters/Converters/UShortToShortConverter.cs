/*
 * Converts a parameter value between ushort and short by casting in each direction.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UShortToShortConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context the bits are reinterpreted, so 40000 becomes -25536. A
            // checked context throws OverflowException for values above 32767.
            Int16 data = (Int16)sourceProvider.GetFirst<UInt16>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // In an unchecked context -1 becomes 65535. A checked context throws OverflowException
            // for negative values.
            UInt16 data = (UInt16)targetProvider.GetFirst<Int16>();
            sourceConsumer.SetFirst(data);
        }
    }
}
