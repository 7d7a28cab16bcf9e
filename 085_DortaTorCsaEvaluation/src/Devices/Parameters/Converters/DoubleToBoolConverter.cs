/*
 * Maps a double on the source side to a bool on the target side through a tolerance, and maps a
 * bool back to 1.0 or 0.0.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class DoubleToBoolConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            // Values within 0.0001 of zero, inclusive, give false, such as 0.0001 and -0.00005,
            // while 0.00011 gives true. NaN gives false because the comparison fails.
            bool tempResult = Math.Abs(sourceProvider.GetFirst<double>()) > 0.0001;
            targetConsumer.SetFirst(tempResult);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            bool sourceValue = targetProvider.GetFirst<bool>();
            sourceConsumer.SetFirst(sourceValue ? 1.0 : 0.0);
        }
    }
}
