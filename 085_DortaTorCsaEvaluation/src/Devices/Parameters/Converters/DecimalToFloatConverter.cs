using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class DecimalToFloatConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast decimal to float
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Rounds to about 7 significant digits, so 1.23456789m becomes roughly 1.234568f. It
            // never overflows, because the decimal range fits inside float's.
            var target = (float) sourceProvider.GetFirst<decimal>();
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast float to decimal
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<float>();
            // Throws OverflowException for NaN, infinities and magnitudes above decimal's range.
            // Keeps at most 7 significant digits, so 0.1f gives 0.1m.
            var source = (decimal)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
