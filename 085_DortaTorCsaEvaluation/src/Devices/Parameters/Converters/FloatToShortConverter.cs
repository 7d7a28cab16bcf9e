using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class FloatToShortConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast float to short
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<float>();
            // Truncates toward zero, so 100.6f gives 100. NaN, infinities and values outside
            // -32768..32767 give an unspecified result in an unchecked context.
            var target = (short)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast short to float
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<short>();
            // Exact, because float holds every integer up to 2^24, which covers the short range.
            var source = (float)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
