/*
 * Converts a parameter value between byte and short. ConvertTo widens and ConvertFrom narrows.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class ByteToShortConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // The implicit widening is exact for all values from 0 to 255.
            Int16 data = sourceProvider.GetFirst<Byte>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // In an unchecked context only the low 8 bits are kept, so 300 becomes 44 and -1
            // becomes 255. A checked context throws OverflowException.
            Byte data = (Byte)targetProvider.GetFirst<Int16>();
            sourceConsumer.SetFirst(data);
        }
    }
}
