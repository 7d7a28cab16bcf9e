using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class FloatToDecimalConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast float to decimal
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var target = (decimal) sourceProvider.GetFirst<float>();
            // Keeps at most 7 significant digits, so 0.1f gives 0.1m. Throws OverflowException for
            // NaN, infinities and magnitudes above decimal's range.
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast decimals to float
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<decimal>();
            // Rounds to single precision but never overflows, because decimal's range fits inside
            // float's.
            var source = (float)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
