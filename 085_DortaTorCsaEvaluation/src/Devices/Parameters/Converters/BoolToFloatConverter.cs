/*
 * Maps bool to float as 1 or 0, and maps a float back to bool by testing it against zero.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class BoolToFloatConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            Boolean data = sourceProvider.GetFirst<Boolean>();
            // True gives 1.0f and false gives 0.0f.
            targetConsumer.SetFirst((float)(data ? 1 : 0));
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            float data = targetProvider.GetFirst<float>();
            // The result is true when the magnitude exceeds Single.Epsilon, the smallest positive
            // float. So 0.5f gives true, while 0, -0 and NaN give false, since a comparison with
            // NaN is false.
            sourceConsumer.SetFirst(Math.Abs(data - 0) > Single.Epsilon);
        }
    }
}
