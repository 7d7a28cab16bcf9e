using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class FloatToLongConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast float to long
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<float>();
            // Truncates toward zero, so -0.9f gives 0. NaN, infinities and values beyond the long
            // range give an unspecified result in an unchecked context.
            var target = (long)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast long to float
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<long>();
            // Rounds to float's 24-bit significand, so 16777217 becomes 16777216. Large longs
            // therefore do not survive a round trip.
            var source = (float)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
