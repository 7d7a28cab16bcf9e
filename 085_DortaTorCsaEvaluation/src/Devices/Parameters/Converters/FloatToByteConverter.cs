using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class FloatToByteConverter : DeviceParameterConverter
    {

        /// <summary>
        /// Cast float to byte
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<float>();
            // Truncates toward zero, so 200.7f gives 200. NaN, values of -1 or below and values of
            // 256 or above give an unspecified result in an unchecked context.
            var target = (byte)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast byte to float
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<byte>();
            // Exact, because every byte is representable as a float.
            var source = (float)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
