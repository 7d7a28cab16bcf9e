using System;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class BigIntToDecimalConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast BigInteger to Decimal
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Throws OverflowException when the magnitude exceeds decimal's range of about 7.9e28.
            var target = (decimal) sourceProvider.GetFirst<System.Numerics.BigInteger>();
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast Decimal to BigInteger
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<decimal>();
            // Drops the fraction toward zero, so -2.7m gives -2.
            var source = (System.Numerics.BigInteger)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
