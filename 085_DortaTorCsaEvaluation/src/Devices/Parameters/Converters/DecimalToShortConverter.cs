using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class DecimalToShortConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast decimal to short
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<decimal>();
            // Truncates toward zero, so -7.8m gives -7. Always throws OverflowException outside
            // -32768..32767, even in an unchecked context.
            var target = (short)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast short to decimal
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<short>();
            // Every short converts to decimal exactly.
            var source = (decimal)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
