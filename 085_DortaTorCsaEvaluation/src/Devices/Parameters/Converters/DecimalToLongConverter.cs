using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class DecimalToLongConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast decimal to long
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<decimal>();
            // Truncates toward zero, so 9.99m gives 9. Always throws OverflowException outside the
            // long range, regardless of checked or unchecked context.
            var target = (long)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast long to decimal
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<long>();
            // Every long is represented exactly in decimal, so this never rounds or throws.
            var source = (decimal)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
