using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class ShortToBoolConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast short to bool
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Any nonzero value, including negatives, gives true. Only 0 gives false.
            var target = sourceProvider.GetFirst<short>() != 0;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast bool to short
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<bool>();
            // Writes exactly 1 or 0, so a round trip maps -7 to 1.
            short source = (target == true ? (short)1 : (short)0);
            sourceConsumer.SetFirst(source);
        }
    }
}
