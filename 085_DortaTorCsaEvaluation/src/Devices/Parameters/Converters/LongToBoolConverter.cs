using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class LongToBoolConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast long to bool
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Any nonzero value, including negatives, becomes true. Only 0 gives false.
            var target = sourceProvider.GetFirst<long>() != 0L;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast bool to long
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<bool>();
            // Writes exactly 1 or 0, so a round trip maps 42 and -3 both to 1.
            var source = target ? 1L : 0L;
            sourceConsumer.SetFirst(source);
        }
    }
}
