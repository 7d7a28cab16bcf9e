using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class FloatToIntConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast float to int
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<float>();
            // Truncates toward zero, so -2.7f gives -2. NaN, infinities and values outside the int
            // range give an unspecified result in an unchecked context.
            var target = (int)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast int to float
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<int>();
            // Rounds above 2^24, so 16777217 becomes 16777216. Large ints therefore do not
            // round-trip.
            var source = (float)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
