using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class FloatToDoubleConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast float to double
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var target = (double)sourceProvider.GetFirst<float>();
            // Widening is exact but exposes float's binary error, so 0.1f becomes
            // 0.100000001490116.
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast double to float
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = (float)targetProvider.GetFirst<double>();
            // Rounds to single precision. Magnitudes beyond float's range become infinity instead
            // of throwing.
            sourceConsumer.SetFirst(target);
        }
    }
}
