using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class LongToFloatConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast long to float
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Exact only up to 2^24, so 16777217 becomes 16777216.
            var target = (float)sourceProvider.GetFirst<long>();
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast float to long
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Truncates toward zero, so 2.5f gives 2. NaN, infinities and out-of-range values give
            // an unspecified result in an unchecked context.
            var target = (long)targetProvider.GetFirst<float>();
            sourceConsumer.SetFirst(target);
        }
    }
}
