using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class LongToShortConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast long to short
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<long>();
            // Keeps only the low 16 bits in an unchecked context, so 70000 becomes 4464 and 32768
            // becomes -32768. A checked context throws OverflowException instead.
            var target = (short)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast short to long
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<short>();
            // Sign-extends, so every short comes back exactly.
            var source = (long)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
