using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class ShortToByteConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast short to byte
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<short>();
            // Keeps only the low 8 bits in an unchecked context, so -1 becomes 255 and 256 becomes
            // 0. A checked context throws OverflowException.
            var target = (byte)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast byte to short
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<byte>();
            // Widening, so every byte is kept exactly. Only shorts in 0..255 survive a round trip.
            var source = (short)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
