using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class BigIntToDoubleConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast BigInteger to double
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var target = (double) sourceProvider.GetFirst<System.Numerics.BigInteger>();
            // Rounds to 53 significant bits. Values beyond double's range become infinity rather
            // than throwing.
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast double to BigInteger
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<double>();
            // Truncates the fraction toward zero. NaN and infinities throw OverflowException.
            var source = (System.Numerics.BigInteger)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
