using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class ShortToShortConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast short to short
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Passes the value through unchanged. Both sides read and write short, so no range or
            // rounding rule applies.
            targetConsumer.SetFirst(sourceProvider.GetFirst<short>());
        }


        /// <summary>
        /// Cast short to short
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // This mirrors ConvertTo, so a round trip returns the same short.
            sourceConsumer.SetFirst(targetProvider.GetFirst<short>());
        }
    }
}
