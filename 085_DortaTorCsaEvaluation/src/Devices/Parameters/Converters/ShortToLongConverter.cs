using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class ShortToLongConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast short to long
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<short>();
            // Widening, so every short value is kept exactly.
            var target = (long)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast long to short
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<long>();
            // Keeps only the low 16 bits in an unchecked context, so 70000 reads back as 4464.
            // LongToShortConverter applies the same pair of casts with the roles swapped.
            var source = (short)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
