/*
 * Maps a ushort to bool by testing it against zero, and maps a bool back to 1 or 0.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UShortToBoolConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Any nonzero value, such as 2 or 65535, gives true; only 0 gives false.
            Boolean data = sourceProvider.GetFirst<UInt16>() != 0;
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            Boolean data = targetProvider.GetFirst<Boolean>();
            // True gives 1 and false gives 0, so a round trip turns 2 into 1.
            sourceConsumer.SetFirst((UInt16)(data ? 1 : 0));
        }
    }
}
