using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class ShortToDoubleConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast short to double
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<short>();
            // Exact, because a double holds every short without rounding.
            var target = (double)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast double to short
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<double>();
            // Truncates toward zero, so 32767.9 gives 32767. NaN, infinities and values outside
            // the short range give an unspecified result in an unchecked context.
            var source = (short)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
