using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class BigIntToByteConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast BigInteger to byte
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<System.Numerics.BigInteger>();
            // Unlike the casts from primitive integers, this throws OverflowException for anything
            // outside 0..255 instead of wrapping.
            var target = (byte)source;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast byte to BigInteger
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<byte>();
            // Widening, so every byte is kept exactly.
            var source = (System.Numerics.BigInteger)target;
            sourceConsumer.SetFirst(source);
        }
    }
}
