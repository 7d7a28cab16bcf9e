/*
 * Converts a parameter value between int and uint by casting in each direction.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class IntToUIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context the bits are reinterpreted, so -1 becomes 4294967295. A
            // checked context throws OverflowException for negative values.
            UInt32 data = (UInt32)sourceProvider.GetFirst<Int32>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // In an unchecked context 4294967295 becomes -1 and 2147483648 becomes -2147483648. A
            // checked context throws OverflowException.
            Int32 data = (Int32)targetProvider.GetFirst<UInt32>();
            sourceConsumer.SetFirst(data);
        }
    }
}
