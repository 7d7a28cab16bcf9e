using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class DoubleToShortConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast double to short
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<double>();
            // Truncates toward zero, so 2.99 gives 2. NaN, infinities and values outside
            // -32768..32767 give an unspecified result in an unchecked context rather than an
            // exception.
            var target = (short)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast short to double
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<short>();
            // Exact, because a double holds every short without rounding.
            var source = (double)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
