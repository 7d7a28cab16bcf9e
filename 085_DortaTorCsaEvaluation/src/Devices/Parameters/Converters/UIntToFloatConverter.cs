using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class UIntToFloatConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast uint to float
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<uint>();
            // Rounds above 2^24, so uint.MaxValue 4294967295 becomes 4294967296f, which no longer
            // fits a uint.
            var target = (float)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast float to uint
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<float>();
            // Truncates toward zero. NaN, values of -1 or below and values from 2^32 up give an
            // unspecified result in an unchecked context.
            var source = (uint)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
