using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class IntToShortConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast int to short
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<int>();
            // Keeps the low 16 bits in an unchecked context, so 40000 becomes -25536 and 65537
            // becomes 1. A checked context throws OverflowException instead.
            var target = (short)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast short to int
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<short>();
            // Widening, so every short is exact as an int.
            var source = (int)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
