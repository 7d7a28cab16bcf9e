using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..s
    /// </summary>
    public sealed class ShortToDecimalConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast short to decimals
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<short>();
            // Every short converts to decimal exactly.
            var target = (decimal) source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast decimals to short
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<decimal>();
            // Truncates toward zero, so 3.99m gives 3. Always throws OverflowException outside
            // -32768..32767, even in an unchecked context.
            var source = (short)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
