using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class LongToByteConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast long to byte
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<long>();
            // Keeps only the low 8 bits in an unchecked context, so 300 becomes 44 and -1 becomes
            // 255. A checked context throws OverflowException.
            var target = (byte)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast byte to long
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<byte>();
            // Widening, so every byte is kept exactly.
            var source = (long)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
