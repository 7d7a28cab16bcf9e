using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class IntToLongConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast int to long
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<int>();
            // Widening, so every int is kept exactly.
            var target = (long)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast long to int
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<long>();
            // Keeps the low 32 bits in an unchecked context, so 4294967296 becomes 0 and
            // 2147483648 becomes -2147483648. A checked context throws OverflowException.
            var source = (int)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
