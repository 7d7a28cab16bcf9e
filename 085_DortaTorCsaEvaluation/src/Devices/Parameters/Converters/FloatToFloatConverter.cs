using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class FloatToFloatConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast float to float
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Pass-through with no conversion, so NaN, infinities and -0.0f reach the consumer
            // unchanged.
            targetConsumer.SetFirst(sourceProvider.GetFirst<float>());
        }


        /// <summary>
        /// Cast float to float
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Same pass-through in the other direction.
            sourceConsumer.SetFirst(targetProvider.GetFirst<float>());
        }
    }
}
