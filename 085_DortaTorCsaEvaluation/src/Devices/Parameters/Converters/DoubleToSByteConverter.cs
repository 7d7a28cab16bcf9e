using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class DoubleToSByteConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast double to sbyte
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<double>();
            // Truncates toward zero, so -1.5 gives -1. NaN, infinities and values beyond -128..127
            // give an unspecified result in an unchecked context instead of throwing.
            var target = (sbyte)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast sbyte to double
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<sbyte>();
            // Exact, because a double holds every sbyte without rounding.
            var source = (double)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
