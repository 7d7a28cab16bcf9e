/*
 * Maps a uint to bool by testing it against zero, and maps a bool back to 1 or 0.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UIntToBoolConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Any nonzero value, such as 7 or 4294967295, gives true; only 0 gives false.
            Boolean data = sourceProvider.GetFirst<UInt32>() != 0;
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            Boolean data = targetProvider.GetFirst<Boolean>();
            // True gives 1 and false gives 0, so a round trip turns 7 into 1.
            sourceConsumer.SetFirst((UInt32)(data ? 1 : 0));
        }
    }
}
