/*
 * Maps bool to long as 1 or 0, and maps a long back to bool by testing it against zero.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class BoolToLongConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            Boolean data = sourceProvider.GetFirst<Boolean>();
            // True gives 1 and false gives 0.
            targetConsumer.SetFirst((Int64)(data ? 1 : 0));
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            Int64 data = targetProvider.GetFirst<Int64>();
            // Any nonzero value, including a negative one such as -3, maps to true; only 0 maps to
            // false.
            sourceConsumer.SetFirst(data == 0 ? false : true);
        }
    }
}
