using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class ShortToFloatConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast short to float
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<short>();
            // Exact, because every short value is representable as a float.
            var target = (float)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast float to short
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<float>();
            // Truncates toward zero, so -1.9f gives -1. NaN, infinities and values outside
            // -32768..32767 give an unspecified result in an unchecked context.
            var source = (short)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
