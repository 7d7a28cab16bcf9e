using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class LongToDecimalConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast long to decimals
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Every long is represented exactly in decimal, so this never rounds or throws.
            var target = (decimal) sourceProvider.GetFirst<long>();
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast decimals to long
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<decimal>();
            // Truncates toward zero, so -9.5m gives -9. Always throws OverflowException outside
            // the long range, even in an unchecked context.
            var source = (long)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
