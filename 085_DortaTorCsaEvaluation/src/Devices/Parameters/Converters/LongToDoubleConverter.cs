using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class LongToDoubleConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast long to double
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Exact only up to 2^53, so 9007199254740993 becomes 9007199254740992.
            var target = (double)sourceProvider.GetFirst<long>();
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast double to long
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Truncates toward zero. NaN, infinities and values beyond the long range give an
            // unspecified result in an unchecked context.
            var target = (long)targetProvider.GetFirst<double>();
            sourceConsumer.SetFirst(target);
        }
    }
}
