using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class IntToFloatConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast int to float
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<int>();
            // Exact only up to 2^24 in magnitude, so 16777217 becomes 16777216.
            var target = (float)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast float to int
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<float>();
            // Truncates toward zero. NaN, infinities and values outside the int range give an
            // unspecified result in an unchecked context.
            var source = (int)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
