using System;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class FloatToBoolConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Convert a float to a bool
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Any magnitude up to 0.0001 counts as false, so 0.00005f gives false and -0.5f gives
            // true. NaN also gives false, because the comparison fails.
            var value = Math.Abs(sourceProvider.GetFirst<float>() - 0.0f) > 0.0001f;
            targetConsumer.SetFirst(value);
        }

        /// <summary>
        /// Convert a bool to a float
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var value = targetProvider.GetFirst<bool>();
            // Writes exactly 1 or 0, so a round trip maps 0.5f to 1.0f.
            sourceConsumer.SetFirst(value ? 1.0f : 0.0f);
        }
    }
}
