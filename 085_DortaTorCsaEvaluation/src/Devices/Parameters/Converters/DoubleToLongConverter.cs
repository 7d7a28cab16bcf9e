using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class DoubleToLongConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast double to long
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<double>();
            // Truncates toward zero. NaN, infinities and magnitudes beyond the long range give an
            // unspecified result in an unchecked context instead of throwing.
            var target = (long)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast long to double
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<long>();
            // Exact only up to 2^53, so 9007199254740993 becomes 9007199254740992.
            var source = (double)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
