using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class FloatToSByteConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast float to sbyte
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<float>();
            // Truncates toward zero, so 3.9f gives 3 and -3.9f gives -3. NaN, infinities and
            // values outside -128..127 give an unspecified result in an unchecked context.
            var target = (sbyte)source;
            targetConsumer.SetFirst(target);
        }

        /// <summary>
        /// Cast sbyte to float
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<sbyte>();
            // Exact, because every sbyte value is representable as a float.
            var source = (float)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
