using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class DecimalToSByteConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast decimal to sbyte
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<decimal>();
            // Drops the fraction toward zero, so 12.7m gives 12. Throws OverflowException outside
            // -128..127, whether or not the code is compiled checked.
            var target = (sbyte)source;
            targetConsumer.SetFirst(target);
        }

        /// <summary>
        /// Cast sbyte to decimal
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<sbyte>();
            // Every sbyte value converts to decimal exactly.
            var source = (decimal)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
