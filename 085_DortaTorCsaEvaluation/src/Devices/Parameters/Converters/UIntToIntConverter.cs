/*
 * Converts a parameter value between uint and int by casting in each direction.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UIntToIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context the bits are reinterpreted, so 2147483648 becomes
            // -2147483648. A checked context throws OverflowException for values above 2147483647.
            Int32 data = (Int32)sourceProvider.GetFirst<UInt32>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // In an unchecked context -1 becomes 4294967295. A checked context throws
            // OverflowException for negative values.
            UInt32 data = (UInt32)targetProvider.GetFirst<Int32>();
            sourceConsumer.SetFirst(data);
        }
    }
}
