/*
 * Maps a bool to a double, 1.0 for true and 0.0 for false, and maps a double back to a bool
 * through a small tolerance.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class BoolToDoubleConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            bool sourceValue = sourceProvider.GetFirst<bool>();
            targetConsumer.SetFirst(sourceValue ? 1.0 : 0.0);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            double sourceValue = targetProvider.GetFirst<double>();
            // Magnitudes up to 0.0001 count as false, so 0.00005 gives false and -0.5 gives true.
            // NaN also gives false, because the comparison fails.
            sourceConsumer.SetFirst(Math.Abs(sourceValue) > 0.0001);
        }
    }
}
