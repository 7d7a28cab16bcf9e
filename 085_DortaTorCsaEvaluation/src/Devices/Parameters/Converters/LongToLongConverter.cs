using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class LongToLongConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast long to long
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Pass-through with no conversion, so any long, including long.MinValue and
            // long.MaxValue, round-trips unchanged.
            targetConsumer.SetFirst(sourceProvider.GetFirst<long>());
        }


        /// <summary>
        /// Cast long to long
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Same pass-through in the other direction.
            sourceConsumer.SetFirst(targetProvider.GetFirst<long>());
        }
    }
}
