using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class ShortToIntConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast short to int
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<short>();
            // Widening, so every short is kept exactly.
            var target = (int)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast int to short
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<int>();
            // Keeps the low 16 bits in an unchecked context, so 40000 becomes -25536.
            // IntToShortConverter applies the same casts with the roles swapped.
            var source = (short)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
