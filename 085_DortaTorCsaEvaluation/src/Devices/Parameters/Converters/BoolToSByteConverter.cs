/*
 * Maps bool to sbyte as 1 or 0, and maps an sbyte back to bool by testing it against zero.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class BoolToSByteConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            Boolean data = sourceProvider.GetFirst<Boolean>();
            // True gives 1 and false gives 0.
            targetConsumer.SetFirst((SByte)(data ? 1 : 0));
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            SByte data = targetProvider.GetFirst<SByte>();
            // Any nonzero value, including a negative one such as -1, maps to true; only 0 maps to
            // false.
            sourceConsumer.SetFirst(data == 0 ? false : true);
        }
    }
}
